// Stand-in for the banks behind DDBAC: lead times of dated orders in bank workdays (TARGET holidays:
// 1 January, Good Friday, Easter Monday, 1 May, 25 and 26 December) and an account's standing orders
//   <StandingOrder Id Created FirstExecution LastExecution TimeUnit PeriodLen ExecDay Amount Currency
//                  Name Iban Bic Purpose/>   (dates yyyy-MM-dd)
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using DDBAC.Net.FinTS.SEPA;

namespace DDBAC.Net
{
	internal static partial class BankFile
	{
		/// <summary>
		/// Why the bank refuses the date for the order code: its parameter segment's group 5 holds the
		/// minimum and maximum lead time (direct debits: FNAL/RCUR first, then FRST/OOFF); null when it is within them.
		/// </summary>
		public static string LeadTimeError(XElement account, string code, DateTime date, string sequence)
		{
			var type = code[0] + "I" + code.Substring(2) + "S";
			var segment = new BACBankData(account.Parent.Parent.Elements("Segment")).Segments.Find(type);
			if (segment == null)
				return null;
			var first = sequence == "FRST" || sequence == "OOFF" ? 2 : 0;
			if (segment[5, first + 1] is int min && date < AddBankWorkdays(DateTime.Today, min))
				return $"Das Ausführungsdatum {date:dd.MM.yyyy} unterschreitet die Mindestvorlaufzeit von {min} Bankarbeitstagen.";
			if (segment[5, first + 2] is int max && date > AddBankWorkdays(DateTime.Today, max))
				return $"Das Ausführungsdatum {date:dd.MM.yyyy} überschreitet die maximale Vorlaufzeit von {max} Bankarbeitstagen.";
			return null;
		}

		private static DateTime AddBankWorkdays(DateTime day, int count)
		{
			while (count > 0)
			{
				day = day.AddDays(1);
				if (IsBankWorkday(day))
					count--;
			}
			return day;
		}

		private static bool IsBankWorkday(DateTime day)
		{
			if (day.DayOfWeek == DayOfWeek.Saturday || day.DayOfWeek == DayOfWeek.Sunday)
				return false;
			if ((day.Month == 1 && day.Day == 1) || (day.Month == 5 && day.Day == 1) || (day.Month == 12 && (day.Day == 25 || day.Day == 26)))
				return false;
			// Easter Sunday (Gregorian, Meeus/Jones/Butcher)
			int y = day.Year, a = y % 19, b = y / 100, c = y % 100, d = b / 4, e = b % 4, f = (b + 8) / 25, g = (b - f + 1) / 3;
			int h = (19 * a + b - d - g + 15) % 30, i = c / 4, k = c % 4, l = (32 + 2 * e + 2 * i - h - k) % 7, m = (a + 11 * h + 22 * l) / 451;
			var easter = new DateTime(y, (h + l - 7 * m + 114) / 31, (h + l - 7 * m + 114) % 31 + 1);
			return day != easter.AddDays(-2) && day != easter.AddDays(1);
		}

		public static XElement FindStandingOrder(XElement account, string id) =>
			account.Elements("StandingOrder").FirstOrDefault(order => (string)order.Attribute("Id") == id);

		public static XElement StandingOrder(string id, DateTime? created, BACSepaOrder order, BACStandingOrderDetails details) =>
			new XElement("StandingOrder",
				new XAttribute("Id", id),
				created == null ? null : new XAttribute("Created", created.Value.ToString("yyyy-MM-dd")),
				new XAttribute("FirstExecution", FromDetails(details.Execute_FirstTimeOn)),
				string.IsNullOrEmpty(details.LastScheduledDate) ? null : new XAttribute("LastExecution", FromDetails(details.LastScheduledDate)),
				new XAttribute("TimeUnit", details.TimeUnit ?? "M"),
				new XAttribute("PeriodLen", details.PeriodLen),
				new XAttribute("ExecDay", details.ExecDay),
				new XAttribute("Amount", order.Amount.ToString("F2", CultureInfo.InvariantCulture)),
				new XAttribute("Currency", order.CurrencyCode ?? "EUR"),
				new XAttribute("Name", order.ToAccount.SepaName ?? order.ToAccount.NameEins ?? ""),
				new XAttribute("Iban", order.ToAccount.IBAN),
				new XAttribute("Bic", order.ToAccount.BIC ?? ""),
				new XAttribute("Purpose", order.Purpose ?? ""));

		private static string FromDetails(string yyyyMMdd) =>
			DateTime.ParseExact(yyyyMMdd, "yyyyMMdd", CultureInfo.InvariantCulture).ToString("yyyy-MM-dd");
	}
}
