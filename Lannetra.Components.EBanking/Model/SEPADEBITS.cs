[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
[System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
public class SEPADEBITS {
    
    private SEPADEBITSSEPADEBIT[] sEPADEBITField;
    
    [System.Xml.Serialization.XmlElementAttribute("SEPADEBIT")]
    public SEPADEBITSSEPADEBIT[] SEPADEBIT {
        get {
            return this.sEPADEBITField;
        }
        set {
            this.sEPADEBITField = value;
        }
    }
}
