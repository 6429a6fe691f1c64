// Stand-in for DDBAC.Net's BACAccount: an account of a contact (or a counterparty's account in an order)
// and the business transactions its bank allows for it (user parameter data, UPD).
using System.Collections.Generic;
using System.Linq;

namespace DDBAC.Net
{
	public partial class BACAccount
	{
		public string AccountNumber { get; set; }

		public string BankCode { get; set; }

		public string Currency { get; set; }

		public string CustomerID { get; set; }

		public string AcctName { get; set; }

		public string NameEins { get; set; }

		public string NameZwei { get; set; }

		public string SepaName { get; set; }

		public string IBAN { get; set; }

		public string BIC { get; set; }

		public string CountryCode { get; set; }

		public BACContact Contact { get; internal set; }

		public List<BACAllowedTransaction> AvailableTransactions { get; } = new List<BACAllowedTransaction>();

		public bool IsSepa() => !string.IsNullOrEmpty(IBAN);

		internal void SetTransactions(string types)
		{
			AvailableTransactions.Clear();
			AvailableTransactions.AddRange((types ?? "").Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries)
				.Select(type => new BACAllowedTransaction(type)));
		}

		/// <summary>
		/// The bank's parameter segment of highest version for a business transaction that this account
		/// allows, by its order code ("HKKAZ") or its parameter segment ("HIKAZS"); null when the bank
		/// does not offer it or the account does not allow it.
		/// </summary>
		public BACSegment FindOptimalBPDSegment(string code)
		{
			var isParameter = code.Length > 2 && code[1] == 'I' && code.EndsWith("S");
			var order = isParameter ? code[0] + "K" + code.Substring(2, code.Length - 3) : code;
			var parameter = isParameter ? code : code[0] + "I" + code.Substring(2) + "S";
			if (!AvailableTransactions.Any(transaction => transaction.Type == order))
				return null;
			return Contact?.BankData.Segments.Find(parameter);
		}
	}

	/// <summary>A business transaction that the bank allows for an account.</summary>
	public class BACAllowedTransaction
	{
		public BACAllowedTransaction(string type)
		{
			Type = type;
		}

		public string Type { get; }
	}
}
