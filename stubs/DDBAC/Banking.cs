// Stand-in for DDBAC.Net's global parts: BACBanking (product, ticket, contact store, contacts control
// panel), the security medium handed out by a login, the library's exception and its enumerations.
using System;

namespace DDBAC.Net
{
	public enum BACDialogResults { bacdrSuccess, bacdrCancel, OK = bacdrSuccess }

	public enum BACSecurityMediaTypes { ISV_FILE_DATA, ISV_STICK, PIN_TAN }

	public enum BACMessageStatus { Success, Accepted, Rejected, ok = Success, warning = Accepted, error = Rejected, bacmessagestatusWarning = Accepted, bacmessagestatusError = Rejected }

	public enum BACFormatType
	{
		bacftUnknown, bacftAlphanumeric, bacftText, bacftNumeric, bacftDigits, bacftFloat, bacftDTAText,
		bacftByteVector, bacftHexString, bacftObject, bacftYesNo, bacftDate, bacftVirtualDate, bacftTime,
		bacftID, bacftCountryCode, bacftCurrency, bacftValue, bacftDEG, bacftGDG, bacftUnicode, bacftRawText
	}

	public class BACException : Exception
	{
		public BACException(string message) : base(message)
		{
			ErrorCustomerText = message;
		}

		public string ErrorCustomerText { get; }
	}

	public class BACTicket
	{
	}

	/// <summary>A logged-in security medium; disposing it logs off.</summary>
	public interface IBACSecurity : IDisposable
	{
	}

	internal class BACSecurity : IBACSecurity
	{
		public BACSecurity(BACContact contact)
		{
			Contact = contact;
		}

		public BACContact Contact { get; private set; }

		public void Dispose() => Contact = null;
	}

	/// <summary>The contact store: the contacts file beside the bank file.</summary>
	public partial class BACContactDataProvider
	{
		public void Save(BACContact contact)
		{
			if (contact.IsPersistant())
				contact.Update();
			else
				contact.Create();
		}

		public void Delete(BACContact contact) => contact.Delete();
	}

	public static partial class BACBanking
	{
		public static BACTicket Ticket { get; set; }

		public static BACContactDataProvider ContactDataProvider { get; set; } = new BACContactDataProvider();

		/// <summary>The banks behind the stand-in do not ask for the product.</summary>
		public static void SetProductNameAndVersion(string productName, string productVersion)
		{
		}

		/// <summary>
		/// The contacts control panel. It shows nothing here; what a user does in it by default, bringing
		/// every stored contact up to date with its bank, is done on the bank file.
		/// </summary>
		public static void RunContactsCPL(IntPtr owner)
		{
			var contacts = new BACContacts();
			contacts.Populate("");
			foreach (var contact in contacts)
				contact.Synchronize(owner);
		}
	}
}
