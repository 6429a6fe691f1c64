/*
 * Models the receiving account of a transaction as an ACCOUNTID object, an FI object and IBAN and
 * BIC strings. All four are written by XmlSerializer as child elements named after the properties,
 * since none carries an attribute annotation.
 */
namespace Lannetra.Components.EBanking.Model;

[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public partial class TRANSACTIONSTRANSACTIONRECEIVERACCOUNT {
    
    private TRANSACTIONSTRANSACTIONRECEIVERACCOUNTACCOUNTID aCCOUNTIDField;
    
    private TRANSACTIONSTRANSACTIONRECEIVERACCOUNTFI fiField;
    
    private string iBANField;
    
    private string bICField;
    
    /// <summary>
    /// When ACCOUNTID or FI is null, its element is left out on writing, and it is null after
    /// reading when the element is missing.
    /// </summary>
    public TRANSACTIONSTRANSACTIONRECEIVERACCOUNTACCOUNTID ACCOUNTID {
        get {
            return this.aCCOUNTIDField;
        }
        set {
            this.aCCOUNTIDField = value;
        }
    }
    
    public TRANSACTIONSTRANSACTIONRECEIVERACCOUNTFI FI {
        get {
            return this.fiField;
        }
        set {
            this.fiField = value;
        }
    }
    
    /// <summary>
    /// IBAN and BIC are stored as given, with no length, format or check-digit validation.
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
