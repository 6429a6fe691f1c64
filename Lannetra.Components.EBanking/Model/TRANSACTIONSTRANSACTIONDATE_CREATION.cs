namespace Lannetra.Components.EBanking.Model
{
	[System.SerializableAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
	public class TRANSACTIONSTRANSACTIONDATE_CREATION {
		
		private TRANSACTIONSTRANSACTIONDATE_CREATIONDATE dATEField;
		
		public TRANSACTIONSTRANSACTIONDATE_CREATIONDATE DATE {
			get {
				return this.dATEField;
			}
			set {
				this.dATEField = value;
			}
		}
	}
}
