namespace Lannetra.Components.EBanking.Model
{
	[System.SerializableAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
	public class TRANSACTIONDATE_CREATION {
		
		private TRANSACTIONDATE_CREATIONDATE dATEField;
		
		public TRANSACTIONDATE_CREATIONDATE DATE {
			get {
				return this.dATEField;
			}
			set {
				this.dATEField = value;
			}
		}
	}
}
