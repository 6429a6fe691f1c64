// Middle levels of the STANDING_ORDERS request XML (see STANDING_ORDERS.2.cs); each class is one element, named by its property.
namespace Lannetra.Components.EBanking.Model;

[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public class STANDING_ORDERSSTANDING_ORDERAMOUNT {
    public STANDING_ORDERSSTANDING_ORDERAMOUNTVALUE VALUE { get; set; }
}

[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public class STANDING_ORDERSSTANDING_ORDERAMOUNTVALUE {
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
public class STANDING_ORDERSSTANDING_ORDERDATE_CREATION {
    public STANDING_ORDERSSTANDING_ORDERDATE_CREATIONDATE DATE { get; set; }
}

[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public class STANDING_ORDERSSTANDING_ORDERFIRST_EXECUTION {
    public STANDING_ORDERSSTANDING_ORDERFIRST_EXECUTIONDATE DATE { get; set; }
}

[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public class STANDING_ORDERSSTANDING_ORDERLAST_EXECUTION {
    public STANDING_ORDERSSTANDING_ORDERLAST_EXECUTIONDATE DATE { get; set; }
}

[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public class STANDING_ORDERSSTANDING_ORDERSENDERACCOUNTACCOUNTID {
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string CURRENCY { get; set; }
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string NAME { get; set; }
}

[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public class STANDING_ORDERSSTANDING_ORDERSENDERACCOUNTFI {
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string NAME { get; set; }
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public ushort COUNTRY { get; set; }
}
