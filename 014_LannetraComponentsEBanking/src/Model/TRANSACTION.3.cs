// Middle levels of the TRANSACTION request XML (see TRANSACTION.cs); each class is one element, named by its property.
namespace Lannetra.Components.EBanking.Model;

[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public class TRANSACTIONRECEIVER {
    public TRANSACTIONRECEIVERADDRESS ADDRESS { get; set; }
    public TRANSACTIONRECEIVERACCOUNT ACCOUNT { get; set; }
}

[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public class TRANSACTIONAMOUNT {
    public TRANSACTIONAMOUNTVALUE VALUE { get; set; }
}

[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public class TRANSACTIONAMOUNTVALUE {
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string PREFIX { get; set; }
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string CURRENCY { get; set; }
    [System.Xml.Serialization.XmlTextAttribute()]
    public decimal Value { get; set; }
}

[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public class TRANSACTIONDATE_CREATION {
    public TRANSACTIONDATE_CREATIONDATE DATE { get; set; }
}

[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public class TRANSACTIONDATE_EXECUTED {
    public TRANSACTIONDATE_EXECUTEDDATE DATE { get; set; }
}

[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public class TRANSACTIONDATE_OF_EXECUTING {
    public TRANSACTIONDATE_OF_EXECUTINGDATE DATE { get; set; }
}

[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public class TRANSACTIONSENDERACCOUNTACCOUNTID {
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string CURRENCY { get; set; }
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string NAME { get; set; }
    [System.Xml.Serialization.XmlTextAttribute()]
    public string Value { get; set; }
}

[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public class TRANSACTIONSENDERACCOUNTFI {
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string NAME { get; set; }
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string COUNTRY { get; set; }
    [System.Xml.Serialization.XmlTextAttribute()]
    public string Value { get; set; }
}

[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public class TRANSACTIONRECEIVERACCOUNTACCOUNTID {
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string CURRENCY { get; set; }
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string NAME { get; set; }
    [System.Xml.Serialization.XmlTextAttribute()]
    public string Value { get; set; }
}

[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public class TRANSACTIONRECEIVERACCOUNTFI {
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string NAME { get; set; }
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string COUNTRY { get; set; }
    [System.Xml.Serialization.XmlTextAttribute()]
    public string Value { get; set; }
}
