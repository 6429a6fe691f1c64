namespace Lannetra.Components.EBanking.Model
{
	[System.SerializableAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
	public class STANDING_ORDERSSTANDING_ORDERAMOUNT {
		
		private STANDING_ORDERSSTANDING_ORDERAMOUNTVALUE vALUEField;
		
		public STANDING_ORDERSSTANDING_ORDERAMOUNTVALUE VALUE {
			get {
				return this.vALUEField;
			}
			set {
				this.vALUEField = value;
			}
		}
	}
}
