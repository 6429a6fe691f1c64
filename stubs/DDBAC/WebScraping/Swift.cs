// Stand-in for DDBAC.Net.Swift's parts that the screen-scraping proxy reads: the balances'
// currencies of a statement, the interim report (unbooked lines, MT942) and a line's domestic account
// (taken from a German IBAN).
using System.Collections.Generic;

namespace DDBAC.Net.Swift
{
	public partial class BACSwiftStatement
	{
		public string OpeningBalanceCurrencyCode { get; set; }

		public string ClosingBalanceCurrencyCode { get; set; }
	}

	public class BACSwiftInterimTransactionReport
	{
		public List<BACSwiftStatementLine> StatementLines { get; set; } = new List<BACSwiftStatementLine>();
	}

	public partial class BACSwiftStatementLine
	{
		/// <summary>A SEPA line names the counterparty by IBAN.</summary>
		public bool ContainsSepa => !string.IsNullOrEmpty(IBAN);

		/// <summary>The counterparty's bank code: positions 5 to 12 of a German IBAN.</summary>
		public string BankCode => IsGermanIban ? IBAN.Substring(4, 8) : "";

		/// <summary>The counterparty's account number: the last ten digits of a German IBAN without leading zeros.</summary>
		public string AccountNumber => IsGermanIban ? IBAN.Substring(12).TrimStart('0') : "";

		private bool IsGermanIban => IBAN != null && IBAN.Length == 22 && IBAN.StartsWith("DE");
	}
}
