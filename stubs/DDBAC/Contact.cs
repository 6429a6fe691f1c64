// Stand-in for DDBAC.Net's contacts (BACContact, BACContacts): a contact is kept in the library's
// contact store, the file BACContacts.xml beside the bank file, as one <Customer> element (the same XML
// that SaveToXml gives and LoadXml takes). Its dialogs (NewWizard, Synchronize, ...) are in
// ContactDialogs.cs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace DDBAC.Net
{
	public partial class BACContact
	{
		private readonly Dictionary<string, string> _fields = new Dictionary<string, string>();

		/// <summary>The contact's key in the store; null until it is created there.</summary>
		internal string Id { get; private set; }

		public int CountryCode { get; set; }

		public int HBCIVersion { get; set; }

		public string BankCode { get; set; }

		public string Name { get; set; }

		public string CustomerID { get; set; }

		public string UserID { get; set; }

		public string SecurityMediaID { get; set; }

		public BACSecurityMediaTypes SecurityMediaType { get; set; } = BACSecurityMediaTypes.PIN_TAN;

		public string CustomerSystemStatus { get; set; }

		public string BankUserID { get; set; }

		public string CommunicationsService { get; set; }

		public string CommunicationsAddress { get; set; }

		public string CustomerSystemID { get; set; }

		/// <summary>The bank parameter data (BPD) of the last synchronisation.</summary>
		public BACBankData BankData { get; private set; } = new BACBankData(Enumerable.Empty<XElement>());

		/// <summary>The accounts (UPD) of the last synchronisation.</summary>
		public List<BACAccount> Accounts { get; } = new List<BACAccount>();

		/// <summary>The SEPA pain formats the bank names in its parameters for SEPA account data (HISPAS).</summary>
		public IEnumerable<string> AvailableSepaDescriptors =>
			BankData.Segments.Find("HISPAS")?.Values.Where(value => value.StartsWith("urn:iso:std:iso:20022:tech:xsd:pain.")) ?? Enumerable.Empty<string>();

		public string GetField(string name) => _fields.TryGetValue(name, out var value) ? value : null;

		internal void SetField(string name, string value) => _fields[name] = value;

		public bool NeedSynchronisation() => BankData.Segments.Count == 0;

		public void RemoveAccount(BACAccount account) => Accounts.Remove(account);

		public string SaveToXml()
		{
			var customer = BankFile.WriteProperties(this, new XElement("Customer", new XAttribute("Id", Id ?? "")));
			customer.Add(_fields.Select(field => new XElement("Field", new XAttribute("Name", field.Key), field.Value)));
			customer.Add(Accounts.Select(account => BankFile.WriteProperties(account, new XElement("Account",
				new XAttribute("Transactions", string.Join(" ", account.AvailableTransactions.Select(transaction => transaction.Type)))))));
			customer.Add(BankData.Elements);
			return customer.ToString();
		}

		public void LoadXml(string xml)
		{
			var customer = XElement.Parse(xml);
			Id = string.IsNullOrEmpty((string)customer.Attribute("Id")) ? null : (string)customer.Attribute("Id");
			BankFile.ReadProperties(customer, this);
			_fields.Clear();
			foreach (var field in customer.Elements("Field"))
				_fields[(string)field.Attribute("Name")] = field.Value;
			Accounts.Clear();
			foreach (var element in customer.Elements("Account"))
			{
				var account = new BACAccount { Contact = this };
				BankFile.ReadProperties(element, account);
				account.SetTransactions((string)element.Attribute("Transactions"));
				Accounts.Add(account);
			}
			BankData = new BACBankData(customer.Elements("Segment"));
		}

		internal void SetBankData(IEnumerable<XElement> segments) => BankData = new BACBankData(segments);

		public bool IsPersistant() => Id != null && Stored(BankFile.LoadContacts()) != null;

		public void Create()
		{
			Id = Id ?? Guid.NewGuid().ToString();
			var contacts = BankFile.LoadContacts();
			contacts.Root.Add(XElement.Parse(SaveToXml()));
			BankFile.SaveContacts(contacts);
		}

		public void Update()
		{
			var contacts = BankFile.LoadContacts();
			var stored = Stored(contacts) ?? throw new BACException("Der Kontakt " + Name + " ist nicht gespeichert.");
			stored.ReplaceWith(XElement.Parse(SaveToXml()));
			BankFile.SaveContacts(contacts);
		}

		public void Delete()
		{
			var contacts = BankFile.LoadContacts();
			Stored(contacts)?.Remove();
			BankFile.SaveContacts(contacts);
		}

		private XElement Stored(XDocument contacts) =>
			contacts.Root.Elements("Customer").FirstOrDefault(customer => (string)customer.Attribute("Id") == Id);
	}

	public class BACContacts : List<BACContact>
	{
		/// <summary>Loads every stored contact (the callers' filter is always empty).</summary>
		public void Populate(string filter)
		{
			Clear();
			foreach (var customer in BankFile.LoadContacts().Root.Elements("Customer"))
			{
				var contact = new BACContact();
				contact.LoadXml(customer.ToString());
				Add(contact);
			}
		}
	}
}
