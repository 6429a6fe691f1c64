namespace Lannetra.Components.EBanking.Model
{
	[System.SerializableAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
	public class TRANSACTIONDATE_EXECUTED {
		
		private TRANSACTIONDATE_EXECUTEDDATE dATEField;
		
		public TRANSACTIONDATE_EXECUTEDDATE DATE {
			get {
				return this.dATEField;
			}
			set {
				this.dATEField = value;
			}
		}
	}
}
