namespace Lannetra.Components.EBanking.Model
{
	[System.SerializableAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
	public class TRANSACTIONSTRANSACTIONAMOUNT {
		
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
