namespace Lannetra.Components.EBanking.Model
{
	[System.SerializableAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
	public class TRANSACTIONAMOUNTVALUE {
		
		private string pREFIXField;
		
		private string cURRENCYField;
		
		private decimal valueField;
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string PREFIX {
			get {
				return this.pREFIXField;
			}
			set {
				this.pREFIXField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string CURRENCY {
			get {
				return this.cURRENCYField;
			}
			set {
				this.cURRENCYField = value;
			}
		}
		
		[System.Xml.Serialization.XmlTextAttribute()]
		public decimal Value {
			get {
				return this.valueField;
			}
			set {
				this.valueField = value;
			}
		}
	}
}
