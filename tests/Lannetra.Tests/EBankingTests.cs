using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Lannetra.Components.EBanking;
using Lannetra.Components.EBanking.Extensions;
using Lannetra.Components.EBanking.Interface;
using Xunit;

namespace Lannetra.Tests
{
	/// <summary>
	/// The e-banking component as the host calls it, against the DDBAC stand-in with a copy of the
	/// example's bank file (examples/Host/ebanking/bank.xml). The component's state is process-wide.
	/// </summary>
	[Collection("DDBAC")]
	public class EBankingTests : IDisposable
	{
		private const string Giro = "DE98123456701234567890";
		private const string Tagesgeld = "DE21123456700987654321";
		private readonly IEBanking _banking = new EBankingComVisible();
		private readonly string _dir = Path.Combine(Path.GetTempPath(), "ebanking-" + Guid.NewGuid().ToString("N"));
		private readonly Flags _flags = new Flags();

		public EBankingTests()
		{
			Directory.CreateDirectory(_dir);
			BankFile(_ => { });
			EBanking.RegistryHelper = _flags;
			_banking.SetProductAndVersion("Test", "1.0");
		}

		public void Dispose()
		{
			Environment.SetEnvironmentVariable("DDBAC_BANKFILE", null);
			Directory.Delete(_dir, true);
		}

		private class Flags : IEbankingRegistryHelper
		{
			public bool Mt940;
			public bool UseMt940ForAccountMovements() => Mt940;
			public bool DeactivateVopEnabled() => false;
			public bool IsDdbacNetActivated() => false;
		}

		private string BankFilePath => Path.Combine(_dir, "bank.xml");

		private void BankFile(Action<XDocument> change)
		{
			var bankFile = XDocument.Load(File.Exists(BankFilePath) ? BankFilePath : "EBanking/bank.xml");
			change(bankFile);
			bankFile.Save(BankFilePath);
			Environment.SetEnvironmentVariable("DDBAC_BANKFILE", BankFilePath);
		}

		private static XElement AccountElement(XDocument bankFile, string iban) =>
			bankFile.Descendants("Account").Single(account => (string)account.Attribute("Iban") == iban);

		private void CreateContact()
		{
			_banking.CountryCode = 280;
			_banking.AccountBlz = "12345670";
			Assert.True(_banking.CreateOnlineContact());
		}

		private void SelectAndLogin(string iban)
		{
			_banking.GetFinTSAccounts();
			Assert.True(_banking.FindContactByIban(iban));
			Assert.True(_banking.LoginCurrentContact().Success);
		}

		private static DateTime D(string date) => DateTime.ParseExact(date, "yyyy-MM-dd", CultureInfo.InvariantCulture);

		private static string Value(XElement parent, string name) =>
			(string)parent.Element(name).Element("VALUE").Attribute("PREFIX") + parent.Element(name).Element("VALUE").Value;

		[Fact]
		public void CreateOnlineContactTakesTheBanksCustomerAndIsCancelledWithoutOne()
		{
			CreateContact();

			Assert.Equal("Beispielbank Nord", _banking.ContactName);
			Assert.Equal("Beispielbank Nord", _banking.BankName);
			Assert.False(_banking.NeedsSynchronisation);
			Assert.Equal(2, _banking.BacAccountCount);
			Assert.Equal("MUSTER01", _banking.UserID);
			Assert.Equal("300", _banking.HBCIVersion);

			_banking.AccountBlz = "87654320";
			Assert.False(_banking.CreateOnlineContact());
		}

		[Fact]
		public void ContactsGoOutAsXmlAndComeBackOnce()
		{
			CreateContact();
			EBanking.LoadContacts();
			var xml = EBanking.GetContactsXml();
			Assert.True(EBanking.FindContactByName("Beispielbank Nord"));

			EBanking.RemoveAllContacts();
			EBanking.LoadContacts();
			Assert.Equal("", EBanking.GetContactsXml());
			Assert.False(EBanking.FindContactByName("Beispielbank Nord"));

			EBanking.LoadContactsFromXml(xml);
			EBanking.LoadContactsFromXml(xml);
			Assert.True(EBanking.FindContactByName("Beispielbank Nord"));
			Assert.Equal(2, _banking.GetFinTSAccounts().Length);
		}

		[Fact]
		public void AccountsAreListedAndSelectedByIbanOrNumber()
		{
			CreateContact();

			var accounts = _banking.GetFinTSAccounts();
			Assert.Equal(new[] { "1234567890", "987654321" }, accounts.Select(a => a.AccountNumber));
			Assert.Equal(new[] { "Girokonto", "Tagesgeld" }, accounts.Select(a => a.AccountName));
			Assert.All(accounts, a => Assert.Equal("Max Mustermann", a.AccountHolder));
			Assert.True(accounts[0].IsSepa);

			Assert.True(_banking.FindContactByIban(Tagesgeld));
			Assert.Equal("987654321", _banking.AccountNumber);
			Assert.Equal("BSPNDEHHXXX", _banking.Bic);
			Assert.True(_banking.FindContactByAccount("12345670", "1234567890"));
			Assert.Equal(Giro, _banking.Iban);
			Assert.False(_banking.FindContactByAccount("12345670", "1234567890", "USD", null, null));
			Assert.False(_banking.FindContactByIban("DE02120300000000202051"));
			Assert.Equal(new[] { "1234567890", "987654321" }, _banking.GetCurrentContactAccounts().Select(a => a.AccountNumber));
		}

		[Fact]
		public void LoginSynchronizeAndLogoff()
		{
			CreateContact();
			SelectAndLogin(Giro);
			BankFile(bankFile => AccountElement(bankFile, Tagesgeld).Parent.Add(
				new XElement("Account", new XAttribute("Number", "555"), new XAttribute("Iban", "DE54123456700000000555"))));

			Assert.True(_banking.SynchronizeCurrentContact().Success);
			Assert.True(_banking.OpenHomebankingContactsUi().Success);
			_banking.LogoffCurrentContact();

			Assert.Equal("Kein Bankingkontakt ausgewählt.", _banking.GetAccountMovements(D("2025-01-01"), D("2025-01-31")).Message);
			Assert.Equal(3, _banking.GetFinTSAccounts().Length);

			BankFile(bankFile => AccountElement(bankFile, Giro).Parent.Attribute("UserId").Value = "ANDERER");
			Assert.True(_banking.FindContactByIban(Giro));
			var login = _banking.LoginCurrentContact();
			Assert.False(login.Success);
			Assert.Contains("MUSTER01", login.Message);
		}

		[Fact]
		public void DeleteAccountRemovesTheAccountThenTheContact()
		{
			CreateContact();
			_banking.GetFinTSAccounts();

			_banking.DeleteAccount("12345670", "987654321");
			Assert.Equal(new[] { Giro }, _banking.GetFinTSAccounts().Select(a => a.Iban));

			_banking.DeleteAccount("12345670", "1234567890");
			Assert.Empty(_banking.GetFinTSAccounts());
			EBanking.LoadContacts();
			Assert.Equal("", EBanking.GetContactsXml());
		}

		[Fact]
		public void AccountMovementsHoldTheLinesOfThePeriodWithTheirBalances()
		{
			CreateContact();
			SelectAndLogin(Giro);

			var result = _banking.GetAccountMovements(D("2025-01-03"), D("2025-01-31"));
			var response = XElement.Parse(result.Result);
			Assert.Equal(ErrorLevel.None, result.ErrorType);
			Assert.Equal("TRANSACTION_LIST", (string)response.Attribute("TYPE"));
			Assert.Equal("+3950.00", Value(response, "OPENING_BALANCE"));
			Assert.Equal("+3035.80", Value(response, "CLOSING_BALANCE"));
			var lines = response.Element("TRANSACTIONS").Elements("TRANSACTION").ToList();
			Assert.Equal(new[] { "-850.00", "-64.20" }, lines.Select(line => Value(line, "AMOUNT")));
			Assert.Equal(new[] { "Miete Januar", "Whg. 3 links" }, lines[0].Element("PURPOSE").Elements("TEXT").Select(t => t.Value));
			Assert.Equal("DE64100200303333333333", lines[1].Element("PEER").Element("ACCOUNT").Element("ACCOUNTID").Value);
			Assert.Equal("14", (string)lines[1].Element("VALIDITY_DATE").Element("DATE").Attribute("DAY"));

			var empty = XElement.Parse(_banking.GetAccountMovements(D("2025-03-01"), D("2025-03-31")).Result);
			Assert.Empty(empty.Element("TRANSACTIONS").Elements());
			Assert.Equal("+2121.60", Value(empty, "OPENING_BALANCE"));
			Assert.Equal("+2121.60", Value(empty, "CLOSING_BALANCE"));
		}

		[Fact]
		public void SegmentsAndExecutionDatesAreCheckedAgainstTheBankParameters()
		{
			CreateContact();
			SelectAndLogin(Giro);

			Assert.True(_banking.HasSegment("HKKAZ").Success);
			Assert.False(_banking.HasSegment("HKDSC").Success);
			Assert.Equal("90", _banking.GetValueFromSegment("HICSES", 5, 2).Result);
			Assert.Equal(ErrorLevel.Error, _banking.GetValueFromSegment("HICSES", 9, 1).ErrorType);
			Assert.Contains("'SEPA-COR1-Lastschrift einreichen' nicht", _banking.GetValueFromSegment("HIDSCS", 1, 1).Message);
			var segment = XElement.Parse(_banking.CreateXmlFromSegment("HIKAZS").Result);
			Assert.Equal("6", (string)segment.Attribute("VERSION"));
			Assert.Equal("360", segment.Element("ParameterKontoumsaetzeZeitraum1").Element("Speicherzeitraum1").Value);
			Assert.Equal("false", segment.Element("ParameterKontoumsaetzeZeitraum1").Element("AlleKontenErlaubt1").Value);
			Assert.True(_banking.CheckHbciVersion().Success);

			var today = DateTime.Today;
			Assert.Contains("Min. Vorlaufzeit von 1", _banking.CheckExecutionDateTransaction("HICSES", today).Message);
			Assert.True(_banking.CheckExecutionDateTransaction("HICSES", today.AddWorkdays(1)).Success);
			Assert.Contains("Max. Vorlaufzeit von 90", _banking.CheckExecutionDateTransaction("HICSES", today.AddWorkdays(91)).Message);
			Assert.False(_banking.CheckExecutionDateSepaDebit("HIDSES", "FRST", today.AddWorkdays(4)).Success);
			Assert.True(_banking.CheckExecutionDateSepaDebit("HIDSES", "FRST", today.AddWorkdays(5)).Success);
			Assert.True(_banking.CheckExecutionDateSepaDebit("HIDSES", "RCUR", today.AddWorkdays(2)).Success);
		}

		[Fact]
		public void HbciVersionCheckFailsWhenTheBankOffersANewerOne()
		{
			CreateContact();
			EBanking.LoadContacts();
			EBanking.LoadContactsFromXml(EBanking.GetContactsXml().Replace("HBCIVersion=\"300\"", "HBCIVersion=\"220\""));
			SelectAndLogin(Giro);

			var check = _banking.CheckHbciVersion();
			Assert.False(check.Success);
			Assert.Contains("HBCI-Version 220", check.Message);
			Assert.Contains("Version 300", check.Message);
		}

		[Fact]
		public void WorkdaysSkipWeekendsFixedHolidaysAndEaster()
		{
			Assert.Equal((D("2025-04-18"), D("2025-04-20"), D("2025-04-21")), EBankingHelper.CalculateEaster(2025));
			Assert.Equal(D("2024-03-31"), EBankingHelper.CalculateEaster(2024).EasterSunday);
			Assert.Equal(D("2019-04-21"), EBankingHelper.CalculateEaster(2019).EasterSunday);
			Assert.False(EBankingHelper.IsWorkday(D("2025-05-01")));
			Assert.False(EBankingHelper.IsWorkday(D("2025-12-26")));
			Assert.True(EBankingHelper.IsWorkday(D("2025-12-24")));

			Assert.Equal(D("2025-04-22"), D("2025-04-17").AddWorkdays(1));
			Assert.Equal(D("2025-04-17"), D("2025-04-22").AddWorkdays(-1));
			Assert.Equal(D("2025-01-02"), D("2024-12-24").AddWorkdays(4));
		}

		[Fact]
		public void DirectDebitLeadTimesOfVersion2SegmentsFollowTypeAndSequence()
		{
			// type;sequence;days;cut-off: core FRST/OOFF 5 days, core FNAL/RCUR 2 days, a cut-off at midnight is always past
			const string min = "0;2;5;000000;0;1;2;000000;1;0;1;000000";
			Assert.Equal(6, EBankingHelper.GetMinDirectDebitDaysOfSegmentV2(min, "FRST", false));
			Assert.Equal(3, EBankingHelper.GetMinDirectDebitDaysOfSegmentV2(min, "RCUR", false));
			Assert.Equal(2, EBankingHelper.GetMinDirectDebitDaysOfSegmentV2(min, "FRST", true));
			Assert.Equal(30, EBankingHelper.GetMaxDirectDebitDaysOfSegmentV2("0;1;60;0;2;30", "OOFF", false));
			Assert.Equal(0, EBankingHelper.GetMaxDirectDebitDaysOfSegmentV2("1;0;60", "OOFF", false));
		}

		[Fact]
		public void AccountListSkipsOldCurrencyAndBanksWithoutParametersAndHoldsAPlaceForUnsynchronisedContacts()
		{
			BankFile(bankFile =>
			{
				AccountElement(bankFile, Tagesgeld).SetAttributeValue("Currency", "DEM");
				var other = bankFile.Root.Elements("Bank").Last();
				other.Add(new XElement("Customer", new XAttribute("UserId", "SUED1"),
					new XElement("Account", new XAttribute("Number", "5566778899"), new XAttribute("Iban", "DE76876543205566778899"))));
				other.Elements("Segment").Where(s => (string)s.Attribute("Type") == "HIBPA").Remove();
			});
			CreateContact();
			_banking.AccountBlz = "87654320";
			Assert.True(_banking.CreateOnlineContact());
			EBanking.LoadContactsFromXml("<xml><Customer Name=\"Neu\" BankCode=\"50010517\" UserID=\"NEU\" /></xml>");

			var accounts = _banking.GetFinTSAccounts();

			Assert.Equal(new[] { "1234567890" }, accounts.Where(a => !a.NeedsSynchronization).Select(a => a.AccountNumber));
			var placeholder = accounts.Single(a => a.NeedsSynchronization);
			Assert.Equal(("Neu", "50010517", "EUR", "NEU"), (placeholder.Contact, placeholder.BankCode, placeholder.Currency, placeholder.UserID));
		}

		[Fact]
		public void Mt940FlagSkipsCamtAndCreditCardsAnswerFromTheirOwnOrder()
		{
			BankFile(bankFile =>
			{
				AccountElement(bankFile, Giro).SetAttributeValue("Transactions", "HKCAZ");
				AccountElement(bankFile, Tagesgeld).SetAttributeValue("Transactions", "DKKKU");
				AccountElement(bankFile, Tagesgeld).Add(new XElement("Turnover", new XAttribute("EntryDate", "2025-02-10"), new XAttribute("Amount", "-12000.00"),
					new XElement("Purpose", "Karte 1"), new XElement("Purpose", "Reise")));
				bankFile.Root.Element("Bank").Add(new XElement("Segment", new XAttribute("Type", "DIKKUS"), new XAttribute("Version", "2")));
			});
			CreateContact();
			SelectAndLogin(Giro);

			Assert.Equal(ErrorLevel.None, _banking.GetAccountMovements(D("2025-01-01"), D("2025-01-31")).ErrorType);
			_flags.Mt940 = true;
			Assert.Equal("Es wurde kein unterstütztes Verfahren zur Umsatzabholung gefunden", _banking.GetAccountMovements(D("2025-01-01"), D("2025-01-31")).Message);

			_banking.LogoffCurrentContact();
			SelectAndLogin(Tagesgeld);
			var card = XElement.Parse(_banking.GetAccountMovements(D("2025-02-01"), D("2025-02-28")).Result);
			Assert.Equal("+0.00", Value(card, "OPENING_BALANCE"));
			Assert.Equal("31", (string)card.Element("OPENING_BALANCE").Element("DATE").Attribute("DAY"));
			Assert.Equal("-1987.66", Value(card, "CLOSING_BALANCE"));
			var line = card.Element("TRANSACTIONS").Element("TRANSACTION");
			Assert.Equal("-12000.00", Value(line, "AMOUNT"));
			Assert.Equal(new[] { "Karte 1", "Reise", "", "" }, line.Element("PURPOSE").Elements("TEXT").Select(t => t.Value));
		}
	}
}
