/*
 * Drives the screen-scraping proxy the way its native caller would. For each test, the constructor
 * fills a block of unmanaged memory with function pointers to two managed callbacks.
 * BacNetModuleProxy instances are then created over that block and exchange XML strings through
 * GetBankInformation, SignOnDialog, ExecuteDialog and SignOffDialog. The callbacks record each
 * started segment type and each TAN query in _events and answer TAN queries with _tan, so tests
 * check both the replies and the order of actions. Each test works on its own copy of the bank
 * file, named by DDBAC_BANKFILE, and reloads it to see what a dialog wrote.
 */
extern alias scr;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Linq;
using scr::EBanking.ScreenScraping.DDNetScrProxy;
using Xunit;

namespace Lannetra.Tests
{
	/// <summary>
	/// The screen-scraping proxy as its native half drives it (BacNetModuleProxy with the native stand-in's
	/// callbacks), against a copy of the example's bank file (examples/Host/scr/bank.xml) and its requests.
	/// </summary>
	[Collection("DDBAC")]
	public unsafe class ScreenScrapingTests : IDisposable
	{
		/// <summary>
		/// A per-instance folder, because xUnit creates a new instance for every test and each test
		/// changes its copy of the bank file.
		/// </summary>
		private readonly string _dir = Path.Combine(Path.GetTempPath(), "scr-" + Guid.NewGuid().ToString("N"));
		/// <summary>
		/// Segment types and TAN queries in the order the proxy reported them.
		/// </summary>
		private readonly List<string> _events = new List<string>();
		/// <summary>
		/// The delegates are kept in fields because a function pointer from
		/// GetFunctionPointerForDelegate does not keep its delegate alive. Without these fields the
		/// garbage collector could collect the delegate while the proxy still calls it.
		/// </summary>
		private readonly ActionStartedCallback _actionStarted;
		private readonly QueryForTanCallback _queryForTan;
		private readonly CDDNetScreenScrapingProxy* _native;
		/// <summary>
		/// Answer given to every TAN query. Tests that need an accepted transfer set it before the
		/// dialog; the transfer-without-TAN test keeps this initial value.
		/// </summary>
		private string _tan = "";

		public ScreenScrapingTests()
		{
			Directory.CreateDirectory(_dir);
			// Copied from the test output folder, so changes made by dialogs never reach the
			// shared source file.
			File.Copy("ScreenScraping/bank.xml", BankFilePath);
			// A process-wide setting, cleared again in Dispose. Tests in the DDBAC collection do
			// not run in parallel, which this shared variable requires.
			Environment.SetEnvironmentVariable("DDBAC_BANKFILE", BankFilePath);
			_actionStarted = segmentType => _events.Add(segmentType);
			_queryForTan = (contact, challenge, procedure, segment) =>
			{
				// Records the Challenge element of the challenge XML behind a "TAN? " prefix, so
				// tests can check what the user would be asked to confirm.
				_events.Add("TAN? " + XElement.Parse(challenge).Element("Challenge").Value);
				return _tan;
			};
			// sizeof on the struct is allowed because the class is declared unsafe.
			_native = (CDDNetScreenScrapingProxy*)Marshal.AllocHGlobal(sizeof(CDDNetScreenScrapingProxy));
			_native->pfnActionStarted = Marshal.GetFunctionPointerForDelegate(_actionStarted);
			_native->pfnQueryForTan = Marshal.GetFunctionPointerForDelegate(_queryForTan);
		}

		public void Dispose()
		{
			// Runs after each test's proxies have been disposed by their using blocks, so nothing
			// calls through the freed pointers.
			Marshal.FreeHGlobal((IntPtr)_native);
			Environment.SetEnvironmentVariable("DDBAC_BANKFILE", null);
			Directory.Delete(_dir, true);
		}

		private string BankFilePath => Path.Combine(_dir, "bank.xml");

		/// <summary>
		/// Request files are read from the test output folder; only the bank file is copied because
		/// only it gets written.
		/// </summary>
		private static string Request(string name) => File.ReadAllText(Path.Combine("ScreenScraping", name));

		private static XElement Status(string xml) => XElement.Parse(xml).Element("FUNCTION");

		/// <summary>
		/// Loads the file from disk on every call, so it shows what the latest dialog stored.
		/// Single throws if account 4711001 is missing or appears twice.
		/// </summary>
		private XElement Account() => XDocument.Load(BankFilePath).Descendants("Account").Single(account => (string)account.Attribute("Number") == "4711001");

		/// <summary>
		/// Asserts SUCCESS so that a failed sign-on stops the test here instead of in a later
		/// dialog.
		/// </summary>
		private static XElement SignOn(BacNetModuleProxy proxy, string accountInfo = "account-info.xml")
		{
			var signOn = XElement.Parse(proxy.SignOnDialog(IntPtr.Zero, Request(accountInfo)));
			Assert.Equal("SUCCESS", (string)signOn.Element("FUNCTION").Element("SEVERITY"));
			return signOn;
		}

		[Fact]
		public void BankInformationListsParametersAndSegments()
		{
			using (var proxy = new BacNetModuleProxy(_native))
			{
				bool found = false;
				// found is passed by reference and expected to come back true for a bank that is
				// in the file.
				var info = XElement.Parse(proxy.GetBankInformation("10020030", ref found));

				Assert.True(found);
				Assert.Equal("Musterbank Web", (string)info.Attribute("NAME"));
				// Each parameter as DESC:CRYPT; the PIN is marked for encryption (1) and the login
				// name is not (0).
				Assert.Equal(new[] { "PIN:1", "Anmeldename:0" }, info.Element("PARAMETERS").Elements().Select(p => p.Attribute("DESC").Value + ":" + p.Attribute("CRYPT").Value));
				var segments = info.Element("SEGMENTS").Elements().ToList();
				var balance = segments.Single(s => (string)s.Attribute("TYPE") == "HISALS");
				Assert.Equal("6", (string)balance.Attribute("VERSION"));
				Assert.Equal("1+1+0", (string)balance.Attribute("PARAMETER"));
				Assert.DoesNotContain(segments, s => (string)s.Attribute("TYPE") == "HICAZS");   // not offered to bank accounts
				// The segment list is expected to end with HIAOMS.
				Assert.Equal("HIAOMS", (string)segments.Last().Attribute("TYPE"));
			}
		}

		[Fact]
		public void SignOnAnswersTheAccountsOfTheLogin()
		{
			using (var proxy = new BacNetModuleProxy(_native))
			{
				var account = SignOn(proxy).Element("ACCOUNT");

				Assert.Equal("4711001", (string)account.Element("ACCOUNTID"));
				Assert.Equal("10020030", (string)account.Element("FI"));
				Assert.Equal("DE54100200300004711001", (string)account.Element("IBAN"));
				// Signing on starts exactly one action, HKIDN.
				Assert.Equal(new[] { "HKIDN" }, _events);
			}
		}

		[Fact]
		public void ExecuteDialogAnswersBalanceTurnoversAndTransfer()
		{
			// Set before the dialogs so the transfer's TAN query is answered.
			_tan = "123456";
			using (var proxy = new BacNetModuleProxy(_native))
			{
				SignOn(proxy);
				var balance = XElement.Parse(proxy.ExecuteDialog(Request("balance.xml"))).Element("BALANCE").Element("VALUE");
				var turnovers = XElement.Parse(proxy.ExecuteDialog(Request("turnovers.xml")));
				var transfer = XElement.Parse(proxy.ExecuteDialog(Request("sepa-transfer.xml")));

				// The sign is carried in the PREFIX attribute, so sign and value are joined to
				// give "+6109.00".
				Assert.Equal("+6109.00", (string)balance.Attribute("PREFIX") + balance.Value);
				Assert.Equal(new[] { "1850.00", "120.50" }, turnovers.Descendants("AMOUNT").Select(a => a.Element("VALUE").Value));
				Assert.Equal("4259.00", turnovers.Element("CLOSING_BALANCE").Element("VALUE").Value);
				Assert.Equal("SUCCESS", (string)Status(transfer.ToString()).Element("SEVERITY"));
				Assert.Equal("yes", (string)transfer.Element("TAN_USED"));
				// Identification, balance, turnovers and transfer start in request order, and the
				// TAN query for the transfer follows its HKCCS start.
				Assert.Equal(new[] { "HKIDN", "HKSAL", "HKKAZ", "HKCCS", "TAN? Auftrag HKCCS: 20.00 EUR an DE98123456701234567890" }, _events);
				// The accepted transfer is written into the bank file as an Order element of the
				// account.
				var order = Account().Element("Order");
				Assert.Equal("20.00", (string)order.Attribute("Amount"));
				Assert.Equal("DE98123456701234567890", (string)order.Attribute("Iban"));
			}
		}

		[Fact]
		public void SignOffEndsTheSession()
		{
			using (var proxy = new BacNetModuleProxy(_native))
			{
				SignOn(proxy);
				// Signing off gives status code 20. A later ExecuteDialog without a new sign-on is
				// answered with a not-connected error instead of data.
				var signOff = Status(proxy.SignOffDialog());

				Assert.Equal("20", (string)signOff.Element("STATUSCODE"));
				Assert.Equal("Die Verbindung zur Bank wurde erfolgreich beendet.", (string)signOff.Element("DESCRIPTION"));
				Assert.Equal("Es besteht keine Verbindung zur Bank. Bitte melden Sie sich zuerst an.",
					(string)Status(proxy.ExecuteDialog(Request("balance.xml"))).Element("DESCRIPTION"));
			}
		}

		[Theory]
		[InlineData("account-info-wrong-pin.xml")]
		[InlineData("account-info-wrong-user.xml")]
		public void BankRefusesTheSignOnOfAWrongPinOrUser(string accountInfo)
		{
			using (var proxy = new BacNetModuleProxy(_native))
			{
				var signOn = Status(proxy.SignOnDialog(IntPtr.Zero, Request(accountInfo)));

				// A wrong PIN and a wrong user name both give the same error code, 9942.
				Assert.Equal("9942", (string)signOn.Element("STATUSCODE"));
				Assert.Equal("ERROR", (string)signOn.Element("SEVERITY"));
			}
		}

		[Fact]
		public void LoyaltyProgramSignsOnAndListsItsTurnovers()
		{
			using (var proxy = new BacNetModuleProxy(_native))
			{
				// The loyalty login answers with its own bank code as FI.
				Assert.Equal("01002000", (string)SignOn(proxy, "account-info-loyalty.xml").Element("ACCOUNT").Element("FI"));
				var turnovers = XElement.Parse(proxy.ExecuteDialog(Request("turnovers-loyalty.xml")));

				Assert.Equal(new[] { "+3.20", "-10.00" }, turnovers.Descendants("AMOUNT").Select(a => (string)a.Element("VALUE").Attribute("PREFIX") + a.Element("VALUE").Value));
				// Only identification and the turnovers request start actions; no balance segment
				// is run.
				Assert.Equal(new[] { "HKIDN", "HKKAZ" }, _events);
			}
		}

		[Fact]
		public void TransferWithoutTanIsRefusedAndNotWritten()
		{
			using (var proxy = new BacNetModuleProxy(_native))
			{
				SignOn(proxy);
				var transfer = Status(proxy.ExecuteDialog(Request("sepa-transfer.xml")));

				// Without an accepted TAN, the TAN query still happens, the dialog ends in ERROR
				// and no Order element is written.
				Assert.Equal("ERROR", (string)transfer.Element("SEVERITY"));
				Assert.Contains("TAN? Auftrag HKCCS: 20.00 EUR an DE98123456701234567890", _events);
				Assert.Null(Account().Element("Order"));
			}
		}

		/// <summary>
		/// Each row gives a code, whether it counts as a credit card or a loyalty program, the bank
		/// code and name it maps to, and the scraper the proxy picks. In the last row a plain bank
		/// code maps to itself and keeps the name passed in.
		/// </summary>
		[Theory]
		[InlineData("2008000", true, false, "12030000", "DKB Kreditkarte", "WebScraping.CreditCards.Kreditbank")]
		[InlineData("01002000", false, true, "LYT-PAYB", "Payback", "WebScraping.Bonus.Payback")]
		[InlineData("10020030", false, false, "10020030", "Musterbank Web", "WebScraping.Musterbank")]
		public void BankCodesMapToTheirBankAndScraper(string code, bool creditCard, bool loyalty, string bankCode, string bankName, string scraper)
		{
			using (var mapper = new BankCodeMapper(code))
			using (var proxy = new BacNetModuleProxy(_native))
			{
				Assert.Equal(creditCard, mapper.IsCreditCard());
				Assert.Equal(loyalty, mapper.IsLoyaltyProgram());
				Assert.Equal(bankCode, mapper.MapBankCode(code));
				Assert.Equal(bankName, mapper.MapBankName("Musterbank Web"));
				Assert.Equal(scraper, proxy.GetWebScraperForBLZ(code));
			}
		}

		/// <summary>
		/// The parameter descriptions and the segments with their versions follow each code's allow
		/// list. The card code adds segments that are not in the plain bank list, such as HIBPA,
		/// DIKKSS and DIKKUS, before balance and turnovers; the loyalty code offers only balance
		/// and turnovers, at version 1.
		/// </summary>
		[Theory]
		[InlineData("02008000", "Passwort Kreditkartennummer Benutzername", "HIBPA:3 DIKKSS:1 DIKKUS:1 HISALS:0 HIKAZS:0")]
		[InlineData("01002000", "PIN Kundennummer", "HISALS:1 HIKAZS:1")]
		public void SegmentsFollowTheAllowListsWithPseudoSegments(string code, string parameters, string segments)
		{
			using (var proxy = new BacNetModuleProxy(_native))
			{
				bool found = false;
				var info = XElement.Parse(proxy.GetBankInformation(code, ref found));

				Assert.Equal(parameters, string.Join(" ", info.Element("PARAMETERS").Elements().Select(p => (string)p.Attribute("DESC"))));
				Assert.Equal(segments, string.Join(" ", info.Element("SEGMENTS").Elements().Select(s => s.Attribute("TYPE").Value + ":" + s.Attribute("VERSION").Value)));
			}
		}

		/// <summary>
		/// Key 1052 names the receiver by IBAN and BIC, key 52 by account number and bank code.
		/// Both rows must store the period unit W from DISPOSITION and the length 2 from the
		/// PERIODE text, and both expect the same IBAN to be stored for the receiver.
		/// </summary>
		[Theory]
		[InlineData("1052", "<IBAN>DE98123456701234567890</IBAN><BIC>BSPNDEHHXXX</BIC>")]
		[InlineData("52", "<ACCOUNTID>1234567890</ACCOUNTID><FI>12345670</FI>")]
		public void StandingOrderKeepsItsTimeUnit(string transactionKey, string receiver)
		{
			_tan = "123456";
			var request = "<STANDING_ORDER><STATE>new</STATE><TRANSACTION_KEY>" + transactionKey + "</TRANSACTION_KEY>"
				+ "<SENDER><ACCOUNT><ACCOUNTID CURRENCY='EUR'>4711001</ACCOUNTID><FI>10020030</FI></ACCOUNT></SENDER>"
				+ "<RECEIVER><ACCOUNT>" + receiver + "<ACCOUNTHOLDER>Max Mustermann</ACCOUNTHOLDER></ACCOUNT></RECEIVER>"
				+ "<AMOUNT><VALUE CURRENCY='EUR' PREFIX='+'>15.00</VALUE></AMOUNT>"
				+ "<FIRST_EXECUTION><DATE YEAR='2027' MONTH='01' DAY='04'/></FIRST_EXECUTION><PERIODE DISPOSITION='W' POINTOFTIME='1'>2</PERIODE></STANDING_ORDER>";
			using (var proxy = new BacNetModuleProxy(_native))
			{
				SignOn(proxy);
				var answer = XElement.Parse(proxy.ExecuteDialog(request));

				// The reply's SO_BANK_ID is the Id of the new StandingOrder element in the bank
				// file.
				var standingOrder = Account().Elements("StandingOrder").Single(order => (string)order.Attribute("Id") == (string)answer.Element("SO_BANK_ID"));
				Assert.Equal("W", (string)standingOrder.Attribute("TimeUnit"));
				Assert.Equal("2", (string)standingOrder.Attribute("PeriodLen"));
				Assert.Equal("DE98123456701234567890", (string)standingOrder.Attribute("Iban"));
			}
		}

		[Fact]
		public void NationalStandingOrderListNamesTheOwnAccountAsSender()
		{
			using (var proxy = new BacNetModuleProxy(_native))
			{
				SignOn(proxy);
				// Lists the stored standing orders of the own account; the first one is checked.
				var order = XElement.Parse(proxy.ExecuteDialog("<TRANSACTION TYPE='STANDING_ORDERS'><ACCOUNT><ACCOUNTID CURRENCY='EUR'>4711001</ACCOUNTID><FI>10020030</FI></ACCOUNT></TRANSACTION>"))
					.Element("STANDING_ORDERS").Element("STANDING_ORDER");

				Assert.Equal("4711001", (string)order.Element("SENDER").Element("ACCOUNT").Element("ACCOUNTID"));
				Assert.Equal("8888888", (string)order.Element("RECEIVER").Element("ACCOUNT").Element("ACCOUNTID"));
				Assert.Equal("Vermieter Muster", (string)order.Element("RECEIVER").Element("ACCOUNT").Element("ACCOUNTHOLDER"));
			}
		}

		[Fact]
		public void SecondDisposeOfAProxyLeavesTheDomainToTheOthers()
		{
			// Two proxies share one native block. Disposing the second one twice must leave the
			// first able to answer.
			using (var other = new BacNetModuleProxy(_native))
			{
				var proxy = new BacNetModuleProxy(_native);
				proxy.Dispose();
				proxy.Dispose();

				Assert.Equal("WebScraping.Musterbank", other.GetWebScraperForBLZ("10020030"));
			}
		}

		[Fact]
		public void CreditCardRequestsFindTheMaskedCardAccount()
		{
			var accountInfo = Path.Combine(_dir, "card.xml");
			// A card login written on the fly: the card's bank code, a PIN and PARAMETER3.
			File.WriteAllText(accountInfo, "<ACCOUNT_INFO><FI>02008000</FI><PIN>54321</PIN><PARAMETER3>karte01</PARAMETER3></ACCOUNT_INFO>");
			using (var proxy = new BacNetModuleProxy(_native))
			{
				Assert.Equal("SUCCESS", (string)Status(proxy.SignOnDialog(IntPtr.Zero, File.ReadAllText(accountInfo))).Element("SEVERITY"));
				// The request names the full card number; the reply is expected to carry that
				// card's balance, -59.90.
				var balance = XElement.Parse(proxy.ExecuteDialog("<TRANSACTION TYPE='BALANCE'><ACCOUNT><ACCOUNTID>4930123456781234</ACCOUNTID><FI>02008000</FI></ACCOUNT></TRANSACTION>"))
					.Element("BALANCE").Element("VALUE");

				Assert.Equal("-59.90", (string)balance.Attribute("PREFIX") + balance.Value);
				// The balance request for the card starts the card's own pseudo-segment, DKKKS.
				Assert.Equal("DKKKS", _events.Last());

				// Another card's turnovers: refused, and still answered as a transaction list.
				var turnovers = XElement.Parse(proxy.ExecuteDialog("<TRANSACTION TYPE='TRANSACTION_LIST'><ACCOUNT><ACCOUNTID>4930999999999999</ACCOUNTID><FI>02008000</FI></ACCOUNT></TRANSACTION>"));
				// Even when refused, the answer keeps the TRANSACTION_LIST type and carries its
				// error in the FUNCTION element.
				Assert.Equal("TRANSACTION_LIST", (string)turnovers.Attribute("TYPE"));
				Assert.Equal("ERROR", (string)Status(turnovers.ToString()).Element("SEVERITY"));
			}
		}
	}
}
