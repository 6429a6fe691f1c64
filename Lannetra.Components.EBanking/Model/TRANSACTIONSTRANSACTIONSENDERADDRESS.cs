/*
 * Holds a sender address as a list of name lines plus street, city and city-code strings, each
 * serialized as a child element named after its property.
 */
namespace Lannetra.Components.EBanking.Model;

[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public partial class TRANSACTIONSTRANSACTIONSENDERADDRESS {
    
    private string[] nAMEField;
    
    private string sTREETField;
    
    private string cITYField;
    
    private string cITY_CODEField;
    
    /// <summary>
    /// Each array entry becomes its own NAME element directly inside the address, with no wrapper,
    /// and reading gathers every NAME element back into the array in order. A null array writes no
    /// NAME element at all.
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
