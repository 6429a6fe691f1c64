#pragma warning disable 1591

namespace Lannetra.Components.EBanking.Model
{
	/// <summary>
	/// AnonymousType=true means the type has no named schema type of its own. Because there is no
	/// XmlRoot attribute, serializing an instance directly uses the class name as the root element
	/// name.
	/// </summary>
	[System.SerializableAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
	public class STANDING_ORDERSSTANDING_ORDER {
		
		private int tRANSACTION_IDField;
		
		private string sO_BANK_IDField;
		
		private string sTATEField;
		
		private STANDING_ORDERSSTANDING_ORDERSENDER sENDERField;
		
		private STANDING_ORDERSSTANDING_ORDERRECEIVER rECEIVERField;
		
		private STANDING_ORDERSSTANDING_ORDERAMOUNT aMOUNTField;
		
		private string[] pURPOSEField;
		
		private ushort tRANSACTION_KEYField;
		
		private string tRANSACTION_KEY_SUPPLEMENTField;
		
		private STANDING_ORDERSSTANDING_ORDERDATE_CREATION dATE_CREATIONField;
		
		private STANDING_ORDERSSTANDING_ORDERFIRST_EXECUTION fIRST_EXECUTIONField;
		
		private STANDING_ORDERSSTANDING_ORDERLAST_EXECUTION lAST_EXECUTIONField;
		
		private STANDING_ORDERSSTANDING_ORDERPERIODE pERIODEField;
		
		/// <summary>
		/// Value-type fields such as this one start at zero and have no matching Specified flag.
		/// The serializer therefore always writes them, so an unset STATE_OF_EXECUTION goes out as
		/// 0 rather than being left out.
		/// </summary>
		private int sTATE_OF_EXECUTIONField;
		
		private string sTATE_OF_EXECUTION_DESCField;
		
		private int dESTINATIONField;
		
		private int pROGRAMField;
		
		private int sENDING_IDField;
		
		private int dBSTATEField;
		
		/// <summary>
		/// XmlSerializer writes child elements in the order the properties are declared, so
		/// reordering properties changes the order of elements in the XML.
		/// </summary>
		public int TRANSACTION_ID {
			get {
				return this.tRANSACTION_IDField;
			}
			set {
				this.tRANSACTION_IDField = value;
			}
		}
		
		public string SO_BANK_ID {
			get {
				return this.sO_BANK_IDField;
			}
			set {
				this.sO_BANK_IDField = value;
			}
		}
		
		public string STATE {
			get {
				return this.sTATEField;
			}
			set {
				this.sTATEField = value;
			}
		}
		
		public STANDING_ORDERSSTANDING_ORDERSENDER SENDER {
			get {
				return this.sENDERField;
			}
			set {
				this.sENDERField = value;
			}
		}
		
		public STANDING_ORDERSSTANDING_ORDERRECEIVER RECEIVER {
			get {
				return this.rECEIVERField;
			}
			set {
				this.rECEIVERField = value;
			}
		}
		
		public STANDING_ORDERSSTANDING_ORDERAMOUNT AMOUNT {
			get {
				return this.aMOUNTField;
			}
			set {
				this.aMOUNTField = value;
			}
		}
		
		/// <summary>
		/// PURPOSE is written as a PURPOSE wrapper with one TEXT element per array entry; for
		/// example, two lines become two TEXT children. IsNullable=false means a null entry is
		/// never written as an xsi:nil TEXT element.
		/// </summary>
		[System.Xml.Serialization.XmlArrayItemAttribute("TEXT", IsNullable=false)]
		public string[] PURPOSE {
			get {
				return this.pURPOSEField;
			}
			set {
				this.pURPOSEField = value;
			}
		}
		
		/// <summary>
		/// This key is parsed as ushort, so only 0 to 65535 round-trips; text such as -1 or 70000
		/// makes deserialization fail. The TRANSACTION model uses int for the same key.
		/// </summary>
		public ushort TRANSACTION_KEY {
			get {
				return this.tRANSACTION_KEYField;
			}
			set {
				this.tRANSACTION_KEYField = value;
			}
		}
		
		/// <summary>
		/// The supplement is kept as text, so leading zeros and empty values come back exactly as
		/// read.
		/// </summary>
		public string TRANSACTION_KEY_SUPPLEMENT {
			get {
				return this.tRANSACTION_KEY_SUPPLEMENTField;
			}
			set {
				this.tRANSACTION_KEY_SUPPLEMENTField = value;
			}
		}
		
		public STANDING_ORDERSSTANDING_ORDERDATE_CREATION DATE_CREATION {
			get {
				return this.dATE_CREATIONField;
			}
			set {
				this.dATE_CREATIONField = value;
			}
		}
		
		public STANDING_ORDERSSTANDING_ORDERFIRST_EXECUTION FIRST_EXECUTION {
			get {
				return this.fIRST_EXECUTIONField;
			}
			set {
				this.fIRST_EXECUTIONField = value;
			}
		}
		
		public STANDING_ORDERSSTANDING_ORDERLAST_EXECUTION LAST_EXECUTION {
			get {
				return this.lAST_EXECUTIONField;
			}
			set {
				this.lAST_EXECUTIONField = value;
			}
		}
		
		public STANDING_ORDERSSTANDING_ORDERPERIODE PERIODE {
			get {
				return this.pERIODEField;
			}
			set {
				this.pERIODEField = value;
			}
		}
		
		/// <summary>
		/// The numeric state and its description are separate elements, and nothing in this class
		/// keeps them in step.
		/// </summary>
		public int STATE_OF_EXECUTION {
			get {
				return this.sTATE_OF_EXECUTIONField;
			}
			set {
				this.sTATE_OF_EXECUTIONField = value;
			}
		}
		
		public string STATE_OF_EXECUTION_DESC {
			get {
				return this.sTATE_OF_EXECUTION_DESCField;
			}
			set {
				this.sTATE_OF_EXECUTION_DESCField = value;
			}
		}
		
		public int DESTINATION {
			get {
				return this.dESTINATIONField;
			}
			set {
				this.dESTINATIONField = value;
			}
		}
		
		public int PROGRAM {
			get {
				return this.pROGRAMField;
			}
			set {
				this.pROGRAMField = value;
			}
		}
		
		public int SENDING_ID {
			get {
				return this.sENDING_IDField;
			}
			set {
				this.sENDING_IDField = value;
			}
		}
		
		public int DBSTATE {
			get {
				return this.dBSTATEField;
			}
			set {
				this.dBSTATEField = value;
			}
		}
	}
	
	/// <summary>
	/// SENDER has ADDRESS and ACCOUNT as child elements and TYPE as an attribute on the SENDER
	/// element itself; the receiver class has no such attribute.
	/// </summary>
	[System.SerializableAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
	public class STANDING_ORDERSSTANDING_ORDERSENDER {
		
		private string[] aDDRESSField;
		
		private STANDING_ORDERSSTANDING_ORDERSENDERACCOUNT aCCOUNTField;
		
		private string tYPEField;

		/// <summary>
		/// ADDRESS here is a flat list of names: an ADDRESS wrapper with one NAME element per
		/// entry, and no street or city fields.
		/// </summary>
		[System.Xml.Serialization.XmlArrayItemAttribute("NAME", IsNullable=false)]
		public string[] ADDRESS {
			get {
				return this.aDDRESSField;
			}
			set {
				this.aDDRESSField = value;
			}
		}
		
		public STANDING_ORDERSSTANDING_ORDERSENDERACCOUNT ACCOUNT {
			get {
				return this.aCCOUNTField;
			}
			set {
				this.aCCOUNTField = value;
			}
		}
		
		/// <summary>
		/// A null TYPE is left out of the XML rather than written as an empty attribute.
		/// </summary>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string TYPE {
			get {
				return this.tYPEField;
			}
			set {
				this.tYPEField = value;
			}
		}
	}
	
	[System.SerializableAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
	public class STANDING_ORDERSSTANDING_ORDERSENDERACCOUNT {
		
		private string aCCOUNTHOLDERField;
		
		/// <summary>
		/// FK_ID is an int for the sender but a string for the receiver account. A sender FK_ID
		/// must parse as a whole number, while the receiver's accepts any text.
		/// </summary>
		private int fK_IDField;
		
		private STANDING_ORDERSSTANDING_ORDERSENDERACCOUNTACCOUNTID aCCOUNTIDField;
		
		private STANDING_ORDERSSTANDING_ORDERSENDERACCOUNTFI fiField;
		
		private string iBANField;
		
		private string bICField;

		public string ACCOUNTHOLDER {
			get {
				return this.aCCOUNTHOLDERField;
			}
			set {
				this.aCCOUNTHOLDERField = value;
			}
		}
		
		public int FK_ID {
			get {
				return this.fK_IDField;
			}
			set {
				this.fK_IDField = value;
			}
		}
		
		public STANDING_ORDERSSTANDING_ORDERSENDERACCOUNTACCOUNTID ACCOUNTID {
			get {
				return this.aCCOUNTIDField;
			}
			set {
				this.aCCOUNTIDField = value;
			}
		}
		
		public STANDING_ORDERSSTANDING_ORDERSENDERACCOUNTFI FI {
			get {
				return this.fiField;
			}
			set {
				this.fiField = value;
			}
		}
		
		public string IBAN {
			get {
				return this.iBANField;
			}
			set {
				this.iBANField = value;
			}
		}
		
		public string BIC {
			get {
				return this.bICField;
			}
			set {
				this.bICField = value;
			}
		}
	}
	
	/// <summary>
	/// Same shape as the sender block, except that there is no TYPE attribute.
	/// </summary>
	[System.SerializableAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
	public class STANDING_ORDERSSTANDING_ORDERRECEIVER {
		
		private string[] aDDRESSField;
		
		private STANDING_ORDERSSTANDING_ORDERRECEIVERACCOUNT aCCOUNTField;

		[System.Xml.Serialization.XmlArrayItemAttribute("NAME", IsNullable=false)]
		public string[] ADDRESS {
			get {
				return this.aDDRESSField;
			}
			set {
				this.aDDRESSField = value;
			}
		}
		
		public STANDING_ORDERSSTANDING_ORDERRECEIVERACCOUNT ACCOUNT {
			get {
				return this.aCCOUNTField;
			}
			set {
				this.aCCOUNTField = value;
			}
		}
	}
	
	[System.SerializableAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
	public class STANDING_ORDERSSTANDING_ORDERRECEIVERACCOUNT {
		
		private string aCCOUNTHOLDERField;
		
		private string fK_IDField;
		
		private STANDING_ORDERSSTANDING_ORDERRECEIVERACCOUNTACCOUNTID aCCOUNTIDField;
		
		private STANDING_ORDERSSTANDING_ORDERRECEIVERACCOUNTFI fiField;
		
		private string iBANField;
		
		private string bICField;

		public string ACCOUNTHOLDER {
			get {
				return this.aCCOUNTHOLDERField;
			}
			set {
				this.aCCOUNTHOLDERField = value;
			}
		}
		
		public string FK_ID {
			get {
				return this.fK_IDField;
			}
			set {
				this.fK_IDField = value;
			}
		}
		
		public STANDING_ORDERSSTANDING_ORDERRECEIVERACCOUNTACCOUNTID ACCOUNTID {
			get {
				return this.aCCOUNTIDField;
			}
			set {
				this.aCCOUNTIDField = value;
			}
		}
		
		public STANDING_ORDERSSTANDING_ORDERRECEIVERACCOUNTFI FI {
			get {
				return this.fiField;
			}
			set {
				this.fiField = value;
			}
		}
		
		public string IBAN {
			get {
				return this.iBANField;
			}
			set {
				this.iBANField = value;
			}
		}
		
		public string BIC {
			get {
				return this.bICField;
			}
			set {
				this.bICField = value;
			}
		}
	}
	
	/// <summary>
	/// Both values are attributes on the ACCOUNTID element, which carries no text of its own.
	/// </summary>
	[System.SerializableAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
	public class STANDING_ORDERSSTANDING_ORDERRECEIVERACCOUNTACCOUNTID {
		
		private string cURRENCYField;
		
		private string nAMEField;

		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string CURRENCY {
			get {
				return this.cURRENCYField;
			}
			set {
				this.cURRENCYField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string NAME {
			get {
				return this.nAMEField;
			}
			set {
				this.nAMEField = value;
			}
		}
	}
	
	/// <summary>
	/// COUNTRY is an unsigned 16-bit attribute. An empty or non-numeric value fails
	/// deserialization, and a missing attribute leaves 0.
	/// </summary>
	[System.SerializableAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
	public class STANDING_ORDERSSTANDING_ORDERRECEIVERACCOUNTFI {
		
		private string nAMEField;
		
		private ushort cOUNTRYField;

		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string NAME {
			get {
				return this.nAMEField;
			}
			set {
				this.nAMEField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public ushort COUNTRY {
			get {
				return this.cOUNTRYField;
			}
			set {
				this.cOUNTRYField = value;
			}
		}
	}
	
	/// <summary>
	/// A date split into DAY, MONTH and YEAR attributes with no range check. DAY 31 with MONTH 2 is
	/// stored exactly as given, so building a DateTime from it can throw.
	/// </summary>
	[System.SerializableAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
	public class STANDING_ORDERSSTANDING_ORDERDATE_CREATIONDATE {
		
		private int dAYField;
		
		private int mONTHField;
		
		private ushort yEARField;

		[System.Xml.Serialization.XmlAttributeAttribute()]
		public int DAY {
			get {
				return this.dAYField;
			}
			set {
				this.dAYField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public int MONTH {
			get {
				return this.mONTHField;
			}
			set {
				this.mONTHField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public ushort YEAR {
			get {
				return this.yEARField;
			}
			set {
				this.yEARField = value;
			}
		}
	}
	
	/// <summary>
	/// Same layout as the creation date, but YEAR is an int here instead of a ushort, so a negative
	/// year still parses.
	/// </summary>
	[System.SerializableAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
	public class STANDING_ORDERSSTANDING_ORDERFIRST_EXECUTIONDATE {
		
		private int dAYField;
		
		private int mONTHField;
		
		private int yEARField;

		[System.Xml.Serialization.XmlAttributeAttribute()]
		public int DAY {
			get {
				return this.dAYField;
			}
			set {
				this.dAYField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public int MONTH {
			get {
				return this.mONTHField;
			}
			set {
				this.mONTHField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public int YEAR {
			get {
				return this.yEARField;
			}
			set {
				this.yEARField = value;
			}
		}
	}
	
	/// <summary>
	/// All three parts are strings, so an empty attribute such as DAY="" deserializes without
	/// error, unlike the numeric date classes. Turning the parts into numbers is left to callers.
	/// </summary>
	[System.SerializableAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
	public class STANDING_ORDERSSTANDING_ORDERLAST_EXECUTIONDATE {
		
		private string dAYField;
		
		private string mONTHField;
		
		private string yEARField;

		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string DAY {
			get {
				return this.dAYField;
			}
			set {
				this.dAYField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string MONTH {
			get {
				return this.mONTHField;
			}
			set {
				this.mONTHField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string YEAR {
			get {
				return this.yEARField;
			}
			set {
				this.yEARField = value;
			}
		}
	}
	
	/// <summary>
	/// Mixes attributes with element text. For example, PERIODE with DISPOSITION x and POINTOFTIME
	/// 1 and body 3 gives DISPOSITION "x", POINTOFTIME 1 and Value 3.
	/// </summary>
	[System.SerializableAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
	public class STANDING_ORDERSSTANDING_ORDERPERIODE {
		
		private string dISPOSITIONField;
		
		private int pOINTOFTIMEField;
		
		private int valueField;

		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string DISPOSITION {
			get {
				return this.dISPOSITIONField;
			}
			set {
				this.dISPOSITIONField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public int POINTOFTIME {
			get {
				return this.pOINTOFTIMEField;
			}
			set {
				this.pOINTOFTIMEField = value;
			}
		}
		
		/// <summary>
		/// XmlText places Value in the element body. An empty body cannot parse as an int and makes
		/// deserialization fail.
		/// </summary>
		[System.Xml.Serialization.XmlTextAttribute()]
		public int Value {
			get {
				return this.valueField;
			}
			set {
				this.valueField = value;
			}
		}
	}
}

#pragma warning restore 1591
