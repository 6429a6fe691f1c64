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
using DDBAC.Net.UI;

namespace DDBAC.Web.Scraper
{
	internal class ScraperDialog : IDialog
	{
		private readonly XElement _scraper;
		private readonly XElement _bank;
		private BACContact _contact;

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
			return Answer(20, BACMessageStatus.Success, "Die Anmeldung war erfolgreich.");
		}

		public void Disconnect() => _contact = null;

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
					return StandingOrders(account, orderingAccount, segment.Type);
			}
			var (orders, why) = Orders(segment);
			if (orders == null)
				return Answer(9010, BACMessageStatus.Rejected, "Der Geschäftsvorfall " + segment.Type + " wird von der Bank nicht angeboten.");
			if (!string.IsNullOrEmpty(why))
				return Answer(9010, BACMessageStatus.Rejected, why);
			if (!Tan(segment, orders))
				return Answer(9941, BACMessageStatus.Rejected, "Der Auftrag wurde nicht ausgeführt: es wurde keine TAN eingegeben.");
			var answer = segment.Type.StartsWith("HKCD") || segment.Type.StartsWith("HKDA")
				? ChangeStandingOrder(account, segment, orders[0])
				: Transfer(account, segment, orders);
			BankFile.Save(bankFile);
			return answer;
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

		/// <summary>The account's standing orders: SEPA ones (HICDB) with their pain message, national ones (HIDAB) by account number and bank code.</summary>
		private BACMessage StandingOrders(XElement account, BACAccount orderingAccount, string type)
		{
			var answers = new List<BACSegment>();
			foreach (var standingOrder in account.Elements("StandingOrder"))
			{
				var iban = BankFile.Text(standingOrder, "Iban", "");
				var amount = BankFile.Amount(standingOrder, "Amount");
				var currency = BankFile.Text(standingOrder, "Currency", "EUR");
				var purpose = BankFile.Text(standingOrder, "Purpose", "");
				var segment = new BACSegment(type == "HKCDB" ? "HICDB" : "HIDAB", 1);
				segment["Auftragsidentifikation1", "1"] = BankFile.Text(standingOrder, "Id");
				if (type == "HKCDB")
				{
					var message = new BACSepaMessage { FromAccount = orderingAccount };
					var order = message.Orders.Add();
					order.Amount = amount;
					order.CurrencyCode = currency;
					order.Purpose = purpose;
					order.ToAccount = new BACAccount { IBAN = iban, BIC = BankFile.Text(standingOrder, "Bic", ""), NameEins = BankFile.Text(standingOrder, "Name", "") };
					segment["SEPAPainMessage1", "1"] = new BACDataObject(message);
				}
				else
				{
					segment["AuftraggeberKontoverbindung1", "Kontonummer1"] = orderingAccount.AccountNumber;
					segment["AuftraggeberKontoverbindung1", "Kreditinstitutcode1"] = orderingAccount.BankCode;
					segment["EmpfaengerKontoverbindung1", "Kontonummer1"] = iban.Length == 22 ? iban.Substring(12).TrimStart('0') : "";
					segment["EmpfaengerKontoverbindung1", "Kreditinstitutcode1"] = iban.Length == 22 ? iban.Substring(4, 8) : "";
					segment["EmpfaengerNameEins1", "1"] = BankFile.Text(standingOrder, "Name", "");
					segment["Zahlungsbetrag1", "Wert1"] = amount;
					segment["Zahlungsbetrag1", "Waehrung1"] = currency;
					segment["Textschluessel1", "1"] = 52;
					for (var line = 0; line * 27 < purpose.Length; line++)
						segment["Verwendungszweck1", "Zeile" + (line + 1)] = purpose.Substring(line * 27, Math.Min(27, purpose.Length - line * 27));
				}
				segment["Dauerauftragdetails1", "ErstmalsAusfuehrenAm1"] = BankFile.Date(standingOrder, "FirstExecution");
				if (standingOrder.Attribute("LastExecution") != null)
					segment["Dauerauftragdetails1", "LetztmalsAusfuehrenAm1"] = BankFile.Date(standingOrder, "LastExecution");
				segment["Dauerauftragdetails1", "Zeiteinheit1"] = BankFile.Text(standingOrder, "TimeUnit", "M");
				segment["Dauerauftragdetails1", "Turnus1"] = int.Parse(BankFile.Text(standingOrder, "PeriodLen", "1"));
				segment["Dauerauftragdetails1", "Ausfuehrungstag1"] = int.Parse(BankFile.Text(standingOrder, "ExecDay", "1"));
				answers.Add(segment);
			}
			return Answer(20, BACMessageStatus.Success, "Die Daueraufträge wurden übermittelt.", answers.ToArray());
		}

		/// <summary>
		/// The payments of a transfer or standing-order segment, as SEPA orders (a national one with the
		/// receiver's German IBAN), and why the bank refuses them; null for a segment that is no order.
		/// </summary>
		private (List<BACSepaOrder> Orders, string Why) Orders(BACSegment segment)
		{
			var why = "";
			switch (segment.Type)
			{
				case "HKCCS":
				case "HKCSE":
				case "HKCDE":
				case "HKCDN":
					segment.SepaMessage.Verify(ref why);
					return (segment.SepaMessage.Orders.ToList(), why);
				case "HKCDL":
				case "HKDAL":
					return (new List<BACSepaOrder> { new BACSepaOrder() }, why);
				case "HKUEB":
				case "HKTUE":
				case "HKDAE":
				case "HKDAN":
					var bankCode = segment["EmpfaengerKontoverbindung1", "Kreditinstitutcode1"] as string ?? "";
					var order = new BACSepaOrder
					{
						Amount = Convert.ToDecimal(segment["Zahlungsbetrag1", "Wert1"] ?? 0m, CultureInfo.InvariantCulture),
						CurrencyCode = segment["Zahlungsbetrag1", "Waehrung1"] as string,
						Purpose = string.Join(" ", Enumerable.Range(1, 4).Select(line => segment["Verwendungszweck1", "Zeile" + line] as string).Where(text => !string.IsNullOrEmpty(text))),
						ToAccount = new BACAccount
						{
							NameEins = segment["EmpfaengerNameEins1", "1"] as string,
							IBAN = bankCode.Length == 8 ? BankFile.GermanIban(bankCode, segment["EmpfaengerKontoverbindung1", "Kontonummer1"] as string) : "",
							BIC = BankFile.Text(BankFile.FindBank(BankFile.Load(), bankCode) ?? new XElement("Bank"), "Bic", "")
						}
					};
					if (order.ToAccount.IBAN == "")
						why = "Die Bankleitzahl des Empfängers ist ungültig.";
					else if (order.Amount <= 0)
						why = "Der Betrag muss größer als 0,00 sein.";
					return (new List<BACSepaOrder> { order }, why);
				default:
					return (null, why);
			}
		}

		private bool Tan(BACSegment segment, List<BACSepaOrder> orders)
		{
			if (string.IsNullOrEmpty(_contact.GetField("TAN")))
			{
				var challenge = new BACChallengeResponseData
				{
					IsTanInputRequired = true,
					DialogTitle = "TAN-Eingabe",
					Challenge = "Auftrag " + segment.Type + string.Concat(orders.Where(order => order.ToAccount != null)
						.Select(order => ": " + order.Amount.ToString("0.00", CultureInfo.InvariantCulture) + " " + order.CurrencyCode + " an " + order.ToAccount.IBAN)),
					ChallengeTimestamp = DateTime.Now,
					SegmentVersion = segment.Version
				};
				var procedure = new BACTwoStepProcedure { Name = BankFile.Text(_bank, "TanProcedure", "TAN"), TanProcess = 2 };
				if (BACBanking.DialogDataProvider.QueryTAN(IntPtr.Zero, _contact, challenge, procedure, segment) != BACDialogResults.OK)
					_contact.SetField("TAN", null);
			}
			var tan = _contact.GetField("TAN");
			_contact.SetField("TAN", null);
			return !string.IsNullOrEmpty(tan);
		}

		private static BACMessage Transfer(XElement account, BACSegment segment, List<BACSepaOrder> orders)
		{
			var executionDate = segment.Type == "HKCSE" ? segment.SepaMessage.ExecutionDate
				: segment.Type == "HKTUE" ? segment["Ausfuehrungsdatum1", "1"] as DateTime? ?? DateTime.Today
				: DateTime.Today;
			foreach (var order in orders)
				BankFile.AddOrder(account, segment.Type, executionDate.Date, order.Amount, order.CurrencyCode, order.ToAccount.NameEins, order.ToAccount.IBAN, order.ToAccount.BIC, order.Purpose, false);
			return Answer(20, BACMessageStatus.Success, "Der Auftrag wurde ausgeführt.");
		}

		private static BACMessage ChangeStandingOrder(XElement account, BACSegment segment, BACSepaOrder order)
		{
			var id = segment["Auftragsidentifikation1", "1"] as string;
			var standingOrder = segment.Type == "HKCDE" || segment.Type == "HKDAE" ? BankFile.AddStandingOrder(account) : BankFile.FindStandingOrder(account, id);
			if (standingOrder == null)
				return Answer(9010, BACMessageStatus.Rejected, "Der Dauerauftrag " + id + " ist nicht bekannt.");
			if (segment.Type == "HKCDL" || segment.Type == "HKDAL")
			{
				standingOrder.Remove();
				return Answer(20, BACMessageStatus.Success, "Der Dauerauftrag wurde gelöscht.");
			}
			BankFile.SetStandingOrder(standingOrder,
				segment["Dauerauftragdetails1", "ErstmalsAusfuehrenAm1"] as DateTime? ?? DateTime.Today,
				segment["Dauerauftragdetails1", "LetztmalsAusfuehrenAm1"] as DateTime? ?? DateTime.MinValue,
				segment["Dauerauftragdetails1", "Zeiteinheit1"] as string ?? "M",
				segment["Dauerauftragdetails1", "Turnus1"] as int? ?? 1,
				segment["Dauerauftragdetails1", "Ausfuehrungstag1"] as int? ?? 1,
				order.Amount, order.CurrencyCode, order.ToAccount.NameEins, order.ToAccount.IBAN, order.ToAccount.BIC, order.Purpose);
			var answer = new BACSegment(segment.Type.Replace("HK", "HI"), segment.Version);
			answer["Auftragsidentifikation1", "1"] = BankFile.Text(standingOrder, "Id");
			return Answer(20, BACMessageStatus.Success, "Der Dauerauftrag wurde gespeichert.", answer);
		}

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
