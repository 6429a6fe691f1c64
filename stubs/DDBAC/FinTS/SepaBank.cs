// Stand-in for the banks behind DDBAC.Net.FinTS.SEPA's orders: an executed transfer or direct debit is
// written into the bank file as an <Order> of the ordering account, one per transaction; standing
// orders are the account's <StandingOrder> elements, which the bank sets up, changes, cancels and lists.
// A dated order is refused outside the lead times (bank workdays) of the bank's parameter segment.
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace DDBAC.Net.FinTS.SEPA
{
	public abstract partial class BACSepaTransaction
	{
		/// <summary>
		/// Books the pain message's transactions as orders of the account after the bank's checks; an order
		/// with several transactions records the booking choice (single bookings or one batch booking).
		/// </summary>
		internal void Submit(XDocument bankFile, XElement account, bool dated, bool instant, bool? singleBooking = null, bool optOut = false)
		{
			var message = SEPAPainMessage;
			var date = dated ? message.ExecutionDate.Date : DateTime.Today;
			var why = dated ? BankFile.LeadTimeError(account, Code, date, message.DirDebType) : null;
			if (why != null)
			{
				Reject(why);
				return;
			}
			foreach (var order in message.Orders)
			{
				account.Add(new XElement("Order",
					new XAttribute("Code", Code),
					new XAttribute("ExecutionDate", date.ToString("yyyy-MM-dd")),
					new XAttribute("Amount", order.Amount.ToString("F2", CultureInfo.InvariantCulture)),
					new XAttribute("Currency", order.CurrencyCode ?? "EUR"),
					new XAttribute("Name", order.ToAccount.SepaName ?? string.Join(" ", new[] { order.ToAccount.NameEins, order.ToAccount.NameZwei }.Where(n => n != null))),
					new XAttribute("Iban", order.ToAccount.IBAN),
					new XAttribute("Bic", order.ToAccount.BIC ?? ""),
					new XAttribute("Purpose", order.Purpose ?? ""),
					new XAttribute("Instant", instant),
					message.DirDebType == null ? null : new XAttribute("Sequence", message.DirDebType),
					order.MandateId == null ? null : new XAttribute("MandateId", order.MandateId),
					order.MandateId == null ? null : new XAttribute("MandateDate", order.MandateDate.ToString("yyyy-MM-dd")),
					order.CreditorId == null ? null : new XAttribute("CreditorId", order.CreditorId),
					singleBooking == null ? null : new XAttribute("SingleBooking", singleBooking),
					optOut ? new XAttribute("VopOptOut", true) : null));
			}
			BankFile.Save(bankFile);
			Accept(message.Orders.Count == 1 ? "Der Auftrag wurde ausgeführt." : message.Orders.Count + " Aufträge wurden ausgeführt.");
		}

		/// <summary>The account's standing order with this id; refuses the order when there is none.</summary>
		internal XElement StoredStandingOrder(XElement account, string id)
		{
			var stored = BankFile.FindStandingOrder(account, id);
			if (stored == null)
				Reject("Der Dauerauftrag " + id + " ist nicht vorhanden.");
			return stored;
		}
	}

	public partial class SetupSEPAStandingOrder
	{
		internal override void Execute(XDocument bankFile, XElement account)
		{
			var last = account.Elements("StandingOrder").Select(order => int.TryParse(BankFile.Text(order, "Id", "").Replace("DA-", ""), out var number) ? number : 0).DefaultIfEmpty(0).Max();
			var id = "DA-" + (last + 1).ToString("D4");
			account.Add(BankFile.StandingOrder(id, DateTime.Today, SEPAPainMessage.Orders[0], StandingOrder_Details));
			BankFile.Save(bankFile);
			Accept("Der Dauerauftrag " + id + " wurde eingerichtet.");
		}
	}

	public partial class ModifySEPAStandingOrder
	{
		internal override void Execute(XDocument bankFile, XElement account)
		{
			var stored = StoredStandingOrder(account, OrderID);
			if (stored == null)
				return;
			var created = stored.Attribute("Created") != null ? BankFile.Date(stored, "Created") : (DateTime?)null;
			stored.ReplaceWith(BankFile.StandingOrder(OrderID, created, SEPAPainMessage.Orders[0], StandingOrder_Details));
			BankFile.Save(bankFile);
			Accept("Der Dauerauftrag " + OrderID + " wurde geändert.");
		}
	}

	public partial class CancelSEPAStandingOrder
	{
		internal override void Execute(XDocument bankFile, XElement account)
		{
			var stored = StoredStandingOrder(account, OrderID);
			if (stored == null)
				return;
			stored.Remove();
			BankFile.Save(bankFile);
			Accept("Der Dauerauftrag " + OrderID + " wurde gelöscht.");
		}
	}

	public partial class AllSEPAStandingOrders
	{
		internal override void Execute(XDocument bankFile, XElement account)
		{
			_responses.Clear();
			foreach (var stored in account.Elements("StandingOrder"))
			{
				var name = BankFile.Text(stored, "Name");
				var message = new BACSepaMessage
				{
					FromAccount = ExecutingAccount,
					InitPty = BankFile.Text(account, "Holder"),
					CreDtTm = stored.Attribute("Created") != null ? BankFile.Date(stored, "Created") : (DateTime?)null
				};
				var order = message.Orders.Add();
				order.Amount = BankFile.Amount(stored, "Amount");
				order.CurrencyCode = BankFile.Text(stored, "Currency", "EUR");
				order.Purpose = BankFile.Text(stored, "Purpose", "");
				order.ToAccount = new BACAccount { NameEins = name, SepaName = name, IBAN = BankFile.Text(stored, "Iban"), BIC = BankFile.Text(stored, "Bic") };
				_responses.Add(new Response
				{
					OrderID = BankFile.Text(stored, "Id"),
					SEPAPainMessage = message,
					StandingOrder_Details = new BACStandingOrderDetails
					{
						Execute_FirstTimeOn = BankFile.Date(stored, "FirstExecution").ToString("yyyyMMdd"),
						LastScheduledDate = stored.Attribute("LastExecution") != null ? BankFile.Date(stored, "LastExecution").ToString("yyyyMMdd") : null,
						TimeUnit = BankFile.Text(stored, "TimeUnit"),
						PeriodLen = int.Parse(BankFile.Text(stored, "PeriodLen", "1")),
						ExecDay = int.Parse(BankFile.Text(stored, "ExecDay", "1"))
					}
				});
			}
			Accept(_responses.Count + " Daueraufträge übermittelt.");
		}
	}
}
