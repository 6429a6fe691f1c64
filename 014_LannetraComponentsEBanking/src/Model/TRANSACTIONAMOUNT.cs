namespace Lannetra.Components.EBanking.Model
{
	[System.SerializableAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
	public class TRANSACTIONAMOUNT {
		
		private TRANSACTIONAMOUNTVALUE vALUEField;
		
		public TRANSACTIONAMOUNTVALUE VALUE {
			get {
				return this.vALUEField;
			}
			set {
				this.vALUEField = value;
			}
		}
	}
}
