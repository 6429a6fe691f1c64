/*
 * Groups a transaction's sender as an ADDRESS part and an ACCOUNT part written as child elements,
 * plus a TYPE value written as an attribute of the sender element.
 */
namespace Lannetra.Components.EBanking.Model;

[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public partial class TRANSACTIONSTRANSACTIONSENDER {
    
    private TRANSACTIONSTRANSACTIONSENDERADDRESS aDDRESSField;
    
    private TRANSACTIONSTRANSACTIONSENDERACCOUNT aCCOUNTField;
    
    private string tYPEField;
    
    /// <summary>
    /// A null ADDRESS or ACCOUNT is omitted on writing and stays null on reading when its element
    /// is absent.
    /// </summary>
    public TRANSACTIONSTRANSACTIONSENDERADDRESS ADDRESS {
        get {
            return this.aDDRESSField;
        }
        set {
            this.aDDRESSField = value;
        }
    }
    
    public TRANSACTIONSTRANSACTIONSENDERACCOUNT ACCOUNT {
        get {
            return this.aCCOUNTField;
        }
        set {
            this.aCCOUNTField = value;
        }
    }
    
    /// <summary>
    /// TYPE is kept as free text with no fixed set of allowed values. It is null when the attribute
    /// is missing.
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
