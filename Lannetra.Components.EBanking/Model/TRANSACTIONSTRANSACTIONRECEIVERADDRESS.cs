/*
 * Holds a receiver address for XML serialization as a list of name lines plus street, city and
 * city-code strings. Each of these becomes a child element named after its property.
 */
namespace Lannetra.Components.EBanking.Model;

[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public partial class TRANSACTIONSTRANSACTIONRECEIVERADDRESS {
    
    private string[] nAMEField;
    
    private string sTREETField;
    
    private string cITYField;
    
    private string cITY_CODEField;
    
    /// <summary>
    /// XmlElement on an array flattens it, so each entry is written as its own NAME element
    /// directly inside the address, with no wrapper. Two name lines give two sibling NAME elements,
    /// and reading collects all NAME elements back into the array in document order.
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
    
    public string CITY_CODE {
        get {
            return this.cITY_CODEField;
        }
        set {
            this.cITY_CODEField = value;
        }
    }
}
