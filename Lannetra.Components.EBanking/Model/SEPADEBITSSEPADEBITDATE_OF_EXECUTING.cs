[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
public class SEPADEBITSSEPADEBITDATE_OF_EXECUTING {
    
    private SEPADEBITSSEPADEBITDATE_OF_EXECUTINGDATE dATEField;
    
    public SEPADEBITSSEPADEBITDATE_OF_EXECUTINGDATE DATE {
        get {
            return this.dATEField;
        }
        set {
            this.dATEField = value;
        }
    }
}
