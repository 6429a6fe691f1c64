/*
 * Drives the e-banking component through IEBanking and the static EBanking members against a bank
 * described by an XML file. The constructor copies the example bank file into a temporary folder
 * and points DDBAC_BANKFILE at the copy. Tests edit that copy through BankFile and read back the
 * Order elements written into it after submissions. Most tests first create the online contact,
 * then select an account by IBAN and log in. Flags replaces the registry lookups so a test can
 * switch MT940 and VoP mid-run, and the DDBAC collection keeps xUnit from running these tests in
 * parallel.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Lannetra.Components.EBanking;
using Lannetra.Components.EBanking.Extensions;
using Lannetra.Components.EBanking.Interface;
using Lannetra.Components.EBanking.Model;
using Lannetra.Components.EBanking.ViewModel;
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
		/// <summary>
		/// The IBANs of the example customer's two accounts, whose account numbers the tests show
		/// as 1234567890 and 987654321.
		/// </summary>
		private const string Giro = "DE98123456701234567890";
		private const string Tagesgeld = "DE21123456700987654321";
		private readonly IEBanking _banking = new EBankingComVisible();
		private readonly string _dir = Path.Combine(Path.GetTempPath(), "ebanking-" + Guid.NewGuid().ToString("N"));
		/// <summary>
		/// Its fields are read on each call, so setting Mt940 or Vop inside a test takes effect on
		/// the next request.
		/// </summary>
		private readonly Flags _flags = new Flags();

		public EBankingTests()
		{
			Directory.CreateDirectory(_dir);
			BankFile(_ => { });
			// Both static hooks share one Flags object, so one switch covers single and multi
			// remittances.
			EBanking.RegistryHelper = _flags;
			SepaMultiRemittance.RegistryHelper = _flags;
			_banking.SetProductAndVersion("Test", "1.0");
		}

		public void Dispose()
		{
			// Cleared so nothing points into the deleted folder; the next test's constructor sets
			// its own copy.
			Environment.SetEnvironmentVariable("DDBAC_BANKFILE", null);
			Directory.Delete(_dir, true);
		}

		private class Flags : IEbankingRegistryHelper
		{
			public bool Mt940;
			public bool Vop;
			public bool UseMt940ForAccountMovements() => Mt940;
			public bool DeactivateVopEnabled() => Vop;
			public bool IsDdbacNetActivated() => false;
		}

		private string BankFilePath => Path.Combine(_dir, "bank.xml");

		private void BankFile(Action<XDocument> change)
		{
			// The first call reads the example from the working directory. Later calls reload the
			// copy, so changes made within one test add up.
			var bankFile = XDocument.Load(File.Exists(BankFilePath) ? BankFilePath : "EBanking/bank.xml");
			change(bankFile);
			bankFile.Save(BankFilePath);
			Environment.SetEnvironmentVariable("DDBAC_BANKFILE", BankFilePath);
		}

		private static XElement AccountElement(XDocument bankFile, string iban) =>
			bankFile.Descendants("Account").Single(account => (string)account.Attribute("Iban") == iban);

		private void CreateContact()
		{
			// The country code and bank code pick the bank in the file; the assertion stops the
			// test if no contact could be created.
			_banking.CountryCode = 280;
			_banking.AccountBlz = "12345670";
			Assert.True(_banking.CreateOnlineContact());
		}

		private void SelectAndLogin(string iban)
		{
			// The account list is fetched before searching by IBAN, in the same order the details
			// test uses. Each step is asserted, so a broken setup fails here.
			_banking.GetFinTSAccounts();
			Assert.True(_banking.FindContactByIban(iban));
			Assert.True(_banking.LoginCurrentContact().Success);
		}

		private static DateTime D(string date) => DateTime.ParseExact(date, "yyyy-MM-dd", CultureInfo.InvariantCulture);

		/// <summary>A request file of the example with its DATE elements under <paramref name="dated"/> set to the date.</summary>
		private static string Request(string file, string dated = null, DateTime date = default)
		{
			var request = XElement.Load(Path.Combine("EBanking", file));
			// With dated null nothing is changed. DescendantsAndSelf lets the dated element be the
			// root itself. For example, DATE_OF_EXECUTING with 2025-04-22 sets YEAR 2025, MONTH 4
			// and DAY 22 on each DATE directly under every DATE_OF_EXECUTING.
			foreach (var element in dated == null ? Enumerable.Empty<XElement>() : request.DescendantsAndSelf(dated).Elements("DATE"))
			{
				element.SetAttributeValue("YEAR", date.Year);
				element.SetAttributeValue("MONTH", date.Month);
				element.SetAttributeValue("DAY", date.Day);
			}
			return request.ToString();
		}

		/// <summary>
		/// The file is reloaded on each call, so it shows orders written since the last look, in
		/// document order.
		/// </summary>
		private XElement[] Orders(string iban) => AccountElement(XDocument.Load(BankFilePath), iban).Elements("Order").ToArray();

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

			// The file holds no customer for this bank code, so no contact is created.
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

			// Once all contacts are removed, the export is an empty string and the name is no
			// longer found.
			_banking.LogoffCurrentContact();
			EBanking.RemoveAllContacts();
			EBanking.LoadContacts();
			Assert.Equal("", EBanking.GetContactsXml());
			Assert.False(EBanking.FindContactByName("Beispielbank Nord"));

			EBanking.LoadContactsFromXml(xml);
			// Importing the same XML twice must not double the contact: the list still holds two
			// accounts.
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
			Assert.All(accounts, a => Assert.Equal(("Max Mustermann", "1"), (a.AccountHolder, a.ITANSupported)));
			Assert.True(accounts[0].IsSepa);

			Assert.True(_banking.FindContactByIban(Tagesgeld));
			Assert.Equal("987654321", _banking.AccountNumber);
			Assert.Equal("BSPNDEHHXXX", _banking.Bic);
			// An account is also found by bank code and number, which sets Iban. With currency USD
			// the same account no longer matches, and an IBAN outside the file is not found.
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
			// While logged in, a third account is added under the same customer. Synchronizing
			// picks it up, so three accounts are listed after logoff.
			BankFile(bankFile => AccountElement(bankFile, Tagesgeld).Parent.Add(
				new XElement("Account", new XAttribute("Number", "555"), new XAttribute("Iban", "DE54123456700000000555"))));

			Assert.True(_banking.SynchronizeCurrentContact().Success);
			_banking.LogoffCurrentContact();

			// After logoff no contact is selected, so movements are refused with this message.
			Assert.Equal("Kein Bankingkontakt ausgewählt.", _banking.GetAccountMovements(D("2025-01-01"), D("2025-01-31")).Message);
			Assert.Equal(3, _banking.GetFinTSAccounts().Length);

			// A changed user id in the file makes the next login fail. The message names the user
			// id stored in the contact, and movements are then refused as not logged in.
			BankFile(bankFile => AccountElement(bankFile, Giro).Parent.Attribute("UserId").Value = "ANDERER");
			Assert.True(_banking.FindContactByIban(Giro));
			var login = _banking.LoginCurrentContact();
			Assert.False(login.Success);
			Assert.Contains("MUSTER01", login.Message);
			Assert.Equal("Nicht im Konto eingeloggt", _banking.GetAccountMovements(D("2025-01-01"), D("2025-01-31")).Message);
		}

		[Fact]
		public void DeleteAccountRemovesTheAccountThenTheContact()
		{
			CreateContact();
			_banking.GetFinTSAccounts();

			// Deleting one account leaves the contact; deleting its last account removes the
			// contact too, so the export is empty.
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

			// The opening balance is the one before the period, and the closing balance follows
			// from the lines: 3950.00 − 850.00 − 64.20 = 3035.80.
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

			// A period with no turnovers gives an empty list with equal opening and closing
			// balances.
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
			// The value at 5, 2 of HICSES is 90, the same number the maximum lead-time check below
			// reports. Index 9 gives an error, and a segment the bank lacks yields a message
			// naming the transaction.
			Assert.Equal("90", _banking.GetValueFromSegment("HICSES", 5, 2).Result);
			Assert.Equal(ErrorLevel.Error, _banking.GetValueFromSegment("HICSES", 9, 1).ErrorType);
			Assert.Contains("'SEPA-COR1-Lastschrift einreichen' nicht", _banking.GetValueFromSegment("HIDSCS", 1, 1).Message);
			var segment = XElement.Parse(_banking.CreateXmlFromSegment("HIKAZS").Result);
			Assert.Equal("6", (string)segment.Attribute("VERSION"));
			Assert.Equal("360", segment.Element("ParameterKontoumsaetzeZeitraum1").Element("Speicherzeitraum1").Value);
			Assert.Equal("false", segment.Element("ParameterKontoumsaetzeZeitraum1").Element("AlleKontenErlaubt1").Value);
			Assert.True(_banking.CheckHbciVersion().Success);

			var today = DateTime.Today;
			// Lead times count workdays from today: HICSES needs at least 1 and allows at most 90,
			// so today fails, one workday ahead passes and 91 fails.
			Assert.Contains("Min. Vorlaufzeit von 1", _banking.CheckExecutionDateTransaction("HICSES", today).Message);
			Assert.True(_banking.CheckExecutionDateTransaction("HICSES", today.AddWorkdays(1)).Success);
			Assert.Contains("Max. Vorlaufzeit von 90", _banking.CheckExecutionDateTransaction("HICSES", today.AddWorkdays(91)).Message);
			Assert.Equal("Segment 'HIXXXS' nicht gefunden", _banking.CheckExecutionDateTransaction("HIXXXS", today).Message);
			// For HIDSES, a FRST debit needs five workdays, so four fail and five pass, while RCUR
			// already passes at two.
			Assert.False(_banking.CheckExecutionDateSepaDebit("HIDSES", "FRST", today.AddWorkdays(4)).Success);
			Assert.True(_banking.CheckExecutionDateSepaDebit("HIDSES", "FRST", today.AddWorkdays(5)).Success);
			Assert.True(_banking.CheckExecutionDateSepaDebit("HIDSES", "RCUR", today.AddWorkdays(2)).Success);
		}

		[Fact]
		public void HbciVersionCheckFailsWhenTheBankOffersANewerOne()
		{
			CreateContact();
			EBanking.LoadContacts();
			// The exported contact is re-imported at HBCIVersion 220 while the bank offers 300, so
			// the check fails and names both versions.
			EBanking.LoadContactsFromXml(EBanking.GetContactsXml().Replace("HBCIVersion=\"300\"", "HBCIVersion=\"220\""));
			SelectAndLogin(Giro);

			var check = _banking.CheckHbciVersion();
			Assert.False(check.Success);
			Assert.Contains("HBCI-Version 220", check.Message);
			Assert.Contains("Version 300", check.Message);
		}

		[Fact]
		public void SepaTransfersAreBookedAsOrdersOfTheAccount()
		{
			CreateContact();
			SelectAndLogin(Giro);

			// A single undated, non-instant transfer becomes an HKCCS order for today.
			var result = _banking.SubmitSepaRemitt(Request("remit.xml"), false);
			Assert.True(result.Success);
			var order = Orders(Giro).Single();
			Assert.Equal(("HKCCS", "20.00", "Erika Musterfrau", "DE76876543205566778899", "Geburtstagsgeschenk", "false"),
				((string)order.Attribute("Code"), (string)order.Attribute("Amount"), (string)order.Attribute("Name"), (string)order.Attribute("Iban"), (string)order.Attribute("Purpose"), (string)order.Attribute("Instant")));
			Assert.Equal(DateTime.Today.ToString("yyyy-MM-dd"), (string)order.Attribute("ExecutionDate"));

			// A transfer to an IBAN the component refuses and one with a negative amount are both
			// rejected, and neither adds an order.
			var refused = _banking.SubmitSepaRemitt(Request("remit-bad-iban.xml"), false);
			Assert.False(refused.Success);
			Assert.Contains("DE77876543205566778899", refused.Message);
			var negative = _banking.SubmitSepaRemitt(Request("remit.xml").Replace("PREFIX=\"+\"", "PREFIX=\"-\""), false);
			Assert.Contains("negativen Euro-Betrag", negative.Message);
			Assert.Single(Orders(Giro));
		}

		[Fact]
		public void InstantAndDatedTransfersTakeTheirOwnOrders()
		{
			CreateContact();
			SelectAndLogin(Giro);
			var date = DateTime.Today.AddWorkdays(3);

			// The second argument asks for an instant transfer. Undated instant gives HKIPZ, dated
			// non-instant inside TRANSACTIONS gives HKCSE, and dated instant gives HKIPE. A
			// transfer dated today misses the one-day lead time and is not booked.
			Assert.True(_banking.SubmitSepaRemitt(Request("remit.xml"), true).Success);
			Assert.True(_banking.SubmitSepaRemitt("<TRANSACTIONS>" + Request("remit.xml", "DATE_OF_EXECUTING", date) + "</TRANSACTIONS>", false).Success);
			Assert.True(_banking.SubmitSepaRemitt(Request("remit.xml", "DATE_OF_EXECUTING", date), true).Success);
			var tooEarly = _banking.SubmitSepaRemitt(Request("remit.xml", "DATE_OF_EXECUTING", DateTime.Today), false);

			Assert.Contains("Mindestvorlaufzeit von 1", tooEarly.Message);
			Assert.Equal(new[] { "HKIPZ true", "HKCSE false", "HKIPE true" }, Orders(Giro).Select(o => o.Attribute("Code").Value + " " + o.Attribute("Instant").Value));
			Assert.Equal(date.ToString("yyyy-MM-dd"), (string)Orders(Giro)[1].Attribute("ExecutionDate"));
		}

		[Fact]
		public void MultiTransferBooksEachTransferWithTheBookingChoiceAndVopOptOut()
		{
			CreateContact();
			SelectAndLogin(Giro);

			// remit-multi.xml holds three transfers, so three submissions write nine orders and
			// every third order starts a batch. The second argument sets SingleBooking and the
			// third sets Instant. VopOptOut is written only after Vop is switched on, and dating
			// the batch gives HKCME.
			Assert.True(_banking.SubmitSepaMultRemitt(Request("remit-multi.xml"), true, false).Success);
			_flags.Vop = true;
			Assert.True(_banking.SubmitSepaMultRemitt(Request("remit-multi.xml", "DATE_OF_EXECUTING", DateTime.Today.AddWorkdays(2)), false, false).Success);
			Assert.True(_banking.SubmitSepaMultRemitt(Request("remit-multi.xml"), true, true).Success);

			var orders = Orders(Giro);
			Assert.Equal(new[] { "15.00", "120.50", "64.20" }, orders.Take(3).Select(o => (string)o.Attribute("Amount")));
			// An absent attribute joins as an empty string, hence the trailing space where
			// VopOptOut is not written.
			string Order(XElement o) => string.Join(" ", new[] { "Code", "Instant", "SingleBooking", "VopOptOut" }.Select(a => (string)o.Attribute(a)));
			Assert.Equal(new[] { "HKCCM false true ", "HKCME false false true", "HKIPM true true true" }, orders.Where((o, i) => i % 3 == 0).Select(Order));
			Assert.Equal(9, orders.Length);
		}

		[Fact]
		public void DirectDebitsAreB2BWithKey104AndKeepTheBanksLeadTimes()
		{
			CreateContact();
			SelectAndLogin(Giro);

			// A debit dated today misses the one-day lead time and writes no order.
			var tooEarly = _banking.SubmitSepaDebits(Request("debit-b2b.xml", "DATE_OF_EXECUTING", DateTime.Today), false);
			Assert.False(tooEarly.Success);
			Assert.Contains("Mindestvorlaufzeit von 1 Bankarbeitstagen", tooEarly.Message);
			Assert.Empty(Orders(Giro));

			Assert.True(_banking.SubmitSepaDebits(Request("debit-b2b.xml", "DATE_OF_EXECUTING", DateTime.Today.AddWorkdays(2)), false).Success);
			// Changing the key text from 104 to 105 turns the debit into the one booked as HKDSE,
			// here six workdays ahead.
			var core = Request("debit-b2b.xml", "DATE_OF_EXECUTING", DateTime.Today.AddWorkdays(6)).Replace(">104<", ">105<");
			Assert.True(_banking.SubmitSepaDebits(core, false).Success);
			Assert.Equal(new[] { "HKBSE", "HKDSE" }, Orders(Giro).Select(o => (string)o.Attribute("Code")));
			Assert.Equal(("249.00", "WV-2027-17", "OOFF", "DE98ZZZ09999999999"), Orders(Giro).Select(o => ((string)o.Attribute("Amount"), (string)o.Attribute("MandateId"), (string)o.Attribute("Sequence"), (string)o.Attribute("CreditorId"))).First());

			// Two debits in one SEPADEBITS batch with the flag true give two HKDME orders booked
			// singly. A batch dated today is refused with its own message.
			Assert.True(_banking.SubmitSepaDebits("<SEPADEBITS>" + core + core + "</SEPADEBITS>", true).Success);
			Assert.Equal(new[] { "HKDME true", "HKDME true" }, Orders(Giro).Skip(2).Select(o => o.Attribute("Code").Value + " " + o.Attribute("SingleBooking").Value));

			var batchTooEarly = _banking.SubmitSepaDebits("<SEPADEBITS>" + Request("debit-b2b.xml", "DATE_OF_EXECUTING", DateTime.Today).Replace(">104<", ">105<") + "</SEPADEBITS>", true);
			Assert.Equal("Das Ausführungsdatum liegt vor dem erstmöglichen Ausführungstag", batchTooEarly.Message);
		}

		[Fact]
		public void StandingOrdersAreSetUpChangedAndDeletedAtTheBank()
		{
			CreateContact();
			SelectAndLogin(Giro);
			string Listed() => _banking.GetStandingOrders().Result;
			// Order finds a standing order by bank id and returns null once it is gone. Date joins
			// YEAR, MONTH and DAY, as in "2027-01-02".
			XElement Order(string id) => XElement.Parse(Listed()).Descendants("STANDING_ORDER").SingleOrDefault(o => o.Element("SO_BANK_ID").Value == id);
			string Date(XElement order, string name) => string.Join("-", new[] { "YEAR", "MONTH", "DAY" }.Select(a => (string)order.Element(name).Element("DATE").Attribute(a)));

			Assert.True(_banking.SubmitStandingOrders(Request("standing-order-new.xml")).Success);
			var created = Order("DA-0002");
			Assert.Equal("2027-01-02", Date(created, "FIRST_EXECUTION"));
			Assert.Equal(("+12.50", "Sportverein Beispielstadt e.V.", "2"), (Value(created, "AMOUNT"), created.Element("RECEIVER").Element("ACCOUNT").Element("ACCOUNTHOLDER").Value, (string)created.Element("PERIODE").Attribute("POINTOFTIME")));

			Assert.True(_banking.SubmitStandingOrders(Request("standing-order-edit.xml")).Success);
			var changed = Order("DA-0002");
			Assert.Equal(("+15.00", "2027-06-02"), (Value(changed, "AMOUNT"), Date(changed, "LAST_EXECUTION")));

			// Deleting removes only DA-0002, leaving DA-0001, and deleting it again fails.
			Assert.True(_banking.SubmitStandingOrders(Request("standing-order-delete.xml")).Success);
			Assert.Null(Order("DA-0002"));
			Assert.NotNull(Order("DA-0001"));
			Assert.False(_banking.SubmitStandingOrders(Request("standing-order-delete.xml")).Success);
		}

		[Fact]
		public void ContactDetailsRenameTheContactChangeItsProtocolAndListSupportedTransactions()
		{
			CreateContact();
			EBanking.LoadContacts();
			// The view model shows HBCI 220 as "HBCI 2.2"; ProtocolCommand then switches the
			// contact to FinTS 3.00.
			EBanking.LoadContactsFromXml(EBanking.GetContactsXml().Replace("HBCIVersion=\"300\"", "HBCIVersion=\"220\""));

			var details = new ContactViewModel(null, null, "Beispielbank Nord");
			Assert.Equal(("HBCI 2.2", "MUSTER01", "HBCI+ PIN/TAN"), (details.Protocol, details.UserId, details.SecurityProcedure));
			Assert.Equal(new[] { "Girokonto", "Tagesgeld" }, details.Accounts.Select(a => a.AccountName));
			Assert.False(details.SecurityProcedureCommand.CanExecute(null));
			details.ProtocolCommand.Execute(null);
			Assert.Equal("FinTS 3.00", details.Protocol);
			// OK (ContactViewModel.Ok) needs WPF's message box types, so the model's save it calls is run here.
			var contact = new Contact("Beispielbank Nord") { ContactName = "Mein Girokonto" };
			// After the rename is saved, the contact is found under its new name and reports
			// HBCIVersion 300.
			Assert.True(contact.IsContactValid() && contact.SaveChanges());
			Assert.True(EBanking.FindContactByName("Mein Girokonto"));
			Assert.Equal("300", _banking.HBCIVersion);

			_banking.GetFinTSAccounts();
			_banking.FindContactByIban(Giro);
			// HKKAZ is marked OK on both the bank and user side; HKDSC, which the bank lacks,
			// shows "--" on both.
			var transactions = new SupportedTransactionsViewModel(EBanking.CurrentBacAccount).Transactions;
			Assert.Equal(("OK", "OK"), transactions.Where(t => t.Feature.UserSegment == "HKKAZ").Select(t => (t.BankString, t.UserString)).Single());
			Assert.Equal(("--", "--"), transactions.Where(t => t.Feature.UserSegment == "HKDSC").Select(t => (t.BankString, t.UserString)).Single());
		}

		[Fact]
		public void WorkdaysSkipWeekendsFixedHolidaysAndEaster()
		{
			// CalculateEaster returns three dates, in 2025 the 18th, 20th and 21st of April, the
			// middle one being EasterSunday. 1 May and 26 December are holidays, 24 December is
			// not.
			Assert.Equal((D("2025-04-18"), D("2025-04-20"), D("2025-04-21")), EBankingHelper.CalculateEaster(2025));
			Assert.Equal(D("2024-03-31"), EBankingHelper.CalculateEaster(2024).EasterSunday);
			Assert.Equal(D("2019-04-21"), EBankingHelper.CalculateEaster(2019).EasterSunday);
			Assert.False(EBankingHelper.IsWorkday(D("2025-05-01")));
			Assert.False(EBankingHelper.IsWorkday(D("2025-12-26")));
			Assert.True(EBankingHelper.IsWorkday(D("2025-12-24")));

			// AddWorkdays skips weekends and holidays in both directions. From Thursday 17 April
			// 2025, one workday lands on 22 April. From 24 December 2024, the four workdays are
			// 27, 30 and 31 December and 2 January.
			Assert.Equal(D("2025-04-22"), D("2025-04-17").AddWorkdays(1));
			Assert.Equal(D("2025-04-17"), D("2025-04-22").AddWorkdays(-1));
			Assert.Equal(D("2025-01-02"), D("2024-12-24").AddWorkdays(4));
		}

		[Fact]
		public void DirectDebitLeadTimesOfVersion2SegmentsFollowTypeAndSequence()
		{
			// type;sequence;days;cut-off: core FRST/OOFF 5 days, core FNAL/RCUR 2 days, a cut-off at midnight is always past
			const string min = "0;2;5;000000;0;1;2;000000;1;0;1;000000";
			// Each minimum is the entry's days plus one for the passed cut-off: FRST 5 + 1 = 6,
			// RCUR 2 + 1 = 3, and with the third argument true the type-1 entry gives 1 + 1 = 2.
			Assert.Equal(6, EBankingHelper.GetMinDirectDebitDaysOfSegmentV2(min, "FRST", false));
			Assert.Equal(3, EBankingHelper.GetMinDirectDebitDaysOfSegmentV2(min, "RCUR", false));
			Assert.Equal(2, EBankingHelper.GetMinDirectDebitDaysOfSegmentV2(min, "FRST", true));
			// Entries come in threes of type, sequence and days. OOFF takes the second entry, 30.
			// A string holding only type 1 gives 0 with the third argument false, as does an empty
			// string.
			Assert.Equal(30, EBankingHelper.GetMaxDirectDebitDaysOfSegmentV2("0;1;60;0;2;30", "OOFF", false));
			Assert.Equal(0, EBankingHelper.GetMaxDirectDebitDaysOfSegmentV2("1;0;60", "OOFF", false));
			Assert.Equal(0, EBankingHelper.GetMaxDirectDebitDaysOfSegmentV2("", "OOFF", false));
		}

		[Fact]
		public void AccountListSkipsOldCurrencyAndBanksWithoutParametersAndHoldsAPlaceForUnsynchronisedContacts()
		{
			BankFile(bankFile =>
			{
				// DEM currency drops Tagesgeld. The other bank gets a customer but loses its HIBPA
				// segment, so its account is left out too.
				AccountElement(bankFile, Tagesgeld).SetAttributeValue("Currency", "DEM");
				var other = bankFile.Root.Elements("Bank").Last();
				other.Add(new XElement("Customer", new XAttribute("UserId", "SUED1"),
					new XElement("Account", new XAttribute("Number", "5566778899"), new XAttribute("Iban", "DE76876543205566778899"))));
				other.Elements("Segment").Where(s => (string)s.Attribute("Type") == "HIBPA").Remove();
			});
			CreateContact();
			_banking.AccountBlz = "87654320";
			Assert.True(_banking.CreateOnlineContact());
			// A contact imported without synchronisation appears once, as a placeholder account in
			// EUR.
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
				// Giro offers only HKCAZ and Tagesgeld only the card order DKKKU, for which a
				// DIKKUS segment is added to the first bank.
				AccountElement(bankFile, Giro).SetAttributeValue("Transactions", "HKCAZ");
				AccountElement(bankFile, Tagesgeld).SetAttributeValue("Transactions", "DKKKU");
				AccountElement(bankFile, Tagesgeld).Add(new XElement("Turnover", new XAttribute("EntryDate", "2025-02-10"), new XAttribute("Amount", "-12000.00"), new XAttribute("OriginalCurrency", "USD"),
					new XElement("Purpose", "Karte 1"), new XElement("Purpose", "Reise")));
				bankFile.Root.Element("Bank").Add(new XElement("Segment", new XAttribute("Type", "DIKKUS"), new XAttribute("Version", "2")));
			});
			CreateContact();
			SelectAndLogin(Giro);

			Assert.Equal(ErrorLevel.None, _banking.GetAccountMovements(D("2025-01-01"), D("2025-01-31")).ErrorType);
			// With the MT940 flag set, HKCAZ is no longer used, so Giro has no procedure left
			// until HKKAZ is added and the contact is synchronized and logged in again.
			_flags.Mt940 = true;
			Assert.Equal("Es wurde kein unterstütztes Verfahren zur Umsatzabholung gefunden", _banking.GetAccountMovements(D("2025-01-01"), D("2025-01-31")).Message);
			BankFile(bankFile => AccountElement(bankFile, Giro).SetAttributeValue("Transactions", "HKKAZ HKCAZ"));
			Assert.True(_banking.SynchronizeCurrentContact().Success);
			SelectAndLogin(Giro);
			var mt940 = XElement.Parse(_banking.GetAccountMovements(D("2025-01-01"), D("2025-01-31")).Result);
			Assert.Equal(new[] { "+2450.00", "-850.00", "-64.20" }, mt940.Element("TRANSACTIONS").Elements("TRANSACTION").Select(line => Value(line, "AMOUNT")));

			_banking.LogoffCurrentContact();
			SelectAndLogin(Tagesgeld);
			var card = XElement.Parse(_banking.GetAccountMovements(D("2025-02-01"), D("2025-02-28")).Result);
			Assert.Equal("+0.00", Value(card, "OPENING_BALANCE"));
			Assert.Equal("-1987.66", Value(card, "CLOSING_BALANCE"));
			var line = card.Element("TRANSACTIONS").Element("TRANSACTION");
			Assert.Equal("-12000.00", Value(line, "AMOUNT"));
			Assert.Equal(("EUR", "USD"), ((string)line.Element("AMOUNT").Element("VALUE").Attribute("CURRENCY"), (string)line.Element("ORIGINAL_AMOUNT").Element("VALUE").Attribute("CURRENCY")));
			// The card line keeps its original currency separate, and its purpose list is padded
			// with empty entries to four.
			Assert.Equal(new[] { "Karte 1", "Reise", "", "" }, line.Element("PURPOSE").Elements("TEXT").Select(t => t.Value));
		}
	}
}
