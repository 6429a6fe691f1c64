namespace Lannetra.Components.EBanking.Model
{
	[System.SerializableAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
	public class STANDING_ORDERSSTANDING_ORDERFIRST_EXECUTION {
		
		private STANDING_ORDERSSTANDING_ORDERFIRST_EXECUTIONDATE dATEField;
		
		public STANDING_ORDERSSTANDING_ORDERFIRST_EXECUTIONDATE DATE {
			get {
				return this.dATEField;
			}
			set {
				this.dATEField = value;
			}
		}
	}
}
