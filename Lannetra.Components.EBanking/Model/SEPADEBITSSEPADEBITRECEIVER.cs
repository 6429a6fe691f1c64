[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
public class SEPADEBITSSEPADEBITRECEIVER {
    
    private SEPADEBITSSEPADEBITRECEIVERADDRESS aDDRESSField;
    
    private SEPADEBITSSEPADEBITRECEIVERACCOUNT aCCOUNTField;
    
    public SEPADEBITSSEPADEBITRECEIVERADDRESS ADDRESS {
        get {
            return this.aDDRESSField;
        }
        set {
            this.aDDRESSField = value;
        }
    }
    
    public SEPADEBITSSEPADEBITRECEIVERACCOUNT ACCOUNT {
        get {
            return this.aCCOUNTField;
        }
        set {
            this.aCCOUNTField = value;
        }
    }
}
