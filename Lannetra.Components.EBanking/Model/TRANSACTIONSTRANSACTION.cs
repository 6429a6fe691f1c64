/*
 * Represents one transaction record for XML serialization, holding an id, sender and receiver
 * parts, an amount, purpose lines, keys, three dates, an execution state and several numeric and
 * text codes. Most properties become child elements named after the property, while TxnTypeDesc
 * and FormattedAmount become attributes of the transaction element itself. Nested parts are
 * separate anonymous types, so a null SENDER, RECEIVER, AMOUNT or date part is left out of the
 * output and is null after reading when its element is absent.
 */
namespace Lannetra.Components.EBanking.Model;

[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public partial class TRANSACTIONSTRANSACTION {
    
    /// <summary>
    /// Integer fields such as this id default to 0 when their element is missing from the XML, so a
    /// stored 0 cannot be told apart from an absent value.
    /// </summary>
    private int tRANSACTION_IDField;
    
    private TRANSACTIONSTRANSACTIONSENDER sENDERField;
    
    private TRANSACTIONSTRANSACTIONRECEIVER rECEIVERField;
    
    private TRANSACTIONSTRANSACTIONAMOUNT aMOUNTField;
    
    /// <summary>
    /// Backs PURPOSE, which can hold several lines of text in order.
    /// </summary>
    private string[] pURPOSEField;
    
    private int tRANSACTION_KEYField;
    
    private int tRANSACTION_KEY_SUPPLEMENTField;
    
    private TRANSACTIONSTRANSACTIONDATE_CREATION dATE_CREATIONField;
    
    private TRANSACTIONSTRANSACTIONDATE_EXECUTED dATE_EXECUTEDField;
    
    private TRANSACTIONSTRANSACTIONDATE_OF_EXECUTING dATE_OF_EXECUTINGField;
    
    /// <summary>
    /// The numeric state and its text description are independent fields. Setting one does not
    /// update the other, so code that writes a state must also keep the description matching.
    /// </summary>
    private int sTATE_OF_EXECUTIONField;
    
    private string sTATE_OF_EXECUTION_DESCField;
    
    private int dESTINATIONField;
    
    private int pROGRAMField;
    
    private string sENDING_IDField;
    
    private int dBSTATEField;
    
    private int fORMULAR_KEYField;
    
    private string dOCUMENT_NUMBERField;
    
    private string eXTERNAL_TRANSACTION_KEYField;
    
    /// <summary>
    /// These last two fields back the only properties of this class serialized as XML attributes
    /// rather than child elements.
    /// </summary>
    private string txnTypeDescField;

    private string formattedAmountField;

    public int TRANSACTION_ID {
        get {
            return this.tRANSACTION_IDField;
        }
        set {
            this.tRANSACTION_IDField = value;
        }
    }
    
    public TRANSACTIONSTRANSACTIONSENDER SENDER {
        get {
            return this.sENDERField;
        }
        set {
            this.sENDERField = value;
        }
    }
    
    public TRANSACTIONSTRANSACTIONRECEIVER RECEIVER {
        get {
            return this.rECEIVERField;
        }
        set {
            this.rECEIVERField = value;
        }
    }
    
    public TRANSACTIONSTRANSACTIONAMOUNT AMOUNT {
        get {
            return this.aMOUNTField;
        }
        set {
            this.aMOUNTField = value;
        }
    }
    
    /// <summary>
    /// PURPOSE is written as one PURPOSE wrapper element with one TEXT child per array entry.
    /// Because IsNullable is false, null entries are skipped instead of being written as nil
    /// elements. An empty array gives an empty wrapper, and a null array writes no PURPOSE element
    /// at all.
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
    
    public TRANSACTIONSTRANSACTIONDATE_CREATION DATE_CREATION {
        get {
            return this.dATE_CREATIONField;
        }
        set {
            this.dATE_CREATIONField = value;
        }
    }
    
    public TRANSACTIONSTRANSACTIONDATE_EXECUTED DATE_EXECUTED {
        get {
            return this.dATE_EXECUTEDField;
        }
        set {
            this.dATE_EXECUTEDField = value;
        }
    }
    
    public TRANSACTIONSTRANSACTIONDATE_OF_EXECUTING DATE_OF_EXECUTING {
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
    /// As an attribute, this value must be simple text. It is null after reading when the attribute
    /// is absent.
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
    /// Holds a ready-made text form of the amount as its own attribute. It is not derived from
    /// AMOUNT here, so changing AMOUNT leaves it unchanged until it is set again.
    /// </summary>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string FormattedAmount
    {
        get
        {
            return this.formattedAmountField;
        }
        set
        {
            this.formattedAmountField = value;
        }
    }
}
