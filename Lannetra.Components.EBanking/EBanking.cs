using DDBAC.Net;
using DDBAC.Net.FinTS;
using DDBAC.Net.FinTS.SEPA;
using Lannetra.Components.EBanking.Common;
using Lannetra.Components.EBanking.Extensions;
using Lannetra.Components.EBanking.Interface;
using Lannetra.Components.EBanking.Model;
using Newtonsoft.Json;
using NLog;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;
using System.Xml.Serialization;

namespace Lannetra.Components.EBanking
{
    public static class EBanking
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();
        internal static List<string> DirectDebitDescriptors = new List<string>();
        internal static List<string> RemittanceDescriptors = new List<string>();
        internal static IEbankingRegistryHelper RegistryHelper { get; set; } = new EbankingRegistryHelper();

        static EBanking()
        {
            Log.Info("EBanking initialized");
            var registryHelper = new EbankingRegistryHelper();
            Log.Info($"Registry 'use mt940 for account movements': {registryHelper.UseMt940ForAccountMovements()}");
            Log.Info($"Registry 'deactivate vop in multi remittance': {registryHelper.DeactivateVopEnabled()}");
            Log.Info($"Registry 'ddbac net activated': {registryHelper.IsDdbacNetActivated()}");
        }

        /// <summary>
        /// Sets product information
        /// </summary>
        /// <param name="product"></param>
        /// <param name="version"></param>
        public static void SetProductAndVersion(string product, string version)
        {
            Product = product;
            Version = version;
            // The product name is not written to the log.
            Log.Debug("set product: XXX, version: " + Version);
            BACBanking.SetProductNameAndVersion(Product, Version);
        }

        /// <summary>
        /// The currently used product.
        /// </summary>
        public static string Product { get; private set; }

        /// <summary>
        /// The currently used product version.
        /// </summary>
        public static string Version { get; private set; }

        /// <summary>
        /// The currently selected iban
        /// </summary>
        public static string Iban { get; set; }

        /// <summary>
        /// The currently selected bic
        /// </summary>
        public static string Bic { get; set; }

        /// <summary>
        /// The currently selected currency
        /// </summary>
        public static string Currency { get; set; }

        /// <summary>
        /// The currently selected account number
        /// </summary>
        public static string AccountNumber { get; set; }

        /// <summary>
        /// The currently selected account bankcode
        /// </summary>
        public static string AccountBlz { get; set; }

        /// <summary>
        /// The currently selected country code
        /// </summary>
        public static int CountryCode { get; set; }

        /// <summary>
        /// The currently selected bank name
        /// </summary>
        public static string BankName { get; set; }

        /// <summary>
        /// The currently selected contact name
        /// </summary>
        public static string ContactName { get; set; }

        /// <summary>
        /// Defines if the current contact needs a sync
        /// </summary>
        public static bool NeedsSynchronisation { get; private set; }

        /// <summary>
        /// Count of accounts which are associated with the current contact
        /// </summary>
        public static int BacAccountCount { get; private set; }

        /// <summary>
        /// The currently logged in security medium
        /// </summary>
        public static IBACSecurity SecurityMedium { get; private set; }

        /// <summary>
        /// The current backing DDBAC.Net bancking contact
        /// </summary>
        internal static BACContact CurrentBacContact { get; private set; }

        /// <summary>
        /// DDBAC banking contacts
        /// </summary>
        private static BACContacts CurrentBacContacts { get; set; }

        /// <summary>
        /// The current backing DDBAC.Net bancking account
        /// </summary>
        internal static BACAccount CurrentBacAccount { get; set; }

        /// <summary>
        /// Registry configuration for use of MT940 for account movements
        /// </summary>
        internal static bool UseMt940ForAccountMovements => RegistryHelper.UseMt940ForAccountMovements();

        /// <summary> 
        /// Creates a new online contact with the help of the mediators configuration guide. 
        /// If you don't set <see cref="CountryCode"/> and <see cref="AccountBlz"/>, you will be asked to enter this informations.
        /// </summary>
        /// <returns>True if contact was created successfully, otherwise false</returns>
        public static bool CreateOnlineContact()
        {
            CurrentBacContact = new BACContact
            {
                CountryCode = CountryCode,
                BankCode = AccountBlz
            };
            Log.Trace($"create new online contact with values(CountryCode: {CountryCode}, BankCode: {AccountBlz}");
            Log.Info("show wizard to create new online contact");
            var result = CurrentBacContact.NewWizard(Process.GetCurrentProcess().MainWindowHandle);
            if (result != BACDialogResults.bacdrSuccess)
            {
                Log.Warn($"wizard to create new online contact ended with non successful result: {result}");
                return false;
            }
            Log.Info("wizard to create new online contact ended successfully");
            ContactName = CurrentBacContact.Name;

            BankName = CurrentBacContact.GetField("BankName");
            // If the contact has no stored bank name, the institution name from the bank parameter
            // segment is used when that segment exists.
            if (string.IsNullOrEmpty(BankName))
            {
                var bacSegment = CurrentBacContact.BankData.Segments.Find("HIBPA");
                if (bacSegment != null)
                {
                    BankName = bacSegment.GetDEString("Kreditinstitutsbezeichnung1", 1);
                }
            }

            NeedsSynchronisation = CurrentBacContact.NeedSynchronisation();
            Log.Info($"the newly created needs synchronization: {NeedsSynchronisation}");

            BacAccountCount = CurrentBacContact.Accounts.Count;
            Log.Info($"the newly created contact has {BacAccountCount} accounts");

            Log.Trace("new contact created:\n" + CurrentBacContact.SaveToXml());

            return true;
        }

        /// <summary>
        /// Get all accounts from the current contact. This should only be one account. 
        /// Use <see cref="GetFinTsAccounts"/> to get all accounts of all contacts.
        /// </summary>
        /// <returns>An array of Account objects containing accounts loaded in the current Banking contact </returns>
        public static Account[] GetCurrentContactAccounts()
        {
            // The array length follows the contact's account count, and an empty contact returns
            // an empty array.
            Account[] accounts = new Account[CurrentBacContact.Accounts.Count];

            if (accounts.Length == 0)
            {
                return accounts;
            }
            var i = 0;
            foreach (BACAccount account in CurrentBacContact.Accounts)
            {
                accounts[i].AccountNumber = account.AccountNumber;
                accounts[i].BankCode = account.BankCode;
                accounts[i].Currency = account.Currency;
                i++;
            }

            return accounts;
        }

        /// <summary>
        /// Returns an array of accounts containing all accounts loaded in all ebanking FinTS contacts 
        /// </summary>
        /// <returns>An array of <see cref="Account"/></returns>
        public static Account[] GetFinTsAccounts()
        {
            var accountList = new List<Account>();
            LoadContacts();
            foreach (var contact in CurrentBacContacts)
            {
                Log.Trace("get contact details for: " + contact?.Name);
                // A contact that still needs synchronisation has no account data yet. It is listed
                // as a single placeholder entry with currency EUR and the bank name of the current
                // selection.
                if (contact.NeedSynchronisation())
                {
                    Log.Trace("contact needs synchronization");
                    var account = new Account
                    {
                        CountryCode = contact.CountryCode.ToString() ?? "",
                        CustomerID = contact.CustomerID ?? "",
                        UserID = contact.UserID ?? "",
                        Contact = contact.Name ?? "",
                        BankCode = contact.BankCode ?? "",
                        BankName = BankName ?? "",
                        MediaType = contact.SecurityMediaType.ToString("D") ?? "",
                        NeedsSynchronization = contact.NeedSynchronisation(),
                        Currency = "EUR"
                    };

                    accountList.Add(account);
                }
                else
                {
                    Log.Trace("contact doesn't need synchronization");
                    // A synchronised contact without bank parameter data is skipped entirely.
                    if (contact.BankData.Segments.Find("HIBPA") == null)
                    {
                        Log.Trace("HIBPA not found");
                        continue;
                    }

                    foreach (BACAccount account in contact.Accounts)
                    {
                        Log.Trace("handle account with name " + account.AcctName);
                        // Filter out old german currency
                        if (account.Currency == "DM" || account.Currency == "DEM")
                        {
                            continue;
                        }

                        Account accountStruc = new()
                        {
                            CountryCode = contact.CountryCode.ToString() ?? "",
                            UserID = contact.UserID ?? "",
                            Contact = contact.Name ?? "",
                            MediaType = contact.SecurityMediaType.ToString("D") ?? "",
                            NeedsSynchronization = contact.NeedSynchronisation(),
                            ITANSupported = contact.GetField("ITanSupported") ?? "",
                            CustomerID = !string.IsNullOrEmpty(account.CustomerID) ? account.CustomerID : (contact.CustomerID ?? ""),
                            BankCode = !string.IsNullOrEmpty(account.BankCode) ? account.BankCode : (contact.BankCode ?? ""),
                            Currency = account.Currency ?? "",
                            AccountNumber = account.AccountNumber ?? "",
                            AccountName = account.AcctName ?? "",
                            AccountHolder = account.NameEins ?? "",
                            BankName = BankName ?? "",
                            IsSepa = account.IsSepa(),
                            Iban = account.IBAN ?? "",
                            Bic = account.BIC ?? ""
                        };

                        Log.Trace("account was created in class: " + JsonConvert.SerializeObject(accountStruc, Newtonsoft.Json.Formatting.Indented));

                        accountList.Add(accountStruc);
                    }
                }
            }

            return accountList.ToArray();
        }

        /// <summary>
        /// Opens a wpf usercontrol window which shows the contact details of the contact with the passed name
        /// </summary>
        /// <param name="contactName"></param>
        internal static void ShowContactDetails(string contactName)
        {
            Log.Trace("show contact details for: " + contactName + "\n " + CurrentBacContacts.SingleOrDefault(x => x.Name == contactName)?.SaveToXml().FormatXml());

            var contactDetailsDialog = new ContactDetailsDialog(new MessageBoxProvider(), new OpenFileDialogProvider(), contactName);

            contactDetailsDialog.ShowDialog();

            Log.Trace("contact details closed for: " + contactName + "\n " + CurrentBacContacts.SingleOrDefault(x => x.Name == contactName)?.SaveToXml().FormatXml());
        }

        /// <summary>
        /// Find the contact by passed <paramref name="contactName"/> in the in-memory list, which is populated by <see cref="LoadContacts"/> 
        /// </summary>
        /// <param name="contactName"></param>
        /// <returns></returns>
        public static bool FindContactByName(string contactName)
        {
            LoadContacts();
            // With duplicate names, the first contact is selected.
            CurrentBacContact = CurrentBacContacts.Where(x => x.Name == contactName).FirstOrDefault();
            return CurrentBacContact != null;
        }

        /// <summary>
        /// start the cpl ui for the current contact login and retrieve a medium, which is needed for bank specific operations
        /// </summary>
        /// <returns>True if the user has successfully logged in, otherwise false</returns>
        public static ReturnBool LoginCurrentContact()
        {
            Log.Info("try to login current contact");

            if (CurrentBacContact == null)
            {
                Log.Error("current contact is null (Kein Bankingkontakt ausgewählt)");
                var noContactResult = new ReturnBool
                {
                    Success = false,
                    ErrorType = ErrorLevel.Error,
                    Message = "Kein Bankingkontakt ausgewählt."
                };
                LogResult(noContactResult);
                return noContactResult;
            }
            try
            {
                //dispose securitymedium if one is allready logged in
                if (SecurityMedium != null)
                {
                    SecurityMedium.Dispose();
                    SecurityMedium = null;
                }
                Log.Info("open authenticate ui for contact: " + CurrentBacContact.SaveToXml().FormatXml());
                SecurityMedium = CurrentBacContact.AuthenticateUI(IntPtr.Zero);

                Log.Info("authenticate ui was finished succesfully");
                Log.Info("supported transactions for this contact:\n" + CurrentBacContact.GetSupportedTransactionsLogString());
            }
            catch (Exception e)
            {
                // On a failed login no medium is kept, and the descriptors remain from the earlier
                // state.
                SecurityMedium = null;
                Log.Error(e, "authenticate ui failed with error");
                var authErrorResult = new ReturnBool
                {
                    Success = false,
                    ErrorType = ErrorLevel.Error,
                    Message = e.Message
                };
                LogResult(authErrorResult);
                return authErrorResult;
            }

            // Descriptors are rebuilt from the logged-in contact. Later submissions rely on these
            // lists.
            SetDescriptors();

            // Success depends only on whether the authentication returned a medium.
            var result = new ReturnBool()
            {
                Success = SecurityMedium != null,
                ErrorType = SecurityMedium != null ? ErrorLevel.None : ErrorLevel.Error,
                Message = SecurityMedium != null ? null : "Login nicht erfolgreich."
            };
            LogResult(result);
            return result;
        }

        /// <summary>
        /// Set direct debit descriptors and remittance descriptors
        /// </summary>
        public static void SetDescriptors()
        {
            // Both lists are cleared or recreated before they are filled, so repeated logins never
            // accumulate descriptors.
            if (DirectDebitDescriptors == null)
            {
                DirectDebitDescriptors = new List<string>();
            }
            else
            {
                DirectDebitDescriptors.Clear();
            }

            if (RemittanceDescriptors == null)
            {
                RemittanceDescriptors = new List<string>();
            }
            else
            {
                RemittanceDescriptors.Clear();
            }

            Log.Info("Descriptors are cleared (direct debit and remittance");
            // Without a current contact the lists stay empty, which is the state logoff relies on.
            if (CurrentBacContact != null)
            {
                foreach (var descriptor in CurrentBacContact.AvailableSepaDescriptors)
                {
                    // Any descriptor whose text contains "008" is treated as a direct debit. Every
                    // other descriptor goes to the remittance list.
                    if (descriptor.Contains("008"))
                    {
                        DirectDebitDescriptors.Add(descriptor);
                        Log.Info("added direct debit descriptor: " + descriptor);
                    }
                    else
                    {
                        RemittanceDescriptors.Add(descriptor);
                        Log.Info("added remittance descriptor: " + descriptor);
                    }
                }
            }
        }

        /// <summary>
        /// Load ebanking contacts from global ddbac contacts object
        /// </summary>
        public static void LoadContacts()
        {
            var contacts = new BACContacts();
            contacts.Populate("");
            CurrentBacContacts = contacts;
            Log.Info("contacts were loaded from ddbac");
        }

        /// <summary>
        /// Saves the contacts to an xml string
        /// </summary>
        /// <returns>An xml string containing contact data as described in EBanking.xsd</returns>
        public static string GetContactsXml()
        {
            var xmlContent = string.Empty;

            // An empty contact list yields an empty string rather than an XML document.
            // LoadContacts must have run before this, so the list exists.
            if (CurrentBacContacts.Count == 0)
            {
                return xmlContent;
            }

            var xmlDocument = new XmlDocument();
            var contactDocument = new XmlDocument();
            var xmlFramework = "<?xml version=\"1.0\" encoding=\"utf-8\" ?><xml/>";
            xmlDocument.LoadXml(xmlFramework);
            foreach (BACContact contact in CurrentBacContacts)
            {
                contactDocument.LoadXml(contact.SaveToXml());
                var applicationNode = contactDocument.DocumentElement.SelectSingleNode("/Customer");
                if (applicationNode != null)
                {
                    xmlDocument.DocumentElement.AppendChild(xmlDocument.ImportNode(applicationNode, true));
                }
            }

            xmlContent = xmlDocument.OuterXml;

            return xmlContent;
        }

        /// <summary>
        /// Load ebanking contacts from xml
        /// </summary>
        public static void LoadContactsFromXml(string xml)
        {
            Log.Info("load contacts from xml:\n" + xml);
            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.LoadXml(xml);
            BACContacts contacts = new BACContacts();
            foreach (XmlNode customerNode in xmlDocument.SelectNodes("*/Customer"))
            {
                var contact = new BACContact();
                contact.LoadXml(customerNode.OuterXml);

                // Contacts that already exist in storage are updated and new ones are created, so
                // loading the same XML twice does not duplicate stored contacts.
                if (contact.IsPersistant())
                {
                    contact.Update();
                }
                else
                {
                    contact.Create();
                }

                contacts.Add(contact);
            }

            // The in-memory list is replaced by exactly the imported contacts.
            CurrentBacContacts = contacts;
            Log.Info("contacts were loaded from xml! new contacts:\n" + GetContactsXml().FormatXml());
        }

        /// <summary>
        /// Logs off the security medium
        /// </summary>
        public static void LogoffCurrentContact()
        {
            Log.Info("logoff current contact with name: " + CurrentBacContact?.Name);
            // reset properties
            CurrentBacContact = null;
            Iban = null;
            Bic = null;
            Currency = null;
            AccountNumber = null;
            AccountBlz = null;
            CountryCode = 0;
            BankName = null;
            ContactName = null;
            NeedsSynchronisation = false;
            BacAccountCount = 0;

            if (SecurityMedium != null)
            {
                SecurityMedium.Dispose();
                SecurityMedium = null;
            }

            //logoff remove sepa dectiptors
            SetDescriptors();
        }

        /// <summary>
        /// Removes all contacts. Use carefully! Please use also LogoffCurrentContact!
        /// </summary>
        public static void RemoveAllContacts()
        {
            // Logging off first clears the selection and the medium, so nothing still points at
            // contacts that are about to be deleted.
            LogoffCurrentContact();
            CurrentBacContacts.ForEach(contact =>
            {
                contact.Delete();
            });
            CurrentBacContacts.Clear();
            Log.Info("all contacts were cleared");
        }

        /// <summary>
        /// Get an xml containing account movements retrieved from the current fints account with the given time frame
        /// </summary>
        /// <param name="from">from date</param>
        /// <param name="to">to date</param>
        /// <returns>An xml contianing account movements according to schema in ebanking xsd</returns>
        public static ReturnString GetAccountMovements(DateTime from, DateTime to)
        {
            Log.Info($"get account movements from {from} to {to}");
            if (CurrentBacContact == null)
            {
                var noContactResult = new ReturnString
                {
                    Result = null,
                    ErrorType = ErrorLevel.Error,
                    Message = "Kein Bankingkontakt ausgewählt."
                };
                LogResult(noContactResult);
                return noContactResult;
            }

            if (SecurityMedium == null)
            {
                var notLoggedInResult = new ReturnString
                {
                    Result = null,
                    ErrorType = ErrorLevel.Error,
                    Message = "Nicht im Konto eingeloggt"
                };
                LogResult(notLoggedInResult);
                return notLoggedInResult;
            }
            try
            {
                // CAMT is preferred whenever the account offers it, unless the registry setting
                // forces MT940. After that come MT940 and then DKKKU, and the first one the bank
                // supports is the only one tried.
                if (IsCamtSupported(CurrentBacAccount) && !UseMt940ForAccountMovements)
                {
                    Log.Info("use CAMT for account movements");
                    // use CAMT hbci when supported (German Banking camt.053)
                    var statement = AccountMovements.GetAccountMovementsCamt(CurrentBacAccount, from, to, out var success, out var error);
                    if (success)
                    {
                        var result = AccountMovements.GetAccountMovementsXml(statement);
                        Log.Info("get account movements successfully. Xml created:\n" + result.FormatXml());
                        var successResult = new ReturnString
                        {
                            Result = result,
                            ErrorType = error != null ? ErrorLevel.Warn : ErrorLevel.None,
                            Message = error
                        };
                        LogResult(successResult);
                        return successResult;
                    }

                    var errorResult = new ReturnString
                    {
                        Result = null,
                        ErrorType = ErrorLevel.Error,
                        Message = error
                    };
                    LogResult(errorResult);
                    return errorResult;
                }

                // This branch is reached only when CAMT is not used, either because it is not
                // offered or because MT940 is forced.
                if (CurrentBacAccount.FindOptimalBPDSegment(DDBAC.Net.FinTS.AcctMvmtsSpecifiedPeriod.Parameter.HBCICode) != null)
                {
                    Log.Info("use MT940 for account movements");
                    var statement = AccountMovements.GetAccountMovements(CurrentBacAccount, from, to, out var success, out var error);
                    if (success)
                    {
                        var result = AccountMovements.GetAccountMovementsXml(statement);
                        Log.Info("get account movements successfully. Xml created:\n" + result.FormatXml());
                        var successResult = new ReturnString
                        {
                            Result = result,
                            ErrorType = error != null ? ErrorLevel.Warn : ErrorLevel.None,
                            Message = error
                        };
                        LogResult(successResult);
                        return successResult;
                    }

                    var errorResult = new ReturnString
                    {
                        Result = null,
                        ErrorType = ErrorLevel.Error,
                        Message = error
                    };
                    LogResult(errorResult);
                    return errorResult;
                }

                if (CurrentBacAccount.FindOptimalBPDSegment(DDBAC.Net.FinTS.DKKKU.Parameter.HBCICode) != null)
                {
                    Log.Info("use DKKKU for account movements");
                    var statement = AccountMovements.GetAccountMovementsDKKKU(CurrentBacAccount, from, to, out var success, out var error);
                    if (success)
                    {
                        var result = AccountMovements.GetAccountMovementsXml(statement);
                        Log.Info("get account movements successfully. Xml created:\n" + result.FormatXml());

                        var successResult = new ReturnString
                        {
                            Result = result,
                            ErrorType = error != null ? ErrorLevel.Warn : ErrorLevel.None,
                            Message = error
                        };
                        LogResult(successResult);
                        return successResult;
                    }

                    var errorResult = new ReturnString
                    {
                        Result = null,
                        ErrorType = ErrorLevel.Error,
                        Message = error
                    };
                    LogResult(errorResult);
                    return errorResult;
                }

                // This is reached when the bank parameter data offers none of the three statement
                // methods for the account.
                var noMethodResult = new ReturnString
                {
                    Result = null,
                    ErrorType = ErrorLevel.Error,
                    Message = "Es wurde kein unterstütztes Verfahren zur Umsatzabholung gefunden"
                };
                LogResult(noMethodResult);
                return noMethodResult;
            }
            catch (Exception e)
            {
                Log.Error(e, "get account movements ended with exception");
                var exceptionResult = new ReturnString
                {
                    Result = null,
                    ErrorType = ErrorLevel.Error,
                    Message = e.Message
                };
                LogResult(exceptionResult);
                return exceptionResult;
            }
        }

        /// <summary>
        /// Check if account information for future business transactions is supported
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        private static bool IsCamtSupported(BACAccount account)
        {
            // Only the presence of the transaction type in the account's available transactions
            // counts. The bank parameter segment is not consulted here.
            return account.AvailableTransactions.Any(transaction => transaction.Type.Equals("HKCAZ"));
        }

        /// <summary>
        /// Combined, load contact from <paramref name="iban"/> and setup all important class variables
        /// </summary>
        /// <param name="iban">used for contact and account search</param>
        /// <returns>True if contact was found and set; otherwise false</returns>
        public static bool LoadContactByIban(string iban)
        {
            Iban = null;
            foreach (BACContact contact in CurrentBacContacts)
            {
                // The inner break only leaves the account loop, so the outer loop stops through
                // this check. The first matching contact and account win.
                if (Iban != null)
                {
                    break;
                }

                // Unsynchronised contacts and contacts without bank parameter data are never
                // selected.
                if (contact.NeedSynchronisation())
                {
                    continue;
                }

                if (contact.BankData.Segments.Find("HIBPA") == null)
                {
                    continue;
                }

                foreach (BACAccount bacAccount in contact.Accounts.Cast<BACAccount>().Where(bacAccount => bacAccount.IBAN == iban))
                {
                    CurrentBacContact = contact;
                    CountryCode = CurrentBacContact.CountryCode;
                    BankName = CurrentBacContact.GetField("BankName");
                    ContactName = CurrentBacContact.Name;
                    NeedsSynchronisation = false;
                    CurrentBacAccount = bacAccount;
                    Bic = CurrentBacAccount.BIC;
                    Currency = CurrentBacAccount.Currency;
                    AccountNumber = CurrentBacAccount.AccountNumber;
                    AccountBlz = CurrentBacAccount.BankCode;
                    Iban = iban;
                    break;
                }
            }

            return Iban != null;
        }

        /// <summary>
        /// Combined, load contact from <paramref name="accountBlz"/> and <paramref name="accountNumber"/> and setup all important class variables
        /// </summary>
        /// <param name="accountBlz">used for contact and account search</param>
        /// <param name="accountNumber">used for contact and account search</param>
        /// <returns>True if contact was found and set; otherwise false</returns>
        public static bool LoadContactByAccount(string accountBlz, string accountNumber)
        {
            return LoadContactByAccount(accountBlz, accountNumber, null, null, null);
        }

        /// <summary>
        /// Combined, load contact from <paramref name="accountBlz"/> and <paramref name="accountNumber"/> and setup all important class variables
        /// </summary>
        /// <param name="accountBlz">used for contact and account search</param>
        /// <param name="accountNumber">used for contact and account search</param>
        /// <param name="currency">optional currency parameter</param>
        /// <param name="accountName">optional account name parameter</param>
        /// <param name="userId">optional user id parameter</param>
        /// <returns>True if contact was found and set; otherwise false</returns>
        public static bool LoadContactByAccount(string accountBlz, string accountNumber, string currency, string accountName, string userId)
        {
            AccountNumber = null;
            AccountBlz = null;
            foreach (BACContact contact in CurrentBacContacts)
            {
                // AccountNumber doubles as the found flag. It was reset above so that a previous
                // selection cannot end the search early.
                if (AccountNumber != null)
                {
                    break;
                }

                if (contact.NeedSynchronisation())
                {
                    continue;
                }

                if (contact.BankData.Segments.Find("HIBPA") == null)
                {
                    continue;
                }

                foreach (BACAccount bacAccount in contact.Accounts.Cast<BACAccount>()
                             .Where(bacAccount => bacAccount.AccountNumber == accountNumber && bacAccount.BankCode == accountBlz))
                {
                    // The optional filters apply only when they are non-empty. Null and empty both
                    // mean "any".
                    if (!string.IsNullOrEmpty(userId) && contact.UserID != userId)
                    {
                        continue;
                    }

                    if (!string.IsNullOrEmpty(currency) && bacAccount.Currency != currency)
                    {
                        continue;
                    }

                    if (!string.IsNullOrEmpty(accountName) && bacAccount.AcctName != accountName)
                    {
                        continue;
                    }

                    CurrentBacContact = contact;
                    CountryCode = CurrentBacContact.CountryCode;
                    BankName = CurrentBacContact.GetField("BankName");
                    ContactName = CurrentBacContact.Name;
                    NeedsSynchronisation = false;
                    CurrentBacAccount = bacAccount;
                    Bic = CurrentBacAccount.BIC;
                    Currency = CurrentBacAccount.Currency;
                    Iban = CurrentBacAccount.IBAN;
                    AccountNumber = accountNumber;
                    AccountBlz = accountBlz;
                    break;
                }
            }

            return AccountNumber != null;
        }

        /// <summary>
        /// Search contact without setting an current ebanking contact or an current account
        /// </summary>
        /// <param name="accountBlz">BankCode of the contact</param>
        /// <param name="accountNumber">accountNumber of the contact</param>
        /// <param name="currency">currency of the contact</param>
        /// <param name="accountName">accountName of the contact</param>
        /// <param name="userId">userId of the contact</param>
        /// <returns>the first BACContact which fulfills the passed search parameters. If no contact was found, return null</returns>
        public static BACContact FindContactByAccount(string accountBlz, string accountNumber, string currency = null, string accountName = null, string userId = null)
        {
            // Unlike LoadContactByAccount, this does not require bank parameter data, and it sets
            // no selection state.
            foreach (BACContact contact in CurrentBacContacts)
            {
                if (contact.NeedSynchronisation())
                {
                    continue;
                }
                foreach (BACAccount bacAccount in contact.Accounts.Cast<BACAccount>()
                             .Where(bacAccount => bacAccount.AccountNumber == accountNumber && bacAccount.BankCode == accountBlz))
                {
                    if (!string.IsNullOrEmpty(userId) && contact.UserID != userId)
                    {
                        continue;
                    }

                    if (!string.IsNullOrEmpty(currency) && bacAccount.Currency != currency)
                    {
                        continue;
                    }

                    if (!string.IsNullOrEmpty(accountName) && bacAccount.AcctName != accountName)
                    {
                        continue;
                    }
                    return contact;
                }
            }

            return null;
        }

        /// <summary>
        /// deletes the account with the given bankcode and account number
        /// </summary>
        /// <param name="accountBlz">BankCode of the contact</param>
        /// <param name="accountNumber">accountNumber of the contact</param>
        /// <returns></returns>
        public static void DeleteAccount(string accountBlz, string accountNumber)
        {
            // Only the first account that matches bank code and number is deleted, even if several
            // contacts hold it.
            var accountToBeDeleted = CurrentBacContacts.SelectMany(contact => contact.Accounts).FirstOrDefault(a => a.AccountNumber == accountNumber && a.BankCode == accountBlz);
            var owningContact = accountToBeDeleted?.Contact;
            if (owningContact != null && accountToBeDeleted != null)
            {
                // An account is removed from its contact. When it is the contact's last account,
                // the whole contact is deleted instead of saved.
                if (owningContact.Accounts.Count != 1)
                {
                    owningContact.RemoveAccount(accountToBeDeleted);

                    BACBanking.ContactDataProvider.Save(owningContact);

                    Log.Trace("account was deleted (KNR: " + accountToBeDeleted.AccountNumber + ", BLZ: " + accountToBeDeleted.BankCode + ")");

                    return;
                }

                owningContact.RemoveAccount(accountToBeDeleted);

                BACBanking.ContactDataProvider.Delete(owningContact);

                Log.Trace("account was deleted (KNR: " + accountToBeDeleted.AccountNumber + ", BLZ: " + accountToBeDeleted.BankCode + ")");
                Log.Trace("contact was also deleted, because it was his only account (KNR: " + owningContact.Name + ")");
            }
        }

        /// <summary>
        /// Sends a single sepa remittance to the beneficiary described in the transaction
        /// </summary>
        /// <remarks>The transaction volume is in cent, e.g. "2000" is 20,00 €</remarks>
        /// <param name="transaction">The transaction object to be submitted.</param>
        /// <param name="instantRemittance">True, when the remmitance is an instant remittance</param>
        /// <returns></returns>
        public static ReturnBool SubmitSepaRemitt(TRANSACTION transaction, bool instantRemittance)
        {
            Log.Info("sepa remittance received as class:\n " + JsonConvert.SerializeObject(transaction, Newtonsoft.Json.Formatting.Indented));

            // The transfer counts as undated only when year, month and day are all empty. If any
            // single part is set, the postdated path is taken.
            if (string.IsNullOrEmpty(transaction.DATE_OF_EXECUTING.DATE.YEAR) &&
                string.IsNullOrEmpty(transaction.DATE_OF_EXECUTING.DATE.MONTH) &&
                string.IsNullOrEmpty(transaction.DATE_OF_EXECUTING.DATE.DAY))
            {
                Log.Info("send not dated single remittance");

                SepaRemittance.SubmitSepaRemittance(CurrentBacAccount, transaction, instantRemittance, out var success, out var errorMessage);

                // An error message alongside success turns the result into a warning. Without a
                // message, failure is an error with no text.
                var resultNoDate = string.IsNullOrEmpty(errorMessage)
                    ? new ReturnBool
                    {
                        Success = success,
                        ErrorType = success ? ErrorLevel.None : ErrorLevel.Error,
                    }
                    : new ReturnBool
                    {
                        Success = success,
                        ErrorType = success ? ErrorLevel.Warn : ErrorLevel.Error,
                        Message = errorMessage
                    };
                LogResult(resultNoDate);
                return resultNoDate;
            }

            Log.Info("send postdated single remittance");
            SepaRemittance.SubmitPostdatedSepaRemittance(CurrentBacAccount, transaction, instantRemittance, out var successDated, out var errorMessageDated);

            var resultDated = string.IsNullOrEmpty(errorMessageDated)
                ? new ReturnBool
                {
                    Success = successDated,
                    ErrorType = successDated ? ErrorLevel.None : ErrorLevel.Error,
                }
                : new ReturnBool
                {
                    Success = successDated,
                    ErrorType = successDated ? ErrorLevel.Warn : ErrorLevel.Error,
                    Message = errorMessageDated
                };
            LogResult(resultDated);
            return resultDated;
        }

        /// <summary>
        /// Sends a single sepa remittance to the beneficiary described in the xml
        /// </summary>
        /// <remarks>The transaction volume is in cent, e.g. "2000" is 20,00 €</remarks>
        /// <param name="xmlTransaction">Xml containing the transaction object as described in EBanking.xsd to be submitted</param>
        /// <param name="instantRemittance">True, if the remmitance is an instant remittance</param>
        /// <returns></returns>
        public static ReturnBool SubmitSepaRemitt(string xmlTransaction, bool instantRemittance)
        {
            Log.Info("sepa remittance xml received:\n " + xmlTransaction.FormatXml());
            // The input may come either bare or wrapped in TRANSACTIONS with exactly one element,
            // because it is deserialized as a single TRANSACTION.
            xmlTransaction = RemoveTransactionsTag(xmlTransaction);
            return SubmitSepaRemitt(DeserializeFromXml<TRANSACTION>(xmlTransaction), instantRemittance);
        }

        /// <summary>
        /// Remove the transactions tag from the xml. Multiremittance can also be send from the TRANSACTION node.
        /// </summary>
        /// <param name="xmlTransaction"></param>
        /// <returns></returns>
        internal static string RemoveTransactionsTag(string xmlTransaction)
        {
            var doc = new XmlDocument();
            doc.LoadXml(xmlTransaction);
            var transactionParentNodeList = doc.SelectNodes("/TRANSACTIONS");
            // The TRANSACTIONS wrapper is removed only when it is the root and holds exactly one
            // TRANSACTION. Anything else is returned unchanged, and deserializing it as a single
            // TRANSACTION then depends on the root element.
            if (transactionParentNodeList is { Count: 1 })
            {
                var transactionNodes = transactionParentNodeList[0].SelectNodes("TRANSACTION");
                if (transactionNodes is { Count: 1 })
                {
                    Log.Trace("single remittance was found in <TRANSACTIONS> tag");
                    var parentNode = transactionParentNodeList[0].ParentNode;
                    parentNode.RemoveChild(transactionParentNodeList[0]);
                    // The TRANSACTION node is cloned and becomes the new root in place of the
                    // wrapper.
                    parentNode.AppendChild(transactionNodes[0].Clone());
                }
            }
            return doc.OuterXml;
        }

        /// <summary>
        /// Sends a multi sepa remittance to the beneficiaries described in the transaction container<br />
        /// Please be sure, that the schema between <![CDATA[<pain.001.003.03>]]> till <![CDATA[</pain.001.003.03>]]> is valid.
        /// </summary>
        /// <remarks>The transaction volume is in cent, e.g. "2000" is 20,00 €</remarks>
        /// <param name="transactions">Container for sepa remittance transactions.</param>
        /// <param name="singleBooking">when true, the multiremittance will arrive individually in the account statement, otherwise collective</param>
        /// <param name="instantRemittance">True, if the remmitance is an instant remittance</param>
        /// <returns></returns>
        public static ReturnBool SubmitSepaMultRemitt(TRANSACTIONS transactions, bool singleBooking, bool instantRemittance)
        {
            Log.Info($"sepa multi remittance received as class (singleBooking: {singleBooking}, instantRemittance: {instantRemittance}):\n " + JsonConvert.SerializeObject(transactions, Newtonsoft.Json.Formatting.Indented));

            // Only the first transaction's date decides between the dated and the undated path for
            // the whole batch. An empty TRANSACTION array throws here.
            if (string.IsNullOrEmpty(transactions.TRANSACTION[0].DATE_OF_EXECUTING.DATE.YEAR) &&
                string.IsNullOrEmpty(transactions.TRANSACTION[0].DATE_OF_EXECUTING.DATE.MONTH) &&
                string.IsNullOrEmpty(transactions.TRANSACTION[0].DATE_OF_EXECUTING.DATE.DAY))
            {
                Log.Info("send not dated multi remittance");
                SepaMultiRemittance.SubmitSepaRemittance(CurrentBacAccount, transactions, singleBooking, instantRemittance, out var success, out var errorMessage);

                var resultNoDate = string.IsNullOrEmpty(errorMessage)
                    ? new ReturnBool
                    {
                        Success = success,
                        ErrorType = success ? ErrorLevel.None : ErrorLevel.Error,
                    }
                    : new ReturnBool
                    {
                        Success = success,
                        ErrorType = success ? ErrorLevel.Warn : ErrorLevel.Error,
                        Message = errorMessage
                    };
                LogResult(resultNoDate);
                return resultNoDate;
            }

            Log.Info("send postdated multi remittance");
            SepaMultiRemittance.SubmitPostdatedSepaRemittance(CurrentBacAccount, transactions, singleBooking, instantRemittance, out var successDated, out var errorMessageDated);

            var resultDated = string.IsNullOrEmpty(errorMessageDated)
                ? new ReturnBool
                {
                    Success = successDated,
                    ErrorType = successDated ? ErrorLevel.None : ErrorLevel.Error,
                }
                : new ReturnBool
                {
                    Success = successDated,
                    ErrorType = successDated ? ErrorLevel.Warn : ErrorLevel.Error,
                    Message = errorMessageDated
                };
            LogResult(resultDated);
            return resultDated;
        }

        /// <summary>
        /// Sends a multi sepa remittance to the beneficiaries described in the xml container<br />
        /// Please be sure, that the schema between <![CDATA[<pain.001.003.03>]]> till <![CDATA[</pain.001.003.03>]]> is valid.
        /// </summary>
        /// <remarks>The transaction volume is in cent, e.g. "2000" is 20,00 €</remarks>
        /// <param name="xmlTransactions">The xml containing the container for sepa remittance transactions as described in EBanking.xsd to be submitted.</param>
        /// <param name="singleBooking">when true, the multiremittance will arrive individually in the account statement, otherwise collective</param>
        /// <param name="instantRemittance">True, if the remmitance is an instant remittance</param>
        /// <returns></returns>
        public static ReturnBool SubmitSepaMultRemitt(string xmlTransactions, bool singleBooking, bool instantRemittance)
        {
            Log.Info($"sepa multi remittance xml received (singleBooking: {singleBooking}):\n {xmlTransactions.FormatXml()}");
            return SubmitSepaMultRemitt(DeserializeFromXml<TRANSACTIONS>(xmlTransactions), singleBooking, instantRemittance);
        }

        private static ReturnBool SubmitSingleSepaDebits(SEPADEBITSSEPADEBIT sepadebits)
        {
            Log.Info("single sepa debit received as class:\n " + JsonConvert.SerializeObject(sepadebits, Newtonsoft.Json.Formatting.Indented));

            SepaDebit.SubmitSingleSepaDebit(CurrentBacAccount, sepadebits, out var success, out var errorMessage);

            var result = string.IsNullOrEmpty(errorMessage)
                ? new ReturnBool
                {
                    Success = success,
                    ErrorType = success ? ErrorLevel.None : ErrorLevel.Error,
                }
                : new ReturnBool
                {
                    Success = success,
                    ErrorType = success ? ErrorLevel.Warn : ErrorLevel.Error,
                    Message = errorMessage
                };
            LogResult(result);
            return result;
        }

        /// <summary>
        /// Submit one or more sepa debits to the client i.e. a single or a multi debit
        /// </summary>
        /// <param name="sepadebits">collection of sepa debit objects including the corresponding debit sender</param>
        /// <param name="singleBooking">a single (true) or group booking (false) for multiple sepa debits </param>
        /// <returns></returns>
        public static ReturnBool SubmitSepaDebits(SEPADEBITS sepadebits, bool singleBooking)
        {
            Log.Info($"multiple sepa debits received as class (singleBooking: {singleBooking}):\n " + JsonConvert.SerializeObject(sepadebits, Newtonsoft.Json.Formatting.Indented));

            SepaDebit.SubmitSepaDebit(CurrentBacAccount, sepadebits, singleBooking, out var success, out var errorMessage);

            var result = string.IsNullOrEmpty(errorMessage)
                ? new ReturnBool
                {
                    Success = success,
                    ErrorType = success ? ErrorLevel.None : ErrorLevel.Error,
                }
                : new ReturnBool
                {
                    Success = success,
                    ErrorType = success ? ErrorLevel.Warn : ErrorLevel.Error,
                    Message = errorMessage
                };
            LogResult(result);
            return result;
        }

        /// <summary>
        /// Submit one or more sepa debits to the client i.e. a single or a multi debit
        /// </summary>
        /// <param name="xmlDebits">xml containing a collection of sepa debit objects as described in EBanking.xsd including the corresponding debit sender</param>
        /// <param name="singleBooking">a single (true) or group booking (false) for multiple sepa debits </param>
        /// <returns></returns>
        public static ReturnBool SubmitSepaDebits(string xmlDebits, bool singleBooking)
        {
            Log.Info($"sepa debits xml received (singleBooking: {singleBooking}):\n {xmlDebits.FormatXml()}");

            // This is a plain prefix test, so leading whitespace or an XML declaration makes even
            // a full SEPADEBITS document get wrapped again.
            if (!xmlDebits.StartsWith("<SEPADEBITS"))
            {
                Log.Info("single debit found. Add Tag for deserialization");
                // for a single debit, add tag to match deserialization type
                return SubmitSingleSepaDebits(DeserializeFromXml<SEPADEBITS>("<SEPADEBITS>" + xmlDebits + "</SEPADEBITS>").SEPADEBIT.First());
            }

            return SubmitSepaDebits(DeserializeFromXml<SEPADEBITS>(xmlDebits), singleBooking);
        }

        /// <summary>
        /// Ordered standing orders from account
        /// </summary>
        /// <returns>An xml containing standing orders according to schema in ebanking xsd</returns>
        public static ReturnString GetStandingOrders()
        {
            if (CurrentBacContact == null)
            {
                var noContactResult = new ReturnString
                {
                    Result = null,
                    ErrorType = ErrorLevel.Error,
                    Message = "Kein Bankingkontakt ausgewählt."
                };
                LogResult(noContactResult);
                return noContactResult;
            }

            if (SecurityMedium == null)
            {
                var notLoggedInResult = new ReturnString
                {
                    Result = null,
                    ErrorType = ErrorLevel.Error,
                    Message = "Nicht im Konto eingeloggt"
                };
                LogResult(notLoggedInResult);
                return notLoggedInResult;
            }

            try
            {
                Log.Info("get standing orders started");
                var standingOrders = StandingOrder.GetStandingOrders(CurrentBacAccount, out var success, out var error);
                if (success)
                {
                    var result = StandingOrder.GetStandingOrdersXml(standingOrders);
                    var successResult = new ReturnString
                    {
                        Result = result,
                        ErrorType = error != null ? ErrorLevel.Warn : ErrorLevel.None,
                        Message = error
                    };
                    LogResult(successResult);
                    return successResult;
                }

                var errorResult = new ReturnString
                {
                    Result = null,
                    ErrorType = ErrorLevel.Error,
                    Message = error
                };
                LogResult(errorResult);
                return errorResult;
            }
            catch (Exception e)
            {
                var exceptionResult = new ReturnString
                {
                    Result = null,
                    ErrorType = ErrorLevel.Error,
                    Message = e.Message
                };
                LogResult(exceptionResult);
                return exceptionResult;
            }
        }

        /// <summary>
        /// Submit one or more orders at once
        /// </summary>
        /// <param name="standingOrders">To be submitted orders</param>
        /// <returns></returns>
        public static ReturnBool SubmitStandingOrders(STANDING_ORDERS standingOrders)
        {
            Log.Info("standing orders received as class:\n " + JsonConvert.SerializeObject(standingOrders, Newtonsoft.Json.Formatting.Indented));

            StandingOrder.SubmitSepaOrders(CurrentBacAccount, standingOrders, out var success, out var errorMessage);

            var result = string.IsNullOrEmpty(errorMessage)
                ? new ReturnBool
                {
                    Success = success,
                    ErrorType = success ? ErrorLevel.None : ErrorLevel.Error,
                }
                : new ReturnBool
                {
                    Success = success,
                    ErrorType = success ? ErrorLevel.Warn : ErrorLevel.Error,
                    Message = errorMessage
                };
            LogResult(result);
            return result;
        }

        /// <summary>
        /// Submit one or more orders at once 
        /// </summary>
        /// <param name="xmlstandingOrders">Xml conatining to be submitted standing orders as described in EBanking.xsd</param>
        /// <returns></returns>
        public static ReturnBool SubmitStandingOrders(string xmlstandingOrders)
        {
            Log.Info("sepa standing orders xml received:\n " + xmlstandingOrders.FormatXml());
            // Input that does not start exactly with the STANDING_ORDERS tag is wrapped. An
            // attribute on that tag or leading whitespace also leads to wrapping.
            if (!xmlstandingOrders.StartsWith("<STANDING_ORDERS>"))
            {
                xmlstandingOrders = "<STANDING_ORDERS>" + xmlstandingOrders + "</STANDING_ORDERS>";
                Log.Info("wrap in <STANDING_ORDERS> Tag");
            }

            return SubmitStandingOrders(DeserializeFromXml<STANDING_ORDERS>(xmlstandingOrders));
        }

        /// <summary>
        /// Return true, when HBCI-Version >= 300 for contact
        /// </summary>
        /// <returns></returns>
        public static ReturnBool CheckHbciVersion()
        {
            Log.Info("check HBCI Version started");
            if (CurrentBacContact == null)
            {
                var result = new ReturnBool
                {
                    Success = false,
                    ErrorType = ErrorLevel.Error,
                    Message = "Kein Bankingkontakt ausgewählt."
                };
                LogResult(result);
                return result;
            }

            var contactHbciVersion = CurrentBacContact.HBCIVersion;
            Log.Info($"hbci version contact: {contactHbciVersion}");
            var bankHbciVersion = GetMaximalSupportedHbciVersionFromBank();
            Log.Info($"hbci version bank: {bankHbciVersion}");
            var contactName = CurrentBacContact.Name;

            // The check fails only when the bank offers a newer version than the contact uses. An
            // equal or older bank version counts as success.
            if (bankHbciVersion > contactHbciVersion)
            {
                var result = new ReturnBool
                {
                    Success = false,
                    ErrorType = ErrorLevel.Error,
                    Message = $"Sie verwenden die HBCI-Version {contactHbciVersion}, Ihre Bank ({contactName}) bietet aber bereits die Version {bankHbciVersion} an! Es wird empfohlen auf diese HBCI-Version umzusteigen."
                };
                LogResult(result);
                return result;
            }

            {
                var result = new ReturnBool
                {
                    Success = true,
                    ErrorType = ErrorLevel.Info,
                    Message = "Es wird die neueste unterstützte HBCI-Version benutzt"
                };
                LogResult(result);
                return result;
            }
        }

        /// <summary>
        /// Find the maximum supported HBCI Version from the banks segments.
        /// </summary>
        /// <returns></returns>
        private static int GetMaximalSupportedHbciVersionFromBank()
        {
            var supportedVersions = new List<int>();
            var i = 1;
            // Repetitions of data element 7 in the bank parameter segment are read with a rising
            // index until the indexer returns null. Max throws on an empty list, so at least one
            // repetition must be present.
            var hbciVersion = CurrentBacContact.BankData.HIBPA[7, i];
            while (hbciVersion != null)
            {
                supportedVersions.Add((int)hbciVersion);
                // The index is pre-incremented, so the loop reads repetitions 1, 2, 3 and so on
                // and stops at the first missing one.
                hbciVersion = CurrentBacContact.BankData.HIBPA[7, ++i];
            }

            // Only the highest version counts. For example, repetitions 220, 300 and 300 give 300.
            return supportedVersions.Max();
        }

        /// <summary>
        /// Check execution date for <paramref name="segmentName"/> using <paramref name="executingDate"/>
        /// </summary>
        /// <param name="segmentName">must be a segment out of account movement segments or product available segments</param>
        /// <param name="executingDate">execution date to check</param>
        /// <returns>True, when execution date is between <![CDATA[<Vorausdatum_min>]]> and <![CDATA[<Vorausdatum_max>]]>. Otherwise false</returns>
        public static ReturnBool CheckExecutionDateTransaction(string segmentName, DateTime executingDate)
        {
            Log.Info($"check execution date (segmentName: {segmentName},  executingDate: {executingDate})");
            if (CurrentBacContact == null)
            {
                var result = new ReturnBool
                {
                    Success = false,
                    ErrorType = ErrorLevel.Error,
                    Message = "Kein Bankingkontakt ausgewählt."
                };
                LogResult(result);
                return result;
            }

            // The segment name must match a segment in the contact's bank data.
            var segment = CurrentBacContact.BankData.Segments.Find(segmentName);
            if (segment == null)
            {
                var result = new ReturnBool
                {
                    Success = false,
                    ErrorType = ErrorLevel.Error,
                    Message = $"Segment '{segmentName}' nicht gefunden"
                };
                LogResult(result);
                return result;
            }
            // Data element group 5 holds the lead times in bank workdays: element 1 is the minimum
            // and element 2 is the maximum.
            var minVorlaufDays = (int)segment[5, 1]; // Vorausfrist_min, data element
            var maxVorlaufDays = (int)segment[5, 2]; // Vorausfrist_max, data element
            Log.Info($"maxVorlaufDays: {maxVorlaufDays}");
            Log.Info($"minVorlaufDays: {minVorlaufDays}");
            // The limits are counted from today's date at midnight. The execution date is compared
            // including its time of day, so a time later than midnight on the max day already
            // exceeds the limit.
            var today = DateTime.Now.Date;
            // For example, with a maximum of 30, any date after the thirtieth bank workday from
            // today is rejected.
            var maxDate = today.AddWorkdays(maxVorlaufDays);
            Log.Info($"max Day (now + {maxVorlaufDays} workdays): {maxDate}");
            // The maximum is checked before the minimum, so a date that breaks both limits is
            // reported as exceeding the maximum.
            if (DateTime.Compare(executingDate, maxDate) > 0)
            {
                var result = new ReturnBool
                {
                    Success = false,
                    ErrorType = ErrorLevel.Error,
                    Message = $"Fehler: Ausführungsdatum {executingDate:dd.MM.yyyy} ungültig. Max. Vorlaufzeit von {maxVorlaufDays} Bankarbeitstagen überschritten"
                };
                LogResult(result);
                return result;
            }

            var minDate = today.AddWorkdays(minVorlaufDays);
            Log.Info($"min Day (now + {minVorlaufDays} workdays): {minDate}");
            if (DateTime.Compare(executingDate, minDate) < 0)
            {
                var result = new ReturnBool
                {
                    Success = false,
                    ErrorType = ErrorLevel.Error,
                    Message = $"Fehler: Ausführungsdatum {executingDate:dd.MM.yyyy} ungültig. Min. Vorlaufzeit von {minVorlaufDays} Bankarbeitstagen unterschritten"
                };
                LogResult(result);
                return result;
            }

            {
                var result = new ReturnBool
                {
                    Success = true,
                    ErrorType = ErrorLevel.Info,
                    Message = "Das Ausführungsdatum ist innerhalb der vorgegebenen Grenzen"
                };
                LogResult(result);
                return result;
            }
        }

        /// <summary>
        /// Check execution date for <paramref name="segmentName"/> with <paramref name="sequenceName"/> using for<paramref name="executingDate"/>
        /// </summary>
        /// <param name="segmentName">must only be a segment for sepa debit</param>
        /// <param name="sequenceName">Is an optional parameter, which can contain the values "OOFF" for single debit or "FRST" for first debit of several ones. </param>
        /// <param name="executingDate">execution date to check</param>
        /// <returns>True, when execution date is between <![CDATA[<Vorausdatum_min>]]> and <![CDATA[<Vorausdatum_max>]]>. Otherwise false</returns>
        public static ReturnBool CheckExecutionDateSepaDebit(string segmentName, string sequenceName, DateTime executingDate)
        {
            Log.Info($"check execution date for sepa debit started (segmentName: {segmentName}, sequenceName: {sequenceName}, executingDate: {executingDate})");
            if (CurrentBacContact == null)
            {
                var result = new ReturnBool
                {
                    Success = false,
                    ErrorType = ErrorLevel.Error,
                    Message = "Kein Bankingkontakt ausgewählt."
                };
                LogResult(result);
                return result;
            }

            var segment = CurrentBacContact.BankData.Segments.Find(segmentName);
            if (segment == null)
            {
                var result = new ReturnBool
                {
                    Success = false,
                    ErrorType = ErrorLevel.Error,
                    Message = $"Segment '{segmentName}' nicht gefunden"
                };
                LogResult(result);
                return result;
            }
            int minVorlaufDays = 0;
            int maxVorlaufDays = 0;
            // The position of the lead times depends on the segment version. Versions other than 1
            // and 2 keep both limits at 0, which allows only dates up to today's limit.
            switch (segment.Version)
            {
                case 1:
                    // In version 1, first ("FRST") and one-off ("OOFF") debits have their own pair
                    // of limits in elements 3 and 4. Every other sequence, including null, uses
                    // elements 1 and 2.
                    if (sequenceName is "FRST" or "OOFF")
                    {
                        minVorlaufDays = (int)segment[5, 3];
                        maxVorlaufDays = (int)segment[5, 4];
                    }
                    else
                    {
                        minVorlaufDays = (int)segment[5, 1];
                        maxVorlaufDays = (int)segment[5, 2];
                    }
                    break;
                case 2:
                    // In version 2 the limits are text values that are parsed per sequence. The
                    // two listed segment names select the older encoding in the helper.
                    var oldSegment = segmentName is ("HIDMES2" or "HIDSES2");
                    minVorlaufDays = EBankingHelper.GetMinDirectDebitDaysOfSegmentV2((string)segment[5, 1], sequenceName, oldSegment);
                    maxVorlaufDays = EBankingHelper.GetMaxDirectDebitDaysOfSegmentV2((string)segment[5, 2], sequenceName, oldSegment);
                    break;
            }

            Log.Info($"maxVorlaufDays: {maxVorlaufDays}");
            Log.Info($"minVorlaufDays: {minVorlaufDays}");
            var today = DateTime.Now.Date;
            var maxDate = today.AddWorkdays(maxVorlaufDays);
            Log.Info($"max Day (now + {maxVorlaufDays} workdays): {maxDate}");
            if (DateTime.Compare(executingDate, maxDate) > 0)
            {
                var result = new ReturnBool
                {
                    Success = false,
                    ErrorType = ErrorLevel.Error,
                    Message = $"Fehler: Ausführungsdatum {executingDate:dd.MM.yyyy} ungültig. Max. Vorlaufzeit von {maxVorlaufDays} Bankarbeitstagen überschritten"
                };
                LogResult(result);
                return result;
            }

            var minDate = today.AddWorkdays(minVorlaufDays);
            Log.Info($"min Day (now + {minVorlaufDays} workdays): {minDate}");
            if (DateTime.Compare(executingDate, minDate) < 0)
            {
                var result = new ReturnBool
                {
                    Success = false,
                    ErrorType = ErrorLevel.Error,
                    Message = $"Fehler: Ausführungsdatum {executingDate:dd.MM.yyyy} ungültig. Min. Vorlaufzeit von {minVorlaufDays} Bankarbeitstagen unterschritten"
                };
                LogResult(result);
                return result;
            }

            {
                var result = new ReturnBool
                {
                    Success = true,
                    ErrorType = ErrorLevel.Info,
                    Message = "Das Ausführungsdatum ist innerhalb der vorgegebenen Grenzen"
                };
                LogResult(result);
                return result;
            }
        }

        /// <summary>
        /// Is the transaction available for the current bank account?
        /// Use <paramref name="segmentName"/> for infos about the transaction and sub element description.
        /// </summary>
        /// <param name="segmentName">must be a segment out of account movement segments, sepa remittance segments, sepa standing order segments or product available segments: e.g.: <paramref name="segmentName"/>=HKKAZ</param>
        /// <returns></returns>
        public static ReturnBool HasSegment(string segmentName)
        {
            Log.Info($"HasSegment started (segmentName: {segmentName}");
            if (CurrentBacContact == null)
            {
                var result = new ReturnBool
                {
                    Success = false,
                    ErrorType = ErrorLevel.Error,
                    Message = "Kein Bankingkontakt ausgewählt."
                };
                LogResult(result);
                return result;
            }

            // Only the account-specific segment lookup decides the result. A failed lookup is
            // reported as an Info result with Success set to false.
            var bacSegment = CurrentBacAccount.FindOptimalBPDSegment(segmentName);
            {
                var result = new ReturnBool
                {
                    Success = bacSegment != null,
                    ErrorType = ErrorLevel.Info,
                    Message = string.Empty
                };
                LogResult(result);
                return result;
            }
        }

        /// <summary>
        /// find and read an data element from passed segment by its <paramref name="degIndex"/> and <paramref name="deIndex"/>
        /// </summary>
        /// <param name="segmentName">must be a segment out of account movement segments, sepa remittance segments, sepa standing order segments or product available segments: e.g.: <paramref name="segmentName"/>=HKKAZ</param>
        /// <param name="degIndex">position of data element group</param>
        /// <param name="deIndex">position of data element in data element group</param>
        /// <returns>the value or null if element was not found</returns>
        public static ReturnString GetValueFromSegment(string segmentName, int degIndex, int deIndex)
        {
            Log.Info($"GetValueFromSegment started (segmentName: {segmentName}, degIndex: {degIndex}, deIndex: {deIndex})");
            if (CurrentBacContact == null)
            {
                var result = new ReturnString
                {
                    ErrorType = ErrorLevel.Error,
                    Message = "Kein Bankingkontakt ausgewählt."
                };
                LogResult(result);
                return result;
            }

            var bacSegment = CurrentBacAccount.FindOptimalBPDSegment(segmentName);
            if (bacSegment == null)
            {
                var message = "Segment '" + segmentName + "' nicht gefunden";
                // A segment name can match at most one feature, and several matches throw.
                var feature = HbciFeature.All.SingleOrDefault(feat => feat.BankSegment.Equals(segmentName));
                if (feature != null)
                {
                    message += "\nIhr ausgewähltes Konto unterstützt den Vorgang '" + feature.Title + "' nicht";
                }

                var noResult = new ReturnString
                {
                    Result = null,
                    ErrorType = ErrorLevel.Error,
                    Message = message
                };
                LogResult(noResult);
                return noResult;
            }
            string elementValue;
            try
            {
                // A missing element makes ToString on null throw, and that case is reported
                // through the catch like an out-of-range index.
                elementValue = bacSegment[degIndex, deIndex].ToString();
            }
            catch (Exception e)
            {
                var result = new ReturnString
                {
                    Result = null,
                    ErrorType = ErrorLevel.Error,
                    Message = $"Wert '{degIndex},{deIndex}' aus Segment '{segmentName}' konnte nicht ausgelesen werden. Exception: {e.Message}"
                };
                LogResult(result);
                return result;
            }
            {
                var result = new ReturnString
                {
                    Result = elementValue,
                    ErrorType = ErrorLevel.Info,
                    Message = $"Wert '{degIndex},{deIndex}' aus Segment '{segmentName}' erfolgreich ausgelesen"
                };
                LogResult(result);
                return result;
            }
        }

        /// <summary>
        /// Creates an xml structure from all elements inside passed segment
        /// </summary>
        /// <param name="segmentName">The segment, from which an xml should be created e.g.: <paramref name="segmentName"/>=HKKAZ</param>
        /// <returns>The segment as an xml structure as described in EBanking.xsd</returns>
        public static ReturnString CreateXmlFromSegment(string segmentName)
        {
            Log.Info($"Create xml from Segment started (segmentName: {segmentName})");
            if (CurrentBacContact == null)
            {
                var result = new ReturnString
                {
                    Result = "",
                    ErrorType = ErrorLevel.Error,
                    Message = "Zu Ihrem Konto liegen keine Kontoinformationen (UPD) vor. Eventuell ist Ihr HBCI Onlinebanking-Kontakt nicht synchronisiert oder Ihre Bank liefert keine Kontoinformationen."
                };
                LogResult(result);
                return result;
            }

            // The segment is searched through the current account, so a contact set without an
            // account fails here.
            var bacSegment = CurrentBacAccount.FindOptimalBPDSegment(segmentName);
            if (bacSegment == null)
            {
                var result = new ReturnString
                {
                    Result = "",
                    ErrorType = ErrorLevel.Error,
                    Message = $"Segment '{segmentName}' nicht gefunden"
                };
                LogResult(result);
                return result;
            }
            var syntaxElements = bacSegment.Syntax.SyntaxElements;

            using (var stringWriter = new StringWriter())
            {
                using (var writer = XmlWriter.Create(stringWriter))
                {
                    writer.WriteStartDocument();

                    writer.WriteStartElement("SEGMENT");
                    writer.WriteAttributeString("TYPE", bacSegment.Type);
                    writer.WriteAttributeString("VERSION", bacSegment.Version.ToString());
                    writer.WriteAttributeString("SEQNO", bacSegment.SeqNo.ToString());
                    writer.WriteAttributeString("REFSEQNO", bacSegment.RefSeqNo.ToString());
                    var maxDeg = bacSegment.GetMaxDEG();
                    // Group 1 is the segment header, which is written as attributes. Its elements
                    // are skipped, so the syntax index starts right after them.
                    var indexSyntaxElem = bacSegment.GetMaxGD(1) + 1;
                    // Group numbers run from 2 to the highest group, inclusive.
                    for (var deg = 2; deg < maxDeg + 1; deg++)
                    {
                        var maxgd = bacSegment.GetMaxGD(deg);
                        // A group with a single element is a plain data element and is written as
                        // one XML element.
                        if (maxgd == 1)
                        {
                            // DE directly contained in segment
                            var de = syntaxElements[indexSyntaxElem];
                            writer.WriteStartElement(de.Name);
                            writer.WriteAttributeString("Format", GetStringFromBacFormatType(de.Format));
                            writer.WriteString(ConvertElementValue(bacSegment.GetDEString(de.Name, 1), de.Format));
                            writer.WriteEndElement();
                            indexSyntaxElem++;
                        }
                        else
                        {
                            // GDs in segment
                            var degElement = syntaxElements[indexSyntaxElem];
                            writer.WriteStartElement(degElement.Name);
                            indexSyntaxElem++;
                            for (var gdg = 0; gdg < maxgd; gdg++)
                            {
                                var de = syntaxElements[indexSyntaxElem];
                                writer.WriteStartElement(de.Name);
                                writer.WriteAttributeString("Format", GetStringFromBacFormatType(de.Format));
                                // Only the first repetition of each element is exported.
                                writer.WriteString(ConvertElementValue(bacSegment.GetGDString(deg, de.Name, 1), de.Format));
                                writer.WriteEndElement();
                                indexSyntaxElem++;
                            }

                            writer.WriteEndElement();
                        }
                    }

                    writer.WriteEndElement();
                    writer.WriteEndDocument();

                    writer.Flush();
                    writer.Close();
                }

                var xml = stringWriter.ToString();
                var successResult = new ReturnString
                {
                    Result = xml,
                    ErrorType = ErrorLevel.Info,
                    Message = ""
                };
                LogResult(successResult);
                return successResult;
            }
        }

        private static string ConvertElementValue(string value, BACFormatType type)
        {
            if (type == BACFormatType.bacftYesNo)
            {
                // Only "J" maps to "true". Any other value, including empty, becomes "false".
                value = value == "J" ? "true" : "false";
            }

            return value;
        }

        private static string GetStringFromBacFormatType(BACFormatType type)
        {
            switch (type)
            {
                case BACFormatType.bacftUnknown:
                    return "unknown";
                case BACFormatType.bacftAlphanumeric:
                    return "alphanumeric";
                case BACFormatType.bacftText:
                    return "text";
                case BACFormatType.bacftNumeric:
                    return "numeric";
                case BACFormatType.bacftDigits:
                    return "digits";
                case BACFormatType.bacftFloat:
                    return "float";
                case BACFormatType.bacftDTAText:
                    return "dtaText";
                case BACFormatType.bacftByteVector:
                    return "byteVector";
                case BACFormatType.bacftHexString:
                    return "hexString";
                case BACFormatType.bacftObject:
                    return "object";
                case BACFormatType.bacftYesNo:
                    return "yes/no";
                case BACFormatType.bacftDate:
                    return "date";
                case BACFormatType.bacftVirtualDate:
                    return "virtualDate";
                case BACFormatType.bacftTime:
                    return "time";
                case BACFormatType.bacftID:
                    return "id";
                case BACFormatType.bacftCountryCode:
                    return "countryCode";
                case BACFormatType.bacftCurrency:
                    return "currency";
                case BACFormatType.bacftValue:
                    return "value";
                case BACFormatType.bacftDEG:
                    return "deg";
                case BACFormatType.bacftGDG:
                    return "gdg";
                case BACFormatType.bacftUnicode:
                    return "unicode";
                case BACFormatType.bacftRawText:
                    return "rawText";
                // A format type that is not listed here throws, and the exception aborts
                // CreateXmlFromSegment.
                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }

        /// <summary>
        /// Init a synchronization for the currently selected contact
        /// </summary>
        public static ReturnBool SynchronizeCurrentContact()
        {
            Log.Info("synchronize current contact: \n" + CurrentBacContact.SaveToXml());
            BACDialogResults result = CurrentBacContact.Synchronize(IntPtr.Zero);
            // Only a cancel gets a message text. Other failures return an empty message.
            var res = new ReturnBool
            {
                Success = result == BACDialogResults.bacdrSuccess,
                ErrorType = result == BACDialogResults.bacdrSuccess ? ErrorLevel.None : ErrorLevel.Error,
                Message = result == BACDialogResults.bacdrCancel ? "Der Vorgang wurde abgebrochen." : ""
            };
            LogResult(res);
            return res;
        }

        /// <summary>
        /// Openes the mediators user interface, where ebanking contacts can be created
        /// </summary>
        public static ReturnBool OpenHomebankingContactsUi()
        {
            Log.Info("open homebanking contacts UI");
            BACBanking.RunContactsCPL(Process.GetCurrentProcess().MainWindowHandle);
            var res = new ReturnBool
            {
                Success = true,
                ErrorType = ErrorLevel.None,
                Message = string.Empty
            };
            LogResult(res);
            return res;
        }

        /// <summary>
        /// Logs the result of an operation
        /// </summary>
        /// <param name="result"></param>
        private static void LogResult(ReturnBool result)
        {
            var json = JsonConvert.SerializeObject(result, Newtonsoft.Json.Formatting.Indented, new JsonSerializerSettings
            {
                Converters = { new Newtonsoft.Json.Converters.StringEnumConverter() }
            });
            // ReturnBool results are classified by Success, so a warning counts as a success in
            // the log.
            if (result.Success)
            {
                Log.Info("operation completed successfully with result " + json);
            }
            else
            {
                Log.Error("operation failed with result " + json);
            }
        }

        /// <summary>
        /// The caller name is filled in by the compiler and names the public method in the log.
        /// </summary>
        private static void LogResult(ReturnString result, [CallerMemberName] string caller = "")
        {
            var json = JsonConvert.SerializeObject(result, Newtonsoft.Json.Formatting.Indented, new JsonSerializerSettings
            {
                Converters = { new Newtonsoft.Json.Converters.StringEnumConverter() }
            });
            // ReturnString results are classified by ErrorType, so warnings and info are logged as
            // success.
            if (result.ErrorType != ErrorLevel.Error)
            {
                Log.Info($"'{caller}' completed successfully with result " + json);
            }
            else
            {
                Log.Error($"'{caller}' failed with result " + json);
            }
        }

        internal static T DeserializeFromXml<T>(string xml)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));

            using (var stream = Helper.StreamFromString(xml))
                return (T)serializer.Deserialize(stream);
        }
    }
}
