namespace Lannetra.Components.EBanking.Model
{
	[System.SerializableAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
	public class STANDING_ORDERSSTANDING_ORDERSENDERACCOUNTACCOUNTID {
		
		private string cURRENCYField;
		
		private string nAMEField;
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string CURRENCY {
			get {
				return this.cURRENCYField;
			}
			set {
				this.cURRENCYField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string NAME {
			get {
				return this.nAMEField;
			}
			set {
				this.nAMEField = value;
			}
		}
	}
}
