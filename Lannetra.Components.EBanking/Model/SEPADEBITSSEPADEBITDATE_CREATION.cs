[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
public class SEPADEBITSSEPADEBITDATE_CREATION {
    
    private SEPADEBITSSEPADEBITDATE_CREATIONDATE dATEField;
    
    public SEPADEBITSSEPADEBITDATE_CREATIONDATE DATE {
        get {
            return this.dATEField;
        }
        set {
            this.dATEField = value;
        }
    }
}
