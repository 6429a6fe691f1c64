// Stand-in for the dialogs of DDBAC.Net's BACContact (new-contact wizard, synchronisation, login,
// HBCI version): they show nothing and do their work on the bank file.
using System;
using System.Linq;
using System.Xml.Linq;

namespace DDBAC.Net
{
	public partial class BACContact
	{
		/// <summary>
		/// Creates the contact for the preset bank code from the bank's customer in the bank file,
		/// synchronised and stored; cancelled when the bank file has no customer at that bank.
		/// </summary>
		public BACDialogResults NewWizard(IntPtr owner)
		{
			var bank = BankFile.FindBank(BankFile.Load(), BankCode);
			var customer = bank?.Element("Customer");
			if (customer == null)
				return BACDialogResults.bacdrCancel;
			UserID = BankFile.Text(customer, "UserId");
			CustomerID = BankFile.Text(customer, "CustomerId", UserID);
			SecurityMediaType = (BACSecurityMediaTypes)Enum.Parse(typeof(BACSecurityMediaTypes), BankFile.Text(customer, "Media", "PIN_TAN"));
			Name = BankFile.Text(bank, "Name");
			if (CountryCode == 0)
				CountryCode = int.Parse(BankFile.Text(bank, "Country", "280"));
			var result = Synchronize(owner);
			if (result != BACDialogResults.bacdrSuccess)
				return result;
			HBCIVersion = HighestHbciVersion();
			Create();
			return BACDialogResults.bacdrSuccess;
		}

		/// <summary>
		/// Fetches the bank parameters (the bank's segments) and the customer's accounts from the bank file;
		/// cancelled when the bank does not know the contact's user id.
		/// </summary>
		public BACDialogResults Synchronize(IntPtr owner)
		{
			var bank = BankFile.FindBank(BankFile.Load(), BankCode);
			var customer = BankFile.FindCustomer(bank, UserID);
			if (customer == null)
				return BACDialogResults.bacdrCancel;
			SetField("BankName", BankFile.Text(bank, "Name"));
			SetField("ITanSupported", BankFile.Text(bank, "ITanSupported"));
			CommunicationsService = "HTTPS";
			CommunicationsAddress = CommunicationsAddress ?? BankFile.Text(bank, "Address");
			SetBankData(bank.Elements("Segment"));
			Accounts.Clear();
			foreach (var element in customer.Elements("Account"))
			{
				var account = new BACAccount
				{
					Contact = this,
					AccountNumber = BankFile.Text(element, "Number"),
					BankCode = BankCode,
					Currency = BankFile.Text(element, "Currency", "EUR"),
					CustomerID = CustomerID,
					AcctName = BankFile.Text(element, "Name"),
					NameEins = BankFile.Text(element, "Holder"),
					IBAN = BankFile.Text(element, "Iban"),
					BIC = BankFile.Text(element, "Bic", BankFile.Text(bank, "Bic")),
					CountryCode = BankFile.Text(bank, "Country", "280")
				};
				account.SetTransactions(BankFile.Text(element, "Transactions"));
				Accounts.Add(account);
			}
			if (IsPersistant())
				Update();
			return BACDialogResults.bacdrSuccess;
		}

		/// <summary>Logs the contact in at its bank; fails when the bank does not know its user id (a web-scraping contact: at Connect).</summary>
		public IBACSecurity AuthenticateUI(IntPtr owner)
		{
			if (!IsWebScraping && BankFile.FindCustomer(BankFile.FindBank(BankFile.Load(), BankCode), UserID) == null)
				throw new BACException("Anmeldung fehlgeschlagen: die Bank " + BankCode + " kennt die Benutzerkennung " + UserID + " nicht.");
			return new BACSecurity(this);
		}

		/// <summary>Switches the contact to the highest HBCI version that the bank offers (HIBPA).</summary>
		public BACDialogResults ChangeHbciVersion(IntPtr owner)
		{
			if (BankData.HIBPA == null)
				return BACDialogResults.bacdrCancel;
			HBCIVersion = HighestHbciVersion();
			if (IsPersistant())
				Update();
			return BACDialogResults.OK;
		}

		private int HighestHbciVersion()
		{
			var hibpa = BankData.HIBPA;
			var versions = Enumerable.Range(1, hibpa == null ? 0 : 99).Select(i => hibpa[7, i]).TakeWhile(version => version != null).OfType<int>();
			return versions.DefaultIfEmpty(300).Max();
		}
	}
}
