// Stand-in for DDBAC.Net's dialog with the bank (BACDialog) and the base of every business transaction
// (BACTransactionBase): the bank answers each order from the bank file. An order type gives its bank
// side by overriding Execute; one without it is answered as not offered by the bank.
using System.Xml.Linq;

namespace DDBAC.Net
{
	public partial class BACDialog
	{
		private readonly BACContact _contact;
		private readonly IBACSecurity _security;
		private bool _sent;

		public BACDialog(BACContact contact, object dialogDataProvider, IBACSecurity security, BACTicket ticket)
		{
			_contact = contact;
			_security = security;
		}

		public bool WasLastTransactionSuccessful { get; private set; }

		public bool HasMessageBeenSent() => _sent;

		/// <summary>
		/// Sends the order for the logged-in contact: the bank executes it for the ordering account when
		/// that belongs to the contact's customer and allows the order's business transaction.
		/// </summary>
		public void ExecuteOrder(BACTransactionBase order)
		{
			WasLastTransactionSuccessful = false;
			if (!(_security is BACSecurity security) || security.Contact != _contact)
				throw new BACException("Der Kontakt ist nicht angemeldet.");
			var bankFile = BankFile.Load();
			var customer = BankFile.FindCustomer(BankFile.FindBank(bankFile, _contact.BankCode), _contact.UserID);
			if (customer == null)
				throw new BACException("Die Bank " + _contact.BankCode + " kennt die Benutzerkennung " + _contact.UserID + " nicht.");
			_sent = true;
			order.Sent = true;
			var account = BankFile.FindAccount(customer, order.OrderingAccount?.AccountNumber);
			var allowed = account == null ? null : " " + BankFile.Text(account, "Transactions", order.Code) + " ";
			if (account == null)
				order.Reject("Das Auftraggeberkonto " + order.OrderingAccount?.AccountNumber + " ist dem Kunden nicht zugeordnet.");
			else if (!allowed.Contains(" " + order.Code + " "))
				order.Reject("Der Geschäftsvorfall " + order.Code + " ist für das Konto " + order.OrderingAccount.AccountNumber + " nicht zugelassen.");
			else
				order.Execute(bankFile, account);
			WasLastTransactionSuccessful = order.LastMessage?.ResultSeverity != BACMessageStatus.Rejected;
		}
	}

	public abstract partial class BACTransactionBase
	{
		protected BACTransactionBase(BACAccount account, string code)
		{
			OrderingAccount = account;
			Code = code;
		}

		/// <summary>The business transaction's order code, e.g. HKKAZ.</summary>
		internal string Code { get; }

		internal BACAccount OrderingAccount { get; private set; }

		internal bool Sent { get; set; }

		public string ErrorMessage { get; set; } = "";

		public string WarningMessage { get; } = "";

		public string SuccessMessage { get; protected set; } = "";

		public BACMessage LastMessage { get; private set; }

		public bool ContainsBankResult() => LastMessage != null;

		public bool WasTransactionIncomplete() => Sent && LastMessage == null;

		public void InsertOrderingAccount(BACAccount account) => OrderingAccount = account;

		/// <summary>The bank's side: works on the bank file for the ordering account's element.</summary>
		internal virtual void Execute(XDocument bankFile, XElement account) =>
			Reject("Der Geschäftsvorfall " + Code + " wird von der Bank nicht angeboten.");

		internal void Accept(string text)
		{
			SuccessMessage = text;
			LastMessage = new BACMessage(BACMessageStatus.Success, text);
		}

		internal void Reject(string text)
		{
			ErrorMessage = text;
			LastMessage = new BACMessage(BACMessageStatus.Rejected, text);
		}
	}

	/// <summary>The bank's answer to an order.</summary>
	public partial class BACMessage
	{
		internal BACMessage(BACMessageStatus severity, string text)
		{
			ResultSeverity = severity;
			ResultDisplayString = text;
		}

		public BACMessageStatus ResultSeverity { get; }

		public string ResultDisplayString { get; }
	}
}
