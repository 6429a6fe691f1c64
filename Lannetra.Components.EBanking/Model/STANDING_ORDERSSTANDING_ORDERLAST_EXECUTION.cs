namespace Lannetra.Components.EBanking.Model
{
	[System.SerializableAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
	public class STANDING_ORDERSSTANDING_ORDERLAST_EXECUTION {
		
		private STANDING_ORDERSSTANDING_ORDERLAST_EXECUTIONDATE dATEField;
		
		public STANDING_ORDERSSTANDING_ORDERLAST_EXECUTIONDATE DATE {
			get {
				return this.dATEField;
			}
			set {
				this.dATEField = value;
			}
		}
	}
}
