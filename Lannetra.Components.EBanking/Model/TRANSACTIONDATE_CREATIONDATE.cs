/*
 * Holds a date as three unsigned integer parts that XmlSerializer reads and writes as the DAY,
 * MONTH and YEAR attributes of an anonymous inline element type.
 */
namespace Lannetra.Components.EBanking.Model;

[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public partial class TRANSACTIONDATE_CREATIONDATE {
    
    private uint dAYField;
    
    private uint mONTHField;
    
    private uint yEARField;
    
    /// <summary>
    /// No range check is made, so any uint is stored as given, such as a day of 0 or 32. A missing
    /// attribute leaves the default 0, which cannot be told apart from an explicit 0.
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
