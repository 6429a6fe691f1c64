/*
 * Maps one transaction to and from an XML document whose root element is TRANSACTION, in no
 * namespace, through XmlSerializer. The root class holds scalar fields plus nested SENDER,
 * RECEIVER, AMOUNT and date objects. The sender breaks down further into an address with names,
 * street and city, and an account with IBAN, BIC, ACCOUNTID and FI. Every member is a plain
 * field-backed property with no checks. TxnTypeDesc, FormattedAmount and TIME_PHASED are
 * attributes on the root element, and all other root properties are child elements.
 */
#pragma warning disable 1591

namespace Lannetra.Components.EBanking.Model
{
	/// <summary>
	/// XmlRoot with an empty Namespace makes TRANSACTION the document element with no namespace.
	/// IsNullable=false means a null root is never written in xsi:nil form.
	/// </summary>
	[System.SerializableAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
	[System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
	public class TRANSACTION {
		
		private int tRANSACTION_IDField;
		
		private TRANSACTIONSENDER sENDERField;
		
		private TRANSACTIONRECEIVER rECEIVERField;
		
		private TRANSACTIONAMOUNT aMOUNTField;
		
		private string[] pURPOSEField;
		
		private int tRANSACTION_KEYField;
		
		private int tRANSACTION_KEY_SUPPLEMENTField;
		
		private TRANSACTIONDATE_CREATION dATE_CREATIONField;
		
		private TRANSACTIONDATE_EXECUTED dATE_EXECUTEDField;
		
		private TRANSACTIONDATE_OF_EXECUTING dATE_OF_EXECUTINGField;
		
		private int sTATE_OF_EXECUTIONField;
		
		private string sTATE_OF_EXECUTION_DESCField;
		
		private int dESTINATIONField;
		
		private int pROGRAMField;
		
		private string sENDING_IDField;
		
		private int dBSTATEField;
		
		private int fORMULAR_KEYField;
		
		private string dOCUMENT_NUMBERField;
		
		private string eXTERNAL_TRANSACTION_KEYField;
		
		private string txnTypeDescField;
		
		private string formattedAmountField;
		
		private int tIME_PHASEDField;
		
		public int TRANSACTION_ID {
			get {
				return this.tRANSACTION_IDField;
			}
			set {
				this.tRANSACTION_IDField = value;
			}
		}
		
		public TRANSACTIONSENDER SENDER {
			get {
				return this.sENDERField;
			}
			set {
				this.sENDERField = value;
			}
		}
		
		public TRANSACTIONRECEIVER RECEIVER {
			get {
				return this.rECEIVERField;
			}
			set {
				this.rECEIVERField = value;
			}
		}
		
		public TRANSACTIONAMOUNT AMOUNT {
			get {
				return this.aMOUNTField;
			}
			set {
				this.aMOUNTField = value;
			}
		}
		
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
		/// Unlike the standing-order model, the key and its supplement are both int here. A
		/// supplement containing non-digit text fails deserialization, and leading zeros are lost
		/// on a round trip; for example, 07 reads back as 7.
		/// </summary>
		public int TRANSACTION_KEY {
			get {
				return this.tRANSACTION_KEYField;
			}
			set {
				this.tRANSACTION_KEYField = value;
			}
		}
		
		public int TRANSACTION_KEY_SUPPLEMENT {
			get {
				return this.tRANSACTION_KEY_SUPPLEMENTField;
			}
			set {
				this.tRANSACTION_KEY_SUPPLEMENTField = value;
			}
		}
		
		public TRANSACTIONDATE_CREATION DATE_CREATION {
			get {
				return this.dATE_CREATIONField;
			}
			set {
				this.dATE_CREATIONField = value;
			}
		}
		
		public TRANSACTIONDATE_EXECUTED DATE_EXECUTED {
			get {
				return this.dATE_EXECUTEDField;
			}
			set {
				this.dATE_EXECUTEDField = value;
			}
		}
		
		public TRANSACTIONDATE_OF_EXECUTING DATE_OF_EXECUTING {
			get {
				return this.dATE_OF_EXECUTINGField;
			}
			set {
				this.dATE_OF_EXECUTINGField = value;
			}
		}
		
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
		
		/// <summary>
		/// SENDING_ID is a string here but an int in the standing-order model, so any text is
		/// accepted.
		/// </summary>
		public string SENDING_ID {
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
		
		/// <summary>
		/// An unset FORMULAR_KEY is still written, as 0, because int properties have no Specified
		/// flag.
		/// </summary>
		public int FORMULAR_KEY {
			get {
				return this.fORMULAR_KEYField;
			}
			set {
				this.fORMULAR_KEYField = value;
			}
		}
		
		public string DOCUMENT_NUMBER {
			get {
				return this.dOCUMENT_NUMBERField;
			}
			set {
				this.dOCUMENT_NUMBERField = value;
			}
		}
		
		public string EXTERNAL_TRANSACTION_KEY {
			get {
				return this.eXTERNAL_TRANSACTION_KEYField;
			}
			set {
				this.eXTERNAL_TRANSACTION_KEYField = value;
			}
		}
		
		/// <summary>
		/// A null TxnTypeDesc or FormattedAmount is left out of the root element. TIME_PHASED is an
		/// int, so it is always written, as 0 when unset.
		/// </summary>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string TxnTypeDesc {
			get {
				return this.txnTypeDescField;
			}
			set {
				this.txnTypeDescField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string FormattedAmount {
			get {
				return this.formattedAmountField;
			}
			set {
				this.formattedAmountField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public int TIME_PHASED {
			get {
				return this.tIME_PHASEDField;
			}
			set {
				this.tIME_PHASEDField = value;
			}
		}
	}
	
	[System.SerializableAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
	public class TRANSACTIONSENDER {
		
		/// <summary>
		/// ADDRESS here is its own object with street and city, not the flat list of names used by
		/// the standing-order sender.
		/// </summary>
		private TRANSACTIONSENDERADDRESS aDDRESSField;
		
		private TRANSACTIONSENDERACCOUNT aCCOUNTField;
		
		private string tYPEField;

		public TRANSACTIONSENDERADDRESS ADDRESS {
			get {
				return this.aDDRESSField;
			}
			set {
				this.aDDRESSField = value;
			}
		}
		
		public TRANSACTIONSENDERACCOUNT ACCOUNT {
			get {
				return this.aCCOUNTField;
			}
			set {
				this.aCCOUNTField = value;
			}
		}
		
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
	public class TRANSACTIONSENDERADDRESS {
		
		private string[] nAMEField;
		
		private string sTREETField;
		
		private string cITYField;
		
		private string cITY_CODEField;

		/// <summary>
		/// XmlElement on an array writes each entry as a NAME element directly inside ADDRESS, with
		/// no wrapper; two names give two NAME siblings, followed by STREET, CITY and CITY_CODE.
		/// </summary>
		[System.Xml.Serialization.XmlElementAttribute("NAME")]
		public string[] NAME {
			get {
				return this.nAMEField;
			}
			set {
				this.nAMEField = value;
			}
		}
		
		public string STREET {
			get {
				return this.sTREETField;
			}
			set {
				this.sTREETField = value;
			}
		}
		
		public string CITY {
			get {
				return this.cITYField;
			}
			set {
				this.cITYField = value;
			}
		}
		
		/// <summary>
		/// CITY_CODE is kept as text, so leading zeros survive.
		/// </summary>
		public string CITY_CODE {
			get {
				return this.cITY_CODEField;
			}
			set {
				this.cITY_CODEField = value;
			}
		}
	}
	
	[System.SerializableAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
	public class TRANSACTIONSENDERACCOUNT {
		
		/// <summary>
		/// FK_ID must parse as a whole number; an empty FK_ID element fails deserialization.
		/// </summary>
		private int fK_IDField;
		
		private TRANSACTIONSENDERACCOUNTACCOUNTID aCCOUNTIDField;
		
		private TRANSACTIONSENDERACCOUNTFI fiField;
		
		private string iBANField;
		
		private string bICField;

		public int FK_ID {
			get {
				return this.fK_IDField;
			}
			set {
				this.fK_IDField = value;
			}
		}
		
		public TRANSACTIONSENDERACCOUNTACCOUNTID ACCOUNTID {
			get {
				return this.aCCOUNTIDField;
			}
			set {
				this.aCCOUNTIDField = value;
			}
		}
		
		public TRANSACTIONSENDERACCOUNTFI FI {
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
	/// Same layout as the sender address, but it is a separate type, so changing one class leaves
	/// the other unchanged.
	/// </summary>
	[System.SerializableAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
	public class TRANSACTIONRECEIVERADDRESS {
		
		private string[] nAMEField;
		
		private string sTREETField;
		
		private string cITYField;
		
		private string cITY_CODEField;

		[System.Xml.Serialization.XmlElementAttribute("NAME")]
		public string[] NAME {
			get {
				return this.nAMEField;
			}
			set {
				this.nAMEField = value;
			}
		}
		
		public string STREET {
			get {
				return this.sTREETField;
			}
			set {
				this.sTREETField = value;
			}
		}
		
		public string CITY {
			get {
				return this.cITYField;
			}
			set {
				this.cITYField = value;
			}
		}
		
		public string CITY_CODE {
			get {
				return this.cITY_CODEField;
			}
			set {
				this.cITY_CODEField = value;
			}
		}
	}
}

#pragma warning restore 1591
