// Root and middle levels of the SEPADEBITS request XML (see _sepacorexmlmodel.cs); each class is one element, named by its property.

[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
[System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
public class SEPADEBITS {
    [System.Xml.Serialization.XmlElementAttribute("SEPADEBIT")]
    public SEPADEBITSSEPADEBIT[] SEPADEBIT { get; set; }
}

[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public class SEPADEBITSSEPADEBITSENDER {
    public SEPADEBITSSEPADEBITSENDERADDRESS ADDRESS { get; set; }
    public SEPADEBITSSEPADEBITSENDERACCOUNT ACCOUNT { get; set; }
}

[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public class SEPADEBITSSEPADEBITSENDERADDRESS {
    public string NAME { get; set; }
}

[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public class SEPADEBITSSEPADEBITSENDERACCOUNT {
    public SEPADEBITSSEPADEBITSENDERACCOUNTACCOUNTID ACCOUNTID { get; set; }
    public SEPADEBITSSEPADEBITSENDERACCOUNTFI FI { get; set; }
    public string IBAN { get; set; }
    public string BIC { get; set; }
}

[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public class SEPADEBITSSEPADEBITRECEIVER {
    public SEPADEBITSSEPADEBITRECEIVERADDRESS ADDRESS { get; set; }
    public SEPADEBITSSEPADEBITRECEIVERACCOUNT ACCOUNT { get; set; }
}

[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public class SEPADEBITSSEPADEBITRECEIVERADDRESS {
    public string NAME { get; set; }
}

[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public class SEPADEBITSSEPADEBITRECEIVERACCOUNT {
    public string IBAN { get; set; }
    public string BIC { get; set; }
}

[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public class SEPADEBITSSEPADEBITAMOUNT {
    public SEPADEBITSSEPADEBITAMOUNTVALUE VALUE { get; set; }
}

[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public class SEPADEBITSSEPADEBITDATE_CREATION {
    public SEPADEBITSSEPADEBITDATE_CREATIONDATE DATE { get; set; }
}

[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public class SEPADEBITSSEPADEBITDATE_EXECUTED {
    public SEPADEBITSSEPADEBITDATE_EXECUTEDDATE DATE { get; set; }
}

[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public class SEPADEBITSSEPADEBITDATE_OF_EXECUTING {
    public SEPADEBITSSEPADEBITDATE_OF_EXECUTINGDATE DATE { get; set; }
}

[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public class SEPADEBITSSEPADEBITMANDATE {
    public string MANDATEID { get; set; }
    public SEPADEBITSSEPADEBITMANDATEDATE_SIGNED DATE_SIGNED { get; set; }
}

[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public class SEPADEBITSSEPADEBITMANDATEDATE_SIGNED {
    public SEPADEBITSSEPADEBITMANDATEDATE_SIGNEDDATE DATE { get; set; }
}
