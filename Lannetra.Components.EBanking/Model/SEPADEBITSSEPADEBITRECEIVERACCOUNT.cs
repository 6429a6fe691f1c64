[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
public class SEPADEBITSSEPADEBITRECEIVERACCOUNT {
    
    private string iBANField;
    
    private string bICField;
    
    public string IBAN {
        get {
            return this.iBANField;
        }
        set {
            this.iBANField = value;
        }
    }
    
    public string BIC {
        get {
            return this.bICField;
        }
        set {
            this.bICField = value;
        }
    }
}
