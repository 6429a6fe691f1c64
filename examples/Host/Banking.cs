/*
 * Runs the e-banking component from the command line the way a host drives it. Contact and
 * account-list commands run straight away. Every other command takes an IBAN as its second
 * argument and follows a fixed order: fetch the account list, select the contact by IBAN, log in,
 * make the one call, then log off in a finally block. Result objects become exit codes through the
 * Print overloads: 0 for success, 1 for failure, 2 for usage errors.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Lannetra.Components.EBanking;
using Microsoft.Win32;

namespace Host
{
	/// <summary>
	/// ebanking &lt;command&gt; ...: the e-banking component as the host drives it (product and version first,
	/// then the account list, the selection of one account, login, the call, logoff). The banks are the
	/// DDBAC stand-in's bank file named by DDBAC_BANKFILE.
	/// </summary>
	internal static class Banking
	{
		public static int Run(string[] args)
		{
			// Product and version are set before the switch, so every command path sees them.
			IEBanking banking = new EBankingComVisible();
			banking.SetProductAndVersion("Lannetra Beispiel", "1.0");
			switch (args.FirstOrDefault())
			{
				case "load-contacts":
					// The loaded XML is then listed through Contacts, which loads the contacts
					// again before printing them.
					EBanking.LoadContactsFromXml(File.ReadAllText(args[1]));
					return Contacts();
				case "contacts":
					return Contacts();
				case "find":
					Console.WriteLine(EBanking.FindContactByName(args[1]) ? $"gefunden: UserID={banking.UserID} CustomerID={banking.CustomerID} HBCIVersion={banking.HBCIVersion}" : "nicht gefunden");
					return 0;
				case "remove-all":
					// Removing starts with a logoff, so the host selects a contact first.
					var first = banking.GetFinTSAccounts().FirstOrDefault();
					// Removal runs only when the first account names a contact and that contact
					// can be selected; otherwise the list is just printed.
					if (first.Contact != null && EBanking.FindContactByName(first.Contact))
						EBanking.RemoveAllContacts();
					return Contacts();
				case "create":
					banking.CountryCode = 280;
					banking.AccountBlz = args[1];
					var created = banking.CreateOnlineContact();
					Console.WriteLine("CreateOnlineContact: " + created);
					if (created)
						Console.WriteLine($"ContactName={banking.ContactName} BankName={banking.BankName} NeedsSynchronisation={banking.NeedsSynchronisation} BacAccountCount={banking.BacAccountCount} UserID={banking.UserID} CustomerID={banking.CustomerID} HBCIVersion={banking.HBCIVersion} SecurityMediaType={banking.SecurityMediaType}");
					// The exit code is 0 when the contact was created and 1 otherwise.
					return created ? 0 : 1;
				case "accounts":
					foreach (var account in banking.GetFinTSAccounts())
						Console.WriteLine($"{account.Contact} | {account.BankCode} {account.AccountNumber} {account.Iban} {account.Bic} {account.Currency} | {account.AccountName} | {account.AccountHolder} | Sync={account.NeedsSynchronization} SEPA={account.IsSepa} Medium={account.MediaType} iTAN={account.ITANSupported}");
					return 0;
				case "contacts-ui":
					return Print(banking.OpenHomebankingContactsUi());
				case "delete-account":
					// The account list is fetched before the deletion, as on the one-account path.
					// Run then re-enters itself with "accounts" to print the list as it now
					// stands.
					banking.GetFinTSAccounts();
					banking.DeleteAccount(args[1], args[2]);
					return Run(new[] { "accounts" });
				case "mt940":
					// CreateSubKey creates the key if it is missing; "on" stores DWORD 1, any
					// other text stores 0.
					using (var key = Registry.CurrentUser.CreateSubKey(@"Software\Tallatix\EBanking"))
						key.SetValue("UseMt940ForAccountMovements", args[1] == "on" ? 1 : 0, RegistryValueKind.DWord);
					Console.WriteLine("MT940 für Kontoumsätze: " + args[1]);
					return 0;
			}
			// Commands not handled above end up here, including unknown ones. With two or more
			// arguments, even an unknown command is selected and logged in before it is rejected
			// below.
			if (args.Length < 2)
			{
				Console.Error.WriteLine("Aufruf: Host.exe ebanking <Befehl> ... (siehe README.md)");
				return 2;
			}
			// The commands for one account: select it by IBAN, log in, call, log off.
			banking.GetFinTSAccounts();
			// If no account has this IBAN, the command returns 1 without logging in.
			if (!banking.FindContactByIban(args[1]))
			{
				Console.WriteLine("Kein Konto mit der IBAN " + args[1]);
				return 1;
			}
			// A failed login returns before the try, so no logoff is attempted.
			if (Print(banking.LoginCurrentContact()) != 0)
				return 1;
			// The finally block logs off after every account command, including unknown commands
			// and exceptions from parsing arguments.
			try
			{
				switch (args[0])
				{
					case "movements":
						return Print(banking.GetAccountMovements(Date(args[2]), Date(args[3])));
					case "segment":
						Print(banking.HasSegment(args[2]));
						// The HasSegment result is printed but does not decide the exit code. With
						// five arguments, args[3] and args[4] are parsed as ints and one value is
						// read; otherwise the whole segment is printed as XML.
						return args.Length > 4 ? Print(banking.GetValueFromSegment(args[2], int.Parse(args[3]), int.Parse(args[4]))) : Print(banking.CreateXmlFromSegment(args[2]));
					case "check-date":
						// With five arguments the SEPA debit check runs, taking args[4] as its
						// second argument; otherwise the transaction check runs.
						return Print(args.Length > 4 ? banking.CheckExecutionDateSepaDebit(args[2], args[4], Date(args[3])) : banking.CheckExecutionDateTransaction(args[2], Date(args[3])));
					case "check-hbci":
						return Print(banking.CheckHbciVersion());
					case "sync":
						return Print(banking.SynchronizeCurrentContact());
					case "remit":
						// Flags such as "instant" match any argument with exactly that text,
						// wherever it stands.
						return Print(banking.SubmitSepaRemitt(File.ReadAllText(args[2]), args.Contains("instant")));
					case "remit-multi":
						return Print(banking.SubmitSepaMultRemitt(File.ReadAllText(args[2]), args.Contains("single"), args.Contains("instant")));
					case "debit":
						return Print(banking.SubmitSepaDebits(File.ReadAllText(args[2]), args.Contains("single")));
					case "standing-orders":
						return Print(banking.GetStandingOrders());
					case "submit-standing-orders":
						return Print(banking.SubmitStandingOrders(File.ReadAllText(args[2])));
				}
				Console.Error.WriteLine("Unbekannter Befehl: " + args[0]);
				return 2;
			}
			finally
			{
				banking.LogoffCurrentContact();
			}
		}

		/// <summary>
		/// An empty XML string prints a placeholder; any other XML is parsed and reindented. The
		/// exit code is 0 either way.
		/// </summary>
		private static int Contacts()
		{
			EBanking.LoadContacts();
			var xml = EBanking.GetContactsXml();
			Console.WriteLine(xml == "" ? "(keine Kontakte)" : XDocument.Parse(xml).ToString());
			return 0;
		}

		/// <summary>
		/// Only yyyy-MM-dd is accepted; any other text throws FormatException.
		/// </summary>
		private static DateTime Date(string text) => DateTime.ParseExact(text, "yyyy-MM-dd", CultureInfo.InvariantCulture);

		private static int Print(ReturnBool result)
		{
			Console.WriteLine($"Success={result.Success} ErrorType={result.ErrorType} Message={result.Message}");
			return result.Success ? 0 : 1;
		}

		/// <summary>
		/// Only ErrorType Error yields exit code 1, so warnings count as success. A Result starting
		/// with "&lt;" is parsed and reindented as XML; other text prints unchanged.
		/// </summary>
		private static int Print(ReturnString result)
		{
			Console.WriteLine($"ErrorType={result.ErrorType} Message={result.Message}");
			if (result.Result != null)
				Console.WriteLine(result.Result.StartsWith("<") ? XDocument.Parse(result.Result).ToString() : result.Result);
			return result.ErrorType == ErrorLevel.Error ? 1 : 0;
		}
	}
}
