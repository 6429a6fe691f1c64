[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
public class SEPADEBITSSEPADEBITMANDATE {
    
    private string mANDATEIDField;
    
    private SEPADEBITSSEPADEBITMANDATEDATE_SIGNED dATE_SIGNEDField;
    
    public string MANDATEID {
        get {
            return this.mANDATEIDField;
        }
        set {
            this.mANDATEIDField = value;
        }
    }
    
    public SEPADEBITSSEPADEBITMANDATEDATE_SIGNED DATE_SIGNED {
        get {
            return this.dATE_SIGNEDField;
        }
        set {
            this.dATE_SIGNEDField = value;
        }
    }
}
