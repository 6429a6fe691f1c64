[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
public class SEPADEBITSSEPADEBITMANDATEDATE_SIGNED {
    
    private SEPADEBITSSEPADEBITMANDATEDATE_SIGNEDDATE dATEField;
    
    public SEPADEBITSSEPADEBITMANDATEDATE_SIGNEDDATE DATE {
        get {
            return this.dATEField;
        }
        set {
            this.dATEField = value;
        }
    }
}
