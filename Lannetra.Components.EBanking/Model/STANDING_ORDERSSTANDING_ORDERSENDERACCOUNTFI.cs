namespace Lannetra.Components.EBanking.Model
{
	[System.SerializableAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
	public class STANDING_ORDERSSTANDING_ORDERSENDERACCOUNTFI {
		
		private string nAMEField;
		
		private ushort cOUNTRYField;
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string NAME {
			get {
				return this.nAMEField;
			}
			set {
				this.nAMEField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public ushort COUNTRY {
			get {
				return this.cOUNTRYField;
			}
			set {
				this.cOUNTRYField = value;
			}
		}
	}
}
