// Stand-in for DDBAC.Net's SEPA message (BACSepaMessage, a pain message with its orders) and its check
// before sending (Verify: ordering account, IBANs with their check digits, amounts).
using System;
using System.Collections.Generic;
using System.Linq;

namespace DDBAC.Net
{
	public partial class BACSepaMessage
	{
		public BACAccount FromAccount { get; set; }

		public BACSepaOrders Orders { get; } = new BACSepaOrders();

		public DateTime ExecutionDate { get; set; }

		public string SvcLvl { get; set; }

		public string DirDebType { get; set; }

		/// <summary>The initiating party (the ordering account's holder unless set).</summary>
		public string InitPty { get; set; }

		public bool BtchBookg { get; set; }

		public DateTime? CreDtTm { get; set; }

		/// <summary>Leaves <paramref name="why"/> empty when the message can be sent, else tells why not.</summary>
		public void Verify(ref string why)
		{
			var problems = new List<string>();
			if (FromAccount == null || !IsValidIban(FromAccount.IBAN))
				problems.Add("Das Auftraggeberkonto hat keine gültige IBAN.");
			if (Orders.Count == 0)
				problems.Add("Die SEPA-Nachricht enthält keinen Auftrag.");
			foreach (var order in Orders)
			{
				if (order.ToAccount == null || !IsValidIban(order.ToAccount.IBAN))
					problems.Add("Die IBAN " + order.ToAccount?.IBAN + " ist ungültig (Prüfziffer).");
				if (order.Amount <= 0)
					problems.Add("Der Betrag muss größer als 0,00 sein.");
			}
			why = string.Join("\n", problems.Distinct());
		}

		/// <summary>ISO 13616: two letters, two check digits, up to 30 letters or digits; mod 97 of the rearranged number is 1.</summary>
		internal static bool IsValidIban(string iban)
		{
			iban = (iban ?? "").Replace(" ", "").ToUpperInvariant();
			if (iban.Length < 5 || iban.Length > 34 || !iban.All(char.IsLetterOrDigit) || !char.IsLetter(iban[0]) || !char.IsLetter(iban[1]))
				return false;
			var digits = string.Concat((iban.Substring(4) + iban.Substring(0, 4)).Select(c => char.IsDigit(c) ? c.ToString() : (c - 'A' + 10).ToString()));
			return IbanKonverter.BACIbanKonverter.Mod97(digits) == 1;
		}
	}

	public class BACSepaOrders : List<BACSepaOrder>
	{
		/// <summary>Adds an order and returns it.</summary>
		public BACSepaOrder Add()
		{
			var order = new BACSepaOrder();
			base.Add(order);
			return order;
		}
	}

	public class BACSepaOrder
	{
		public decimal Amount { get; set; }

		public string CurrencyCode { get; set; }

		public string Purpose { get; set; }

		public string ChrgBr { get; set; }

		public string SvcLvl { get; set; }

		public string PurposeCode { get; set; }

		public string MandateId { get; set; }

		public DateTime MandateDate { get; set; }

		public string CreditorId { get; set; }

		public bool AmdmntInd { get; set; }

		public BACAccount ToAccount { get; set; }
	}
}
