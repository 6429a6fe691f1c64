namespace Lannetra.Components.EBanking.Model
{
	[System.SerializableAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
	public class TRANSACTIONSTRANSACTIONAMOUNT {
		
		private TRANSACTIONSTRANSACTIONAMOUNTVALUE vALUEField;
		
		public TRANSACTIONSTRANSACTIONAMOUNTVALUE VALUE {
			get {
				return this.vALUEField;
			}
			set {
				this.vALUEField = value;
			}
		}
	}
}
