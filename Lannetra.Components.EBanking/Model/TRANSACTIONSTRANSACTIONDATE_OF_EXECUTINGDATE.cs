/*
 * Carries a date as three string attributes, DAY, MONTH and YEAR, of an anonymous XML element
 * type. The class only stores them and does no conversion or range check.
 */
namespace Lannetra.Components.EBanking.Model;

[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public partial class TRANSACTIONSTRANSACTIONDATE_OF_EXECUTINGDATE {
    
    private string dAYField;
    
    private string mONTHField;
    
    private string yEARField;
    
    /// <summary>
    /// The value is kept as raw text, such as "7" or "07", exactly as read. An absent attribute
    /// yields null, so whoever builds a date from these parts has to parse and validate them.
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
