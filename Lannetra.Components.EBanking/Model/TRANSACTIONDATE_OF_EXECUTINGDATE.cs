/*
 * Stores a date as DAY, MONTH and YEAR strings mapped to XML attributes on an anonymous element
 * type. The class neither combines the parts into a date value nor checks them.
 */
namespace Lannetra.Components.EBanking.Model;

[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public partial class TRANSACTIONDATE_OF_EXECUTINGDATE {
    
    private string dAYField;
    
    private string mONTHField;
    
    private string yEARField;
    
    /// <summary>
    /// Any text is accepted, including non-numeric text, and an absent attribute leaves null. A
    /// caller that builds a date from these parts must parse each part and handle failure itself.
    /// </summary>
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
