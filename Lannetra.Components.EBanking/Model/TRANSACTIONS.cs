namespace Lannetra.Components.EBanking.Model
{
	[System.SerializableAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
	[System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
	public class TRANSACTIONS {
		
		private TRANSACTIONSTRANSACTION[] tRANSACTIONField;
		
		[System.Xml.Serialization.XmlElementAttribute("TRANSACTION")]
		public TRANSACTIONSTRANSACTION[] TRANSACTION {
			get {
				return this.tRANSACTIONField;
			}
			set {
				this.tRANSACTIONField = value;
			}
		}
	}
}
