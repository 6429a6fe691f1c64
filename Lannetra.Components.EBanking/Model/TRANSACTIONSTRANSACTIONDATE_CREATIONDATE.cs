/*
 * Keeps a date as unsigned integer DAY, MONTH and YEAR values that XmlSerializer maps to
 * attributes of an anonymous element type, with no check that the three form a real calendar date.
 */
namespace Lannetra.Components.EBanking.Model;

[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public partial class TRANSACTIONSTRANSACTIONDATE_CREATIONDATE {
    
    private uint dAYField;
    
    private uint mONTHField;
    
    private uint yEARField;
    
    /// <summary>
    /// Any uint is accepted, so a day of 31 in a 30-day month is stored as given. A missing
    /// attribute leaves 0, because the backing field is a value type.
    /// </summary>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public uint DAY {
        get {
            return this.dAYField;
        }
        set {
            this.dAYField = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public uint MONTH {
        get {
            return this.mONTHField;
        }
        set {
            this.mONTHField = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public uint YEAR {
        get {
            return this.yEARField;
        }
        set {
            this.yEARField = value;
        }
    }
}
