/*
 * Type for XML serialization. XmlSerializer maps a STANDING_ORDERS root element in the empty
 * namespace to this class, and its single STANDING_ORDER child element to the property.
 */
namespace Lannetra.Components.EBanking.Model
{
    using System;
    using System.ComponentModel;
    using System.Xml.Serialization;

    [XmlType(AnonymousType = true)]
    [XmlRoot(Namespace = "", IsNullable = false)]
    [DesignerCategoryAttribute("code")]
    [Serializable()]
    public class STANDING_ORDERS
    {
        private STANDING_ORDERSSTANDING_ORDER sTANDING_ORDERField;

        public STANDING_ORDERSSTANDING_ORDER STANDING_ORDER
        {
            get
            {
                return this.sTANDING_ORDERField;
            }
            set
            {
                this.sTANDING_ORDERField = value;
            }
        }
    }
}
