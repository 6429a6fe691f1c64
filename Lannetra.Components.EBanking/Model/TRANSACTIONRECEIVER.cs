namespace Lannetra.Components.EBanking.Model
{
	[System.SerializableAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
	public class TRANSACTIONRECEIVER {
		
		private TRANSACTIONRECEIVERADDRESS aDDRESSField;
		
		private TRANSACTIONRECEIVERACCOUNT aCCOUNTField;
		
		public TRANSACTIONRECEIVERADDRESS ADDRESS {
			get {
				return this.aDDRESSField;
			}
			set {
				this.aDDRESSField = value;
			}
		}
		
		public TRANSACTIONRECEIVERACCOUNT ACCOUNT {
			get {
				return this.aCCOUNTField;
			}
			set {
				this.aCCOUNTField = value;
			}
		}
	}
}
