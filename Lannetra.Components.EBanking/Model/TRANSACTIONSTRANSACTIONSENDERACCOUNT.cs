/*
 * Models the sender account for XML serialization as a numeric FK_ID, an ACCOUNTID object, an FI
 * object and IBAN and BIC strings, each written as a child element named after its property.
 * Compared with the receiver account, only FK_ID is added.
 */
namespace Lannetra.Components.EBanking.Model;

[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public partial class TRANSACTIONSTRANSACTIONSENDERACCOUNT {
    
    private uint fK_IDField;
    
    private TRANSACTIONSTRANSACTIONSENDERACCOUNTACCOUNTID aCCOUNTIDField;
    
    private TRANSACTIONSTRANSACTIONSENDERACCOUNTFI fiField;
    
    private string iBANField;
    
    private string bICField;
    
    /// <summary>
    /// FK_ID is an unsigned integer, so a missing FK_ID element reads as 0. A value that is
    /// negative or larger than uint.MaxValue fails during deserialization.
    /// </summary>
    public uint FK_ID {
        get {
            return this.fK_IDField;
        }
        set {
            this.fK_IDField = value;
        }
    }
    
    public TRANSACTIONSTRANSACTIONSENDERACCOUNTACCOUNTID ACCOUNTID {
        get {
            return this.aCCOUNTIDField;
        }
        set {
            this.aCCOUNTIDField = value;
        }
    }
    
    public TRANSACTIONSTRANSACTIONSENDERACCOUNTFI FI {
        get {
            return this.fiField;
        }
        set {
            this.fiField = value;
        }
    }
    
    /// <summary>
    /// IBAN and BIC are stored exactly as given, with no validation.
    /// </summary>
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
