/*
 * Carries an executed date as DAY, MONTH and YEAR text attributes of an anonymous XML element
 * type. The parts are never parsed, so any string, including an empty one, round-trips unchanged.
 */
namespace Lannetra.Components.EBanking.Model;

[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public partial class TRANSACTIONSTRANSACTIONDATE_EXECUTEDDATE {
    
    private string dAYField;
    
    private string mONTHField;
    
    private string yEARField;
    
    /// <summary>
    /// A missing attribute leaves null here instead of a default number. Code reading these parts
    /// must allow for null as well as non-numeric text before turning them into a date.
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
