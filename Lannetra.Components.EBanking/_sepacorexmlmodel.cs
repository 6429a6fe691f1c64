/*
 * Plain data classes that System.Xml.Serialization.XmlSerializer maps to and from XML describing
 * SEPA debit records. SEPADEBITSSEPADEBIT is the record. Most of its properties become child
 * elements, while TxnTypeDesc and FormattedAmount become attributes on the record element. The
 * smaller classes describe leaf elements whose data sits in XML attributes, and some of them also
 * carry the element's text through a Value property. No class holds logic or validation: each
 * property only stores what it is given, so values pass through as text except the decimal amount
 * and the int DBSTATE.
 */
using System.Xml.Serialization;

/// <summary>
/// AnonymousType marks this as an inline schema type with no type name of its own, so the element
/// name comes from whatever property or root refers to it. The same attribute set is used on every
/// class below.
/// </summary>
[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
public class SEPADEBITSSEPADEBIT {
    
    /// <summary>
    /// Each private field backs one public property below. XmlSerializer ignores private fields and
    /// reads and writes only through the public getters and setters.
    /// </summary>
    private string tRANSACTION_IDField;
    
    private string dBT_BANK_IDField;
    
    private string sTATEField;
    
    private SEPADEBITSSEPADEBITSENDER sENDERField;
    
    private SEPADEBITSSEPADEBITRECEIVER rECEIVERField;
    
    private SEPADEBITSSEPADEBITAMOUNT aMOUNTField;
    
    private string[] pURPOSEField;
    
    private string tRANSACTION_KEYField;
    
    private string tRANSACTION_KEY_SUPPLEMENTField;
    
    private SEPADEBITSSEPADEBITDATE_CREATION dATE_CREATIONField;
    
    private SEPADEBITSSEPADEBITDATE_EXECUTED dATE_EXECUTEDField;
    
    private SEPADEBITSSEPADEBITDATE_OF_EXECUTING dATE_OF_EXECUTINGField;
    
    private string cIDField;
    
    private string sEQUENCE_TYPEField;
    
    private SEPADEBITSSEPADEBITMANDATE mANDATEField;
    
    private string sTATE_OF_EXECUTIONField;
    
    private string sTATE_OF_EXECUTION_DESCField;
    
    private string dESTINATIONField;
    
    private string pROGRAMField;
    
    private string sENDING_IDField;
    
    private int dBSTATEField;
    
    private string eXTERNAL_TRANSACTION_KEYField;
    
    private string txnTypeDescField;

    private string formattedAmountField;
    
    /// <summary>
    /// With no XmlElement attribute, each property like this maps to a child element named exactly
    /// as the property. Renaming a property therefore changes the XML it reads and writes, and
    /// breaks existing documents.
    /// </summary>
    public string TRANSACTION_ID {
        get {
            return this.tRANSACTION_IDField;
        }
        set {
            this.tRANSACTION_IDField = value;
        }
    }
    
    public string DBT_BANK_ID {
        get {
            return this.dBT_BANK_IDField;
        }
        set {
            this.dBT_BANK_IDField = value;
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
    
    /// <summary>
    /// On write, a null SENDER, RECEIVER, AMOUNT, date or MANDATE object is left out rather than
    /// written as an empty element. On read, a missing element leaves the property null, so callers
    /// must check before going deeper.
    /// </summary>
    public SEPADEBITSSEPADEBITSENDER SENDER {
        get {
            return this.sENDERField;
        }
        set {
            this.sENDERField = value;
        }
    }
    
    public SEPADEBITSSEPADEBITRECEIVER RECEIVER {
        get {
            return this.rECEIVERField;
        }
        set {
            this.rECEIVERField = value;
        }
    }
    
    public SEPADEBITSSEPADEBITAMOUNT AMOUNT {
        get {
            return this.aMOUNTField;
        }
        set {
            this.aMOUNTField = value;
        }
    }
    
    /// <summary>
    /// Serialized as a PURPOSE element wrapping one TEXT child per entry: two strings give
    /// &lt;PURPOSE&gt;&lt;TEXT&gt;a&lt;/TEXT&gt;&lt;TEXT&gt;b&lt;/TEXT&gt;&lt;/PURPOSE&gt;.
    /// IsNullable=false drops null entries instead of writing nil elements. A null array writes no
    /// PURPOSE element at all.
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
    
    public string TRANSACTION_KEY {
        get {
            return this.tRANSACTION_KEYField;
        }
        set {
            this.tRANSACTION_KEYField = value;
        }
    }
    
    public string TRANSACTION_KEY_SUPPLEMENT {
        get {
            return this.tRANSACTION_KEY_SUPPLEMENTField;
        }
        set {
            this.tRANSACTION_KEY_SUPPLEMENTField = value;
        }
    }
    
    public SEPADEBITSSEPADEBITDATE_CREATION DATE_CREATION {
        get {
            return this.dATE_CREATIONField;
        }
        set {
            this.dATE_CREATIONField = value;
        }
    }
    
    public SEPADEBITSSEPADEBITDATE_EXECUTED DATE_EXECUTED {
        get {
            return this.dATE_EXECUTEDField;
        }
        set {
            this.dATE_EXECUTEDField = value;
        }
    }
    
    public SEPADEBITSSEPADEBITDATE_OF_EXECUTING DATE_OF_EXECUTING {
        get {
            return this.dATE_OF_EXECUTINGField;
        }
        set {
            this.dATE_OF_EXECUTINGField = value;
        }
    }
    
    public string CID {
        get {
            return this.cIDField;
        }
        set {
            this.cIDField = value;
        }
    }
    
    public string SEQUENCE_TYPE {
        get {
            return this.sEQUENCE_TYPEField;
        }
        set {
            this.sEQUENCE_TYPEField = value;
        }
    }
    
    public SEPADEBITSSEPADEBITMANDATE MANDATE {
        get {
            return this.mANDATEField;
        }
        set {
            this.mANDATEField = value;
        }
    }
    
    public string STATE_OF_EXECUTION {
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
    
    public string DESTINATION {
        get {
            return this.dESTINATIONField;
        }
        set {
            this.dESTINATIONField = value;
        }
    }
    
    public string PROGRAM {
        get {
            return this.pROGRAMField;
        }
        set {
            this.pROGRAMField = value;
        }
    }
    
    public string SENDING_ID {
        get {
            return this.sENDING_IDField;
        }
        set {
            this.sENDING_IDField = value;
        }
    }
    
    /// <summary>
    /// Because int is a value type, a record with no DBSTATE element deserializes to 0, which
    /// cannot be told apart from an explicit 0. Text that is not a valid integer makes
    /// deserialization fail.
    /// </summary>
    public int DBSTATE {
        get {
            return this.dBSTATEField;
        }
        set {
            this.dBSTATEField = value;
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
    /// XmlAttribute makes this an attribute of the record element rather than a child element. A
    /// null value omits the attribute entirely.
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

    /// <summary>
    /// Also an attribute, and a separate string from AMOUNT. Nothing here keeps the two in step, so
    /// code that changes the amount must set this as well.
    /// </summary>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string FormattedAmount {
        get {
            return this.formattedAmountField;
        }
        set {
            this.formattedAmountField = value;
        }
    }
}

/// <summary>
/// Maps an element that has CURRENCY and NAME attributes and keeps its text content in Value.
/// </summary>
[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
public class SEPADEBITSSEPADEBITSENDERACCOUNTACCOUNTID {
    
    private string cURRENCYField;
    
    private string nAMEField;
    
    private string valueField;
    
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
    
    /// <summary>
    /// XmlText puts this string in the element body, between the tags, rather than in a child
    /// element of its own.
    /// </summary>
    [System.Xml.Serialization.XmlTextAttribute()]
    public string Value {
        get {
            return this.valueField;
        }
        set {
            this.valueField = value;
        }
    }
}

/// <summary>
/// Same shape as the account id class, with COUNTRY in place of CURRENCY and the body text in
/// Value.
/// </summary>
[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
public class SEPADEBITSSEPADEBITSENDERACCOUNTFI {
    
    private string nAMEField;
    
    private string cOUNTRYField;

    private string valueField;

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
    public string COUNTRY {
        get {
            return this.cOUNTRYField;
        }
        set {
            this.cOUNTRYField = value;
        }
    }
    
    [System.Xml.Serialization.XmlTextAttribute()]
    public string Value {
        get {
            return this.valueField;
        }
        set {
            this.valueField = value;
        }
    }
}

/// <summary>
/// Element whose PREFIX and CURRENCY attributes are strings and whose text is the numeric amount.
/// </summary>
[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
public class SEPADEBITSSEPADEBITAMOUNTVALUE {
    
    private string pREFIXField;
    
    private string cURRENCYField;
    
    private decimal valueField;
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string PREFIX {
        get {
            return this.pREFIXField;
        }
        set {
            this.pREFIXField = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string CURRENCY {
        get {
            return this.cURRENCYField;
        }
        set {
            this.cURRENCYField = value;
        }
    }
    
    /// <summary>
    /// Being decimal, the body text is read as an XML Schema decimal, so 125.50 becomes 125.50m.
    /// Text such as 125,50, or an empty element, makes deserialization fail. Written values use a
    /// dot separator whatever the current culture is.
    /// </summary>
    [System.Xml.Serialization.XmlTextAttribute()]
    public decimal Value {
        get {
            return this.valueField;
        }
        set {
            this.valueField = value;
        }
    }
}

/// <summary>
/// A date carried as three string attributes that are neither checked nor combined here, so
/// DAY="31" MONTH="02" is accepted. Code that converts to DateTime must validate the values and
/// handle a missing attribute, which stays null.
/// </summary>
[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
public class SEPADEBITSSEPADEBITDATE_CREATIONDATE {
    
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
/// Same layout as the creation date class but a distinct type, so an instance cannot be assigned
/// across the two properties. Shared date handling has to copy the three strings.
/// </summary>
[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
public class SEPADEBITSSEPADEBITDATE_EXECUTEDDATE {
    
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
/// Third copy of the three-attribute date layout, again its own type for the same reason.
/// </summary>
[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
public class SEPADEBITSSEPADEBITDATE_OF_EXECUTINGDATE {
    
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
/// Date layout used inside the mandate element. Like the others, it keeps DAY, MONTH and YEAR as
/// independent strings.
/// </summary>
[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
public class SEPADEBITSSEPADEBITMANDATEDATE_SIGNEDDATE {
    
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
    
    /// <summary>
    /// YEAR is a string too, so no width is enforced: "24" and "2024" both pass through unchanged,
    /// and any conversion has to decide how to read a two-digit year.
    /// </summary>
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
