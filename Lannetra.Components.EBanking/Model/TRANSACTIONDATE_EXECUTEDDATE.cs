/*
 * Holds a date as three string parts serialized as the DAY, MONTH and YEAR attributes of an
 * anonymous XML element type. No numeric parsing or validation is done.
 */
namespace Lannetra.Components.EBanking.Model;

[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public partial class TRANSACTIONDATE_EXECUTEDDATE {
    
    private string dAYField;
    
    private string mONTHField;
    
    private string yEARField;
    
    /// <summary>
    /// The text is kept exactly as read, so a day written as "05" stays "05". If the attribute is
    /// missing, the property stays null rather than becoming a number.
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
