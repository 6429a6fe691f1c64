[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
public class SEPADEBITSSEPADEBITAMOUNT {
    
    private SEPADEBITSSEPADEBITAMOUNTVALUE vALUEField;
    
    public SEPADEBITSSEPADEBITAMOUNTVALUE VALUE {
        get {
            return this.vALUEField;
        }
        set {
            this.vALUEField = value;
        }
    }
}
