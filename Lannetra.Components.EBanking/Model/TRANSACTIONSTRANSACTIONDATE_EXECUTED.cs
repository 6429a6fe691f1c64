namespace Lannetra.Components.EBanking.Model
{
	[System.SerializableAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
	public class TRANSACTIONSTRANSACTIONDATE_EXECUTED {
		
		private TRANSACTIONSTRANSACTIONDATE_EXECUTEDDATE dATEField;
		
		public TRANSACTIONSTRANSACTIONDATE_EXECUTEDDATE DATE {
			get {
				return this.dATEField;
			}
			set {
				this.dATEField = value;
			}
		}
	}
}
