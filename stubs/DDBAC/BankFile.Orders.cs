// Stand-in for the banks behind DDBAC: the orders they keep for an account in the bank file. An executed
// transfer is written as
//   <Order Code="HKCCS" ExecutionDate="2025-03-01" Amount="20.00" Currency="EUR" Name="..." Iban="..." Bic="..." Purpose="..." Instant="false"/>
// and a standing order as
//   <StandingOrder Id="DA-0001" FirstExecution="2025-01-03" LastExecution="..." TimeUnit="M" PeriodLen="1" ExecDay="3"
//                  Amount="850.00" Currency="EUR" Name="..." Iban="..." Bic="..." Purpose="..."/>
using System;
using System.Globalization;
using System.Linq;
using System.Numerics;
using System.Xml.Linq;

namespace DDBAC.Net
{
	internal static partial class BankFile
	{
		public static XElement AddOrder(XElement account, string code, DateTime executionDate, decimal amount, string currency, string name, string iban, string bic, string purpose, bool instant)
		{
			var order = new XElement("Order",
				new XAttribute("Code", code),
				new XAttribute("ExecutionDate", executionDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)),
				new XAttribute("Amount", amount.ToString("0.00", CultureInfo.InvariantCulture)),
				new XAttribute("Currency", currency ?? "EUR"),
				new XAttribute("Name", name ?? ""),
				new XAttribute("Iban", iban ?? ""),
				new XAttribute("Bic", bic ?? ""),
				new XAttribute("Purpose", purpose ?? ""),
				new XAttribute("Instant", instant ? "true" : "false"));
			account.Add(order);
			return order;
		}

		/// <summary>The account's standing order with this id, or null.</summary>
		public static XElement FindStandingOrder(XElement account, string id) =>
			account.Elements("StandingOrder").FirstOrDefault(order => Text(order, "Id") == id);

		/// <summary>A new standing order of the account with the next free id (DA-0001, DA-0002, ...).</summary>
		public static XElement AddStandingOrder(XElement account)
		{
			var last = account.Document.Descendants("StandingOrder")
				.Select(order => int.TryParse(Text(order, "Id", "").Replace("DA-", ""), out var number) ? number : 0)
				.DefaultIfEmpty(0).Max();
			var standingOrder = new XElement("StandingOrder", new XAttribute("Id", "DA-" + (last + 1).ToString("0000", CultureInfo.InvariantCulture)));
			account.Add(standingOrder);
			return standingOrder;
		}

		/// <summary>Sets the standing order's schedule and payment; a last execution of DateTime.MinValue leaves it open-ended.</summary>
		public static void SetStandingOrder(XElement standingOrder, DateTime firstExecution, DateTime lastExecution, string timeUnit, int periodLen, int execDay,
			decimal amount, string currency, string name, string iban, string bic, string purpose)
		{
			standingOrder.SetAttributeValue("FirstExecution", firstExecution.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
			standingOrder.SetAttributeValue("LastExecution", lastExecution == DateTime.MinValue ? null : lastExecution.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
			standingOrder.SetAttributeValue("TimeUnit", timeUnit);
			standingOrder.SetAttributeValue("PeriodLen", periodLen);
			standingOrder.SetAttributeValue("ExecDay", execDay);
			standingOrder.SetAttributeValue("Amount", amount.ToString("0.00", CultureInfo.InvariantCulture));
			standingOrder.SetAttributeValue("Currency", currency ?? "EUR");
			standingOrder.SetAttributeValue("Name", name ?? "");
			standingOrder.SetAttributeValue("Iban", iban ?? "");
			standingOrder.SetAttributeValue("Bic", bic ?? "");
			standingOrder.SetAttributeValue("Purpose", purpose ?? "");
		}

		/// <summary>The German IBAN of a domestic account: DE, check digits (ISO 7064 mod 97-10), bank code, account number of ten digits.</summary>
		public static string GermanIban(string bankCode, string accountNumber)
		{
			var bban = bankCode + (accountNumber ?? "").PadLeft(10, '0');
			var check = 98 - (int)(BigInteger.Parse(bban + "131400") % 97);
			return "DE" + check.ToString("00", CultureInfo.InvariantCulture) + bban;
		}
	}
}
