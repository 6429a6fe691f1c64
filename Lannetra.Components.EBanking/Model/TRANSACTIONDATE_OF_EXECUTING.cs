namespace Lannetra.Components.EBanking.Model
{
	[System.SerializableAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
	public class TRANSACTIONDATE_OF_EXECUTING {
		
		private TRANSACTIONDATE_OF_EXECUTINGDATE dATEField;
		
		public TRANSACTIONDATE_OF_EXECUTINGDATE DATE {
			get {
				return this.dATEField;
			}
			set {
				this.dATEField = value;
			}
		}
	}
}
