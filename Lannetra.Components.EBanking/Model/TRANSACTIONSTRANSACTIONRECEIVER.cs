namespace Lannetra.Components.EBanking.Model
{
	[System.SerializableAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
	public class TRANSACTIONSTRANSACTIONRECEIVER {
		
		private TRANSACTIONSTRANSACTIONRECEIVERADDRESS aDDRESSField;
		
		private TRANSACTIONSTRANSACTIONRECEIVERACCOUNT aCCOUNTField;
		
		public TRANSACTIONSTRANSACTIONRECEIVERADDRESS ADDRESS {
			get {
				return this.aDDRESSField;
			}
			set {
				this.aDDRESSField = value;
			}
		}
		
		public TRANSACTIONSTRANSACTIONRECEIVERACCOUNT ACCOUNT {
			get {
				return this.aCCOUNTField;
			}
			set {
				this.aCCOUNTField = value;
			}
		}
	}
}
