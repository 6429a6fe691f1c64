// Stand-in for the banks behind DDBAC: an account's booked turnover lines in the bank file
//   <Account ... OpeningBalance="1000.00">
//     <Turnover EntryDate="2025-01-02" ValueDate="2025-01-02" Amount="-45.90" Name="..." Iban="..." Bic="..."
//               Code="105" Text="Lastschrift" SepaPurpose="..."><Purpose>...</Purpose></Turnover>
// become statements; the opening balance is the balance before the account's first line.
using System;
using System.Linq;
using System.Xml.Linq;
using DDBAC.Net.Swift;

namespace DDBAC.Net
{
	internal static partial class BankFile
	{
		/// <summary>The lines booked from <paramref name="from"/> to <paramref name="to"/> (entry dates, whole days) with the balances before and after them.</summary>
		public static BACSwiftStatement Statement(XElement account, DateTime from, DateTime to)
		{
			var lines = account.Elements("Turnover").Select(turnover => Line(account, turnover)).OrderBy(line => line.EntryDate).ToList();
			var opening = Amount(account, "OpeningBalance") + lines.Where(line => line.EntryDate < from.Date).Sum(line => line.Amount);
			var period = lines.Where(line => line.EntryDate >= from.Date && line.EntryDate <= to.Date).ToList();
			return new BACSwiftStatement
			{
				OpeningBalanceAmount = opening,
				OpeningBalanceDate = from.Date,
				ClosingBalanceAmount = opening + period.Sum(line => line.Amount),
				ClosingBalanceDate = to.Date,
				StatementLines = period
			};
		}

		public static BACSwiftStatementLine Line(XElement account, XElement turnover)
		{
			var currency = Text(turnover, "Currency", Text(account, "Currency", "EUR"));
			return new BACSwiftStatementLine
			{
				Amount = Amount(turnover, "Amount"),
				OriginalAmount = Amount(turnover, turnover.Attribute("OriginalAmount") != null ? "OriginalAmount" : "Amount"),
				CurrencyCode = currency,
				OriginalCurrencyCode = Text(turnover, "OriginalCurrency", currency),
				Name = Text(turnover, "Name", ""),
				IBAN = Text(turnover, "Iban", ""),
				BIC = Text(turnover, "Bic", ""),
				BusinessTransactionCode = int.Parse(Text(turnover, "Code", "0")),
				BusinessTransactionText = Text(turnover, "Text", ""),
				SepaPurpose = Text(turnover, "SepaPurpose", ""),
				EntryDate = Date(turnover, "EntryDate"),
				ValidityDate = turnover.Attribute("ValueDate") != null ? Date(turnover, "ValueDate") : Date(turnover, "EntryDate"),
				PurposeLines = turnover.Elements("Purpose").Select(purpose => purpose.Value).ToList()
			};
		}
	}
}
