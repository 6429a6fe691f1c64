// Stand-in for the banks behind DDBAC.Web.Scraper: a scraper's dialog signs a customer of the bank file
// on (user id and the customer's Pin attribute) and answers each order segment from the bank file for
// the contact's account: balance (HKSAL, credit card DKKKS), turnovers (HKKAZ, credit card DKKKU),
// standing orders (HKCDB SEPA, HKDAB national), transfers (HKCCS, HKCSE, national HKUEB, HKTUE) and
// standing-order changes (HKCDE/N/L, national HKDAE/N/L). Orders need a TAN: a classic one in the
// contact's field "TAN", else BACBanking.DialogDataProvider is asked; without one they are refused.
// National orders are kept as SEPA ones (the German IBAN of account number and bank code).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using DDBAC.Net;
using DDBAC.Net.FinTS.SEPA;
using DDBAC.Net.IbanKonverter;
using DDBAC.Net.UI;

namespace DDBAC.Web.Scraper
{
	internal class ScraperDialog : IDialog
	{
		private readonly XElement _scraper;
		private readonly XElement _bank;
		private BACContact _contact;
		private IBACSecurity _security;

		public ScraperDialog(XElement scraper, XElement bank)
		{
			_scraper = scraper;
			_bank = bank;
		}

		public IEnumerable<ParameterInfo> Parameters => _scraper.Elements("Parameter").Select(parameter => new ParameterInfo(parameter)).ToList();

		public IEnumerable<TransactionInfo> Transactions =>
			new BACBankData(_bank.Elements("Segment")).Segments.Select(segment => new TransactionInfo(segment)).ToList();

		public BACMessage Connect(BACContact contact, IBACSecurity security)
		{
			var customer = BankFile.FindCustomer(BankFile.FindBank(BankFile.Load(), contact.BankCode), contact.UserID);
			if (customer == null || BankFile.Text(customer, "Pin") != contact.GetField("PIN"))
				return Answer(9942, BACMessageStatus.Rejected, "Die Anmeldung wurde abgelehnt: Benutzerkennung oder PIN ist falsch.");
			contact.Synchronize(IntPtr.Zero);
			_contact = contact;
			_security = security;
			return Answer(20, BACMessageStatus.Success, "Die Anmeldung war erfolgreich.");
		}

		public void Disconnect()
		{
			_contact = null;
			_security = null;
		}

		public BACMessage Execute(BACSegment segment)
		{
			if (_contact == null)
				throw new BACException("Der Kontakt ist nicht angemeldet.");
			var bankFile = BankFile.Load();
			var customer = BankFile.FindCustomer(BankFile.FindBank(bankFile, _contact.BankCode), _contact.UserID);
			var orderingAccount = segment.OrderingAccount ?? segment.SepaMessage?.FromAccount;
			var account = BankFile.FindAccount(customer, orderingAccount?.AccountNumber);
			if (account == null)
				return Answer(9010, BACMessageStatus.Rejected, "Das Auftraggeberkonto " + orderingAccount?.AccountNumber + " ist dem Kunden nicht zugeordnet.");
			switch (segment.Type)
			{
				case "HKSAL":
					return Answer(20, BACMessageStatus.Success, "Der Saldo wurde übermittelt.", Balance("HISAL", "SaldoGebucht", account));
				case "DKKKS":
					return Answer(20, BACMessageStatus.Success, "Der Saldo wurde übermittelt.", Balance("DIKKS", "Aktuellersaldo", account));
				case "HKKAZ":
					return Turnovers(account, segment);
				case "DKKKU":
					return CardTurnovers(account, segment);
				case "HKCDB":
				case "HKDAB":
					return StandingOrders(orderingAccount, segment.Type);
			}
			var (order, why) = Order(segment, orderingAccount);
			if (order == null)
				return Answer(9010, BACMessageStatus.Rejected, "Der Geschäftsvorfall " + segment.Type + " wird von der Bank nicht angeboten.");
			if (!string.IsNullOrEmpty(why))
				return Answer(9010, BACMessageStatus.Rejected, why);
			if (!Tan(segment, order))
				return Answer(9941, BACMessageStatus.Rejected, "Der Auftrag wurde nicht ausgeführt: es wurde keine TAN eingegeben.");
			return Send(order, segment.Type);
		}

		private static BACSegment Balance(string type, string group, XElement account)
		{
			var balance = BankFile.Statement(account, DateTime.MinValue, DateTime.Today).ClosingBalanceAmount;
			var segment = new BACSegment(type, 1);
			segment[group + "1", "SollHabenKennzeichen1"] = balance < 0 ? "D" : "C";
			segment[group + "1", "Wert1"] = Math.Abs(balance);
			segment[group + "1", "Waehrung1"] = BankFile.Text(account, "Currency", "EUR");
			segment[group + "1", "Datum1"] = DateTime.Today;
			return segment;
		}

		private static BACMessage Turnovers(XElement account, BACSegment order)
		{
			var statement = BankFile.Statement(account, order["DatumVon1", "1"] as DateTime? ?? DateTime.MinValue, order["DatumBis1", "1"] as DateTime? ?? DateTime.Today);
			statement.OpeningBalanceCurrencyCode = statement.ClosingBalanceCurrencyCode = BankFile.Text(account, "Currency", "EUR");
			var turnovers = new BACSegment("HIKAZ", order.Version);
			turnovers["UmsaetzeGebucht1", "1"] = new BACDataObject(statement);
			return Answer(20, BACMessageStatus.Success, "Die Umsätze wurden übermittelt.", turnovers);
		}

		private static BACMessage CardTurnovers(XElement account, BACSegment order)
		{
			var statement = BankFile.Statement(account, order["DatumVon1", "1"] as DateTime? ?? DateTime.MinValue, order["DatumBis1", "1"] as DateTime? ?? DateTime.Today);
			var turnovers = Balance("DIKKU", "Aktuellersaldo", account);
			var number = 1;
			foreach (var line in statement.StatementLines)
			{
				var group = "UmsatzKreditkartenkonto" + number++;
				turnovers[group, "Buchungsdatum1"] = line.EntryDate;
				turnovers[group, "Wertstellungsdatum1"] = line.ValidityDate;
				turnovers[group, "BuchungsbetragWert1"] = Math.Abs(line.Amount);
				turnovers[group, "BuchungsbetragWaehrung1"] = line.CurrencyCode;
				turnovers[group, "BuchungsbetragSollHabenKennzeichen1"] = line.Amount < 0 ? "D" : "C";
				var texts = new[] { "TransaktionGrundtextEins1", "TransaktionGrundtextZwei1", "TransaktionGrundtextDrei1", "TransaktionGrundtextVier1" };
				for (var i = 0; i < texts.Length && i < line.PurposeLines.Count; i++)
					turnovers[group, texts[i]] = line.PurposeLines[i];
			}
			return Answer(20, BACMessageStatus.Success, "Die Umsätze wurden übermittelt.", turnovers);
		}

		/// <summary>The account's standing orders (AllSEPAStandingOrders): SEPA ones (HICDB) with their pain message, national ones (HIDAB) by account number and bank code.</summary>
		private BACMessage StandingOrders(BACAccount orderingAccount, string type)
		{
			var list = new AllSEPAStandingOrders(orderingAccount);
			var answer = Send(list);
			foreach (var standingOrder in list)
			{
				var order = standingOrder.SEPAPainMessage.Orders[0];
				var details = standingOrder.StandingOrder_Details;
				var segment = new BACSegment(type == "HKCDB" ? "HICDB" : "HIDAB", 1);
				segment["Auftragsidentifikation1", "1"] = standingOrder.OrderID;
				if (type == "HKCDB")
				{
					segment["SEPAPainMessage1", "1"] = new BACDataObject(standingOrder.SEPAPainMessage);
				}
				else
				{
					var iban = order.ToAccount.IBAN ?? "";
					segment["AuftraggeberKontoverbindung1", "Kontonummer1"] = orderingAccount.AccountNumber;
					segment["AuftraggeberKontoverbindung1", "Kreditinstitutcode1"] = orderingAccount.BankCode;
					segment["EmpfaengerKontoverbindung1", "Kontonummer1"] = iban.Length == 22 ? iban.Substring(12).TrimStart('0') : "";
					segment["EmpfaengerKontoverbindung1", "Kreditinstitutcode1"] = iban.Length == 22 ? iban.Substring(4, 8) : "";
					segment["EmpfaengerNameEins1", "1"] = order.ToAccount.NameEins;
					segment["Zahlungsbetrag1", "Wert1"] = order.Amount;
					segment["Zahlungsbetrag1", "Waehrung1"] = order.CurrencyCode;
					segment["Textschluessel1", "1"] = 52;
					for (var line = 0; line * 27 < order.Purpose.Length; line++)
						segment["Verwendungszweck1", "Zeile" + (line + 1)] = order.Purpose.Substring(line * 27, Math.Min(27, order.Purpose.Length - line * 27));
				}
				segment["Dauerauftragdetails1", "ErstmalsAusfuehrenAm1"] = Date(details.Execute_FirstTimeOn);
				if (details.LastScheduledDate != null)
					segment["Dauerauftragdetails1", "LetztmalsAusfuehrenAm1"] = Date(details.LastScheduledDate);
				segment["Dauerauftragdetails1", "Zeiteinheit1"] = details.TimeUnit;
				segment["Dauerauftragdetails1", "Turnus1"] = details.PeriodLen;
				segment["Dauerauftragdetails1", "Ausfuehrungstag1"] = details.ExecDay;
				answer.Transactions[0].ResponseSegments.Add(segment);
			}
			return answer;
		}

		/// <summary>
		/// The SEPA order that a transfer or standing-order segment stands for (a national one with the
		/// receiver's German IBAN), and why it cannot be sent; no order for a segment that is none.
		/// </summary>
		private static (BACSepaTransaction Order, string Why) Order(BACSegment segment, BACAccount orderingAccount)
		{
			var why = "";
			BACSepaTransaction order;
			switch (segment.Type)
			{
				case "HKCCS":
				case "HKUEB":
					order = new SEPASingRemitt(orderingAccount);
					break;
				case "HKCSE":
				case "HKTUE":
					order = new SubmitPostdatedSEPASingRemitt(orderingAccount);
					break;
				case "HKCDE":
				case "HKDAE":
					order = new SetupSEPAStandingOrder(orderingAccount);
					break;
				case "HKCDN":
				case "HKDAN":
					order = new ModifySEPAStandingOrder(orderingAccount) { OrderID = segment["Auftragsidentifikation1", "1"] as string };
					break;
				case "HKCDL":
				case "HKDAL":
					return (new CancelSEPAStandingOrder(orderingAccount) { OrderID = segment["Auftragsidentifikation1", "1"] as string }, why);
				default:
					return (null, why);
			}
			var message = order.SEPAPainMessage;
			message.FromAccount = orderingAccount;
			if (segment.SepaMessage != null)
			{
				message.ExecutionDate = segment.SepaMessage.ExecutionDate;
				message.Orders.AddRange(segment.SepaMessage.Orders);
			}
			else
			{
				var bankCode = segment["EmpfaengerKontoverbindung1", "Kreditinstitutcode1"] as string ?? "";
				var receiver = message.Orders.Add();
				receiver.Amount = Convert.ToDecimal(segment["Zahlungsbetrag1", "Wert1"] ?? 0m, CultureInfo.InvariantCulture);
				receiver.CurrencyCode = segment["Zahlungsbetrag1", "Waehrung1"] as string;
				receiver.Purpose = string.Join(" ", Enumerable.Range(1, 4).Select(line => segment["Verwendungszweck1", "Zeile" + line] as string).Where(text => !string.IsNullOrEmpty(text)));
				receiver.ToAccount = new BACAccount
				{
					NameEins = segment["EmpfaengerNameEins1", "1"] as string,
					IBAN = bankCode.Length == 8 ? BACIbanKonverter.GermanIban(bankCode, segment["EmpfaengerKontoverbindung1", "Kontonummer1"] as string ?? "") : "",
					BIC = BankFile.Text(BankFile.FindBank(BankFile.Load(), bankCode) ?? new XElement("Bank"), "Bic", "")
				};
				message.ExecutionDate = segment["Ausfuehrungsdatum1", "1"] as DateTime? ?? DateTime.Today;
			}
			if (order is SetupSEPAStandingOrder setup)
				Schedule(segment, setup.StandingOrder_Details);
			else if (order is ModifySEPAStandingOrder modify)
				Schedule(segment, modify.StandingOrder_Details);
			message.Verify(ref why);
			return (order, why);
		}

		private static void Schedule(BACSegment segment, BACStandingOrderDetails details)
		{
			details.Execute_FirstTimeOn = (segment["Dauerauftragdetails1", "ErstmalsAusfuehrenAm1"] as DateTime? ?? DateTime.Today).ToString("yyyyMMdd");
			details.LastScheduledDate = (segment["Dauerauftragdetails1", "LetztmalsAusfuehrenAm1"] as DateTime?)?.ToString("yyyyMMdd");
			details.TimeUnit = segment["Dauerauftragdetails1", "Zeiteinheit1"] as string ?? "M";
			details.PeriodLen = segment["Dauerauftragdetails1", "Turnus1"] as int? ?? 1;
			details.ExecDay = segment["Dauerauftragdetails1", "Ausfuehrungstag1"] as int? ?? 1;
		}

		private bool Tan(BACSegment segment, BACSepaTransaction order)
		{
			if (string.IsNullOrEmpty(_contact.GetField("TAN")))
			{
				var challenge = new BACChallengeResponseData
				{
					IsTanInputRequired = true,
					DialogTitle = "TAN-Eingabe",
					Challenge = "Auftrag " + segment.Type + string.Concat(order.SEPAPainMessage.Orders.Where(payment => payment.ToAccount != null)
						.Select(payment => ": " + payment.Amount.ToString("0.00", CultureInfo.InvariantCulture) + " " + payment.CurrencyCode + " an " + payment.ToAccount.IBAN)),
					ChallengeTimestamp = DateTime.Now,
					SegmentVersion = segment.Version
				};
				var procedure = new BACTwoStepProcedure { Name = BankFile.Text(_bank, "TanProcedure", "TAN"), TanProcess = 2 };
				if (BACBanking.DialogDataProvider.QueryTAN(IntPtr.Zero, _contact, challenge, procedure, segment) != BACDialogResults.OK)
					_contact.SetField("TAN", null);
			}
			var tan = _contact.GetField("TAN");
			_contact.SetField("TAN", null);
			// This stub accepts any non-empty TAN, and a real bank checks it. The field is cleared
			// either way, so each order needs a new TAN.
			return !string.IsNullOrEmpty(tan);
		}

		/// <summary>Has the bank execute the order (BACDialog) and answers its result; a new standing order's id as HICDE/HIDAE.</summary>
		private BACMessage Send(BACTransactionBase order, string type = null)
		{
			new BACDialog(_contact, null, _security, null).ExecuteOrder(order);
			var answer = Answer(order.LastMessage.ResultSeverity == BACMessageStatus.Rejected ? 9010 : 20, order.LastMessage.ResultSeverity, order.LastMessage.ResultDisplayString);
			if (order.LastMessage.ResultSeverity != BACMessageStatus.Rejected && (order is SetupSEPAStandingOrder || order is ModifySEPAStandingOrder))
			{
				var account = BankFile.FindAccount(BankFile.FindCustomer(BankFile.FindBank(BankFile.Load(), _contact.BankCode), _contact.UserID), order.OrderingAccount.AccountNumber);
				var id = (order as ModifySEPAStandingOrder)?.OrderID ?? BankFile.Text(account.Elements("StandingOrder").Last(), "Id");
				var segment = new BACSegment(type.Replace("HK", "HI"), 1);
				segment["Auftragsidentifikation1", "1"] = id;
				answer.Transactions[0].ResponseSegments.Add(segment);
			}
			return answer;
		}

		private static DateTime Date(string yyyyMMdd) => DateTime.ParseExact(yyyyMMdd, "yyyyMMdd", CultureInfo.InvariantCulture);

		private static BACMessage Answer(int code, BACMessageStatus severity, string text, params BACSegment[] responseSegments)
		{
			var message = new BACMessage(severity, text) { ResultCode = code };
			var transaction = new BACTransaction();
			transaction.ResponseSegments.AddRange(responseSegments);
			message.Transactions.Add(transaction);
			return message;
		}
	}
}
