// Middle levels of the TRANSACTIONS (multi-transfer) request XML (see TRANSACTIONSTRANSACTION.cs); each class is one element, named by its property.
namespace Lannetra.Components.EBanking.Model;

[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
[System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
public class TRANSACTIONS {
    [System.Xml.Serialization.XmlElementAttribute("TRANSACTION")]
    public TRANSACTIONSTRANSACTION[] TRANSACTION { get; set; }
}

[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public class TRANSACTIONSTRANSACTIONRECEIVER {
    public TRANSACTIONSTRANSACTIONRECEIVERADDRESS ADDRESS { get; set; }
    public TRANSACTIONSTRANSACTIONRECEIVERACCOUNT ACCOUNT { get; set; }
}

[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public class TRANSACTIONSTRANSACTIONAMOUNT {
    public TRANSACTIONSTRANSACTIONAMOUNTVALUE VALUE { get; set; }
}

[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public class TRANSACTIONSTRANSACTIONAMOUNTVALUE {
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
public class TRANSACTIONSTRANSACTIONDATE_CREATION {
    public TRANSACTIONSTRANSACTIONDATE_CREATIONDATE DATE { get; set; }
}

[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public class TRANSACTIONSTRANSACTIONDATE_EXECUTED {
    public TRANSACTIONSTRANSACTIONDATE_EXECUTEDDATE DATE { get; set; }
}

[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public class TRANSACTIONSTRANSACTIONDATE_OF_EXECUTING {
    public TRANSACTIONSTRANSACTIONDATE_OF_EXECUTINGDATE DATE { get; set; }
}

[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public class TRANSACTIONSTRANSACTIONSENDERACCOUNTACCOUNTID {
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
public class TRANSACTIONSTRANSACTIONSENDERACCOUNTFI {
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
public class TRANSACTIONSTRANSACTIONRECEIVERACCOUNTACCOUNTID {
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
public class TRANSACTIONSTRANSACTIONRECEIVERACCOUNTFI {
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string NAME { get; set; }
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string COUNTRY { get; set; }
    [System.Xml.Serialization.XmlTextAttribute()]
    public string Value { get; set; }
}
