/*
 * Describes a receiving account for XML serialization through an ACCOUNTID object, an FI object
 * and IBAN and BIC strings. None of the properties has an attribute annotation, so XmlSerializer
 * writes each one as a child element named after the property.
 */
namespace Lannetra.Components.EBanking.Model;

[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public partial class TRANSACTIONRECEIVERACCOUNT {
    
    private TRANSACTIONRECEIVERACCOUNTACCOUNTID aCCOUNTIDField;
    
    private TRANSACTIONRECEIVERACCOUNTFI fiField;
    
    private string iBANField;
    
    private string bICField;
    
    public TRANSACTIONRECEIVERACCOUNTACCOUNTID ACCOUNTID {
        get {
            return this.aCCOUNTIDField;
        }
        set {
            this.aCCOUNTIDField = value;
        }
    }
    
    public TRANSACTIONRECEIVERACCOUNTFI FI {
        get {
            return this.fiField;
        }
        set {
            this.fiField = value;
        }
    }
    
    /// <summary>
    /// IBAN and BIC are plain strings with no format or check-digit validation. A null value is
    /// omitted when writing and stays null when the element is absent on reading.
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
