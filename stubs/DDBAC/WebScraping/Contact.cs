// Stand-in for DDBAC.Net's contact, account and bank data members that the screen-scraping proxy
// calls: a contact's fields by index (PIN, TAN), the bank's best parameter segment, and an account found
// by its number or IBAN.
using System.Collections.Generic;
using System.Linq;

namespace DDBAC.Net
{
	public partial class BACContact
	{
		/// <summary>A contact of a web-scraping access: its scraper signs it on (IDialog.Connect), not AuthenticateUI.</summary>
		internal bool IsWebScraping { get; set; }

		public string this[string name]
		{
			set => SetField(name, value);
		}
	}

	public partial class BACAccount
	{
		/// <summary>As FindOptimalBPDSegment(code); the flag is accepted for the library's signature.</summary>
		public BACSegment FindOptimalBPDSegment(string code, bool flag) => FindOptimalBPDSegment(code);
	}

	public partial class BACBankData
	{
		/// <summary>The bank's parameter segment of this type with the highest version, or null when it is not offered.</summary>
		public BACSegment FindBest(string type) => Segments.Find(type);
	}

	public static class BACAccountsExtensions
	{
		/// <summary>
		/// The account with this IBAN, else the one with this account number (and bank code and currency
		/// where given); null when there is none. The sub-account and BIC are not needed to tell them apart.
		/// </summary>
		public static BACAccount FindAccount(this List<BACAccount> accounts, string iban, string bic, string accountNumber, string subAccount, string bankCode, string currency)
		{
			if (!string.IsNullOrEmpty(iban))
				return accounts.FirstOrDefault(account => account.IBAN == iban);
			return accounts.FirstOrDefault(account => account.AccountNumber == accountNumber
				&& (string.IsNullOrEmpty(bankCode) || account.BankCode == bankCode)
				&& (string.IsNullOrEmpty(currency) || account.Currency == currency));
		}
	}
}
