// Stand-in for DDBAC.Net.IbanKonverter (part of the commercial DDBAC banking components): computes the
// German IBAN from bank code (BLZ) and account number (ISO 13616, check digits ISO 7064 mod 97-10) and
// takes the BIC from the bank directory of the bank-data file (BankFile). An unknown bank code or an
// account number that is not 1-10 digits gives no success.
using System.Globalization;
using System.Linq;

namespace DDBAC.Net.IbanKonverter
{
	public interface IBACIbanKonverterResponse
	{
		bool Success { get; }
		string Iban { get; }
		string Bic { get; }
	}

	public interface IBACIbanKonverter
	{
		IBACIbanKonverterResponse RetrieveIbanAndBic(string bankCode, string accountNumber, object options);
	}

	public class BACIbanKonverter : IBACIbanKonverter
	{
		/// <summary>options: none are known to the stand-in; the callers pass null.</summary>
		public IBACIbanKonverterResponse RetrieveIbanAndBic(string bankCode, string accountNumber, object options)
		{
			bool digits = bankCode != null && bankCode.Length == 8 && bankCode.All(char.IsDigit)
				&& accountNumber != null && accountNumber.Length >= 1 && accountNumber.Length <= 10 && accountNumber.All(char.IsDigit);
			var bank = digits ? BankFile.FindBank(BankFile.Load(), bankCode) : null;
			if (bank == null)
				return new Response();
			return new Response { Success = true, Iban = GermanIban(bankCode, accountNumber), Bic = BankFile.Text(bank, "Bic") };
		}

		/// <summary>"DE" + check digits + BLZ + account number padded to 10 digits.</summary>
		internal static string GermanIban(string bankCode, string accountNumber)
		{
			string bban = bankCode + accountNumber.PadLeft(10, '0');
			// the check digits make (bban + "DE" as 1314 + check digits) mod 97 equal 1
			int checkDigits = 98 - Mod97(bban + "131400");
			return "DE" + checkDigits.ToString("00", CultureInfo.InvariantCulture) + bban;
		}

		/// <summary>The remainder of a number of any length, written in decimal digits, divided by 97.</summary>
		internal static int Mod97(string digits)
		{
			int remainder = 0;
			foreach (char digit in digits)
				remainder = (remainder * 10 + (digit - '0')) % 97;
			return remainder;
		}

		private class Response : IBACIbanKonverterResponse
		{
			public bool Success { get; set; }
			public string Iban { get; set; }
			public string Bic { get; set; }
		}
	}
}
