// Stand-in for DDBAC.Web.Scraper, the library's access to banks by web scraping: BACScrapers hands out
// a scraper (IDialog) by its id; a scraper signs a contact on at its bank, answers segments (orders) and
// signs off. The scrapers are listed in the bank file as
//   <Scraper Id="WebScraping.Musterbank" Bank="10020030">
//     <Parameter Id="PIN" Label="PIN" MinLength="5" MaxLength="10" Secret="true"/> ...
//   </Scraper>
// and offer the business transactions of their bank (its <Segment> elements). The bank's side of the
// orders is in ScraperBank.cs.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using DDBAC.Net;

namespace DDBAC.Web.Scraper
{
	public interface IDialog
	{
		/// <summary>The parameters the scraper asks for at sign-on besides the contact's (PIN, PIN2).</summary>
		IEnumerable<ParameterInfo> Parameters { get; }

		/// <summary>The business transactions the bank offers, as its parameter segments.</summary>
		IEnumerable<TransactionInfo> Transactions { get; }

		/// <summary>Signs the contact on with the PIN in its field "PIN"; then its accounts and bank data are known.</summary>
		BACMessage Connect(BACContact contact, IBACSecurity security);

		BACMessage Execute(BACSegment segment);

		void Disconnect();
	}

	/// <summary>A parameter of the scraper, read like a contact parameter; a secret one is to be entered hidden.</summary>
	public class ParameterInfo : BACContactParameter
	{
		internal ParameterInfo(XElement parameter) : base(parameter)
		{
			IsSecret = BankFile.Text(parameter, "Secret", "false") == "true";
		}

		public bool IsSecret { get; }
	}

	public class TransactionInfo
	{
		internal TransactionInfo(BACSegment segment)
		{
			Type = segment.Type;
			Segment = segment.ToFinTS();
		}

		/// <summary>The parameter segment's type, e.g. HISALS.</summary>
		public string Type { get; }

		/// <summary>The parameter segment as the bank sends it, e.g. "HISALS:5:6:0+1+1+0'".</summary>
		public string Segment { get; }
	}

	public static class BACScrapers
	{
		/// <summary>The scraper with this id, or null when the bank file lists none.</summary>
		public static IDialog GetWebScraper(string id)
		{
			var bankFile = BankFile.Load();
			var scraper = bankFile.Root.Elements("Scraper").FirstOrDefault(element => BankFile.Text(element, "Id") == id);
			var bank = scraper == null ? null : BankFile.FindBank(bankFile, BankFile.Text(scraper, "Bank"));
			return bank == null ? null : new ScraperDialog(scraper, bank);
		}
	}
}
