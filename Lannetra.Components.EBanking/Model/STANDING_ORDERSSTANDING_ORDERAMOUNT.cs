namespace Lannetra.Components.EBanking.Model
{
	[System.SerializableAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
	public class STANDING_ORDERSSTANDING_ORDERAMOUNT {
		
		private SEPADEBITSSEPADEBITAMOUNTVALUE vALUEField;
		
		public SEPADEBITSSEPADEBITAMOUNTVALUE VALUE {
			get {
				return this.vALUEField;
			}
			set {
				this.vALUEField = value;
			}
		}
	}
}
