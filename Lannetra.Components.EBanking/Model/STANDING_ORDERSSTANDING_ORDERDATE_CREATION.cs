namespace Lannetra.Components.EBanking.Model
{
	[System.SerializableAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
	public class STANDING_ORDERSSTANDING_ORDERDATE_CREATION {
		
		private STANDING_ORDERSSTANDING_ORDERDATE_CREATIONDATE dATEField;
		
		public STANDING_ORDERSSTANDING_ORDERDATE_CREATIONDATE DATE {
			get {
				return this.dATEField;
			}
			set {
				this.dATEField = value;
			}
		}
	}
}
