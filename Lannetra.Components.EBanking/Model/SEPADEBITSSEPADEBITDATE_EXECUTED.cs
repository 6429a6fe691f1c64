[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
public class SEPADEBITSSEPADEBITDATE_EXECUTED {
    
    private SEPADEBITSSEPADEBITDATE_EXECUTEDDATE dATEField;
    
    public SEPADEBITSSEPADEBITDATE_EXECUTEDDATE DATE {
        get {
            return this.dATEField;
        }
        set {
            this.dATEField = value;
        }
    }
}
