// Stand-in for DDBAC.Net.Swift: an account statement (MT940 / camt, already parsed) and its booked lines.
using System;
using System.Collections.Generic;

namespace DDBAC.Net.Swift
{
	public class BACSwiftStatement
	{
		public decimal OpeningBalanceAmount { get; set; }

		public DateTime OpeningBalanceDate { get; set; }

		public decimal ClosingBalanceAmount { get; set; }

		public DateTime ClosingBalanceDate { get; set; }

		public List<BACSwiftStatementLine> StatementLines { get; set; } = new List<BACSwiftStatementLine>();
	}

	public class BACSwiftStatementLine
	{
		public decimal Amount { get; set; }

		public decimal OriginalAmount { get; set; }

		public string CurrencyCode { get; set; }

		public string OriginalCurrencyCode { get; set; }

		public string Name { get; set; }

		public string IBAN { get; set; }

		public string BIC { get; set; }

		public int BusinessTransactionCode { get; set; }

		public string BusinessTransactionText { get; set; }

		public string SepaPurpose { get; set; }

		public DateTime EntryDate { get; set; }

		public DateTime ValidityDate { get; set; }

		public List<string> PurposeLines { get; set; } = new List<string>();
	}
}
