namespace Lannetra.Components.EBanking.Model
{
	[System.SerializableAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
	public class TRANSACTIONSTRANSACTIONDATE_OF_EXECUTING {
		
		private TRANSACTIONSTRANSACTIONDATE_OF_EXECUTINGDATE dATEField;
		
		public TRANSACTIONSTRANSACTIONDATE_OF_EXECUTINGDATE DATE {
			get {
				return this.dATEField;
			}
			set {
				this.dATEField = value;
			}
		}
	}
}
