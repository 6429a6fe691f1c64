/*
 * Loads one stored banking contact by name through the DDBAC library, keeps that library object,
 * and exposes its values as editable, display-ready properties plus the contact's accounts. The
 * constructor does all the loading. Afterwards the view model edits ContactName, SecurityMediaId
 * and CommunicationAdress and calls SaveChanges, which writes them back only if one of them
 * differs from the loaded value. ChangeProtocol and ShowBusinessTransactions act directly on the
 * held library contact and its accounts.
 */
using DDBAC.Net;
using Lannetra.Components.EBanking.View;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;

namespace Lannetra.Components.EBanking.Model
{
    internal class Contact
    {
        private BACContact _bacContact;
        private string _originalContactName;
        private string _originalSecurityMediaId;
        private string _originalCommunicationAddress;
        private BACSecurityMediaTypes _securityMediaType;
        private string _securityMediaId;

        public Contact(string contactName)
        {
            Accounts = new List<Account>();

            FindContact(contactName);
        }

        public string ContactName { get; set; }

        public string Protocol { get; set; }

        public string BankCode { get; set; }

        public string UserId { get; set; }

        public string CustomerId { get; set; }

        public string CommunicationAdress { get; set; }

        public string SecurityProcedure { get; set; }

        /// <summary>
        /// Setting the media id also overwrites SecurityProcedure with the same text, so a newly
        /// chosen file path shows up as the procedure.
        /// </summary>
        public string SecurityMediaId
        {
            get => _securityMediaId;
            set
            {
                _securityMediaId = value;
                SecurityProcedure = _securityMediaId;
            }
        }

        public List<Account> Accounts { get; set; }

        /// <summary>
        /// Every stored contact whose name matches exactly is visited, so with duplicates the last
        /// one wins. With no match every property stays null and no library contact is held.
        /// </summary>
        private void FindContact(string contactName)
        {
            var contacts = new BACContacts();
            contacts.Populate("");

            foreach (BACContact c in contacts.Where(n => n.Name == contactName))
            {
                _bacContact = c;

                ContactName = c.Name;
                _originalContactName = ContactName;

                Protocol = FormatProtocol(c.HBCIVersion);

                BankCode = c.BankCode;
                UserId = c.UserID;
                CustomerId = c.CustomerID;

                CommunicationAdress = c.CommunicationsAddress;
                _originalCommunicationAddress = CommunicationAdress;

                _securityMediaType = c.SecurityMediaType;
                SecurityMediaId = c.SecurityMediaID;

                SecurityProcedure = FormatSecurityProcedure();
                _originalSecurityMediaId = SecurityProcedure;

                FillAccounts(c);
            }
        }

        /// <summary>
        /// Looks up the library account by account number and returns null when none matches.
        /// </summary>
        private BACAccount? GetAccount(Account acc)
        {
            return _bacContact.Accounts.FirstOrDefault(a => a.AccountNumber == acc.AccountNumber);
        }

        private string FormatSecurityProcedure()
        {
            switch (_securityMediaType)
            {
                case BACSecurityMediaTypes.ISV_FILE_DATA:
                    return SecurityMediaId;
                case BACSecurityMediaTypes.ISV_STICK:
                    return "HBCI Chipkarte";
                case BACSecurityMediaTypes.PIN_TAN:
                    return "HBCI+ PIN/TAN";
                default:
                    return "Unbekanntes HBCI Medium";
            }
        }

        private void FillAccounts(BACContact bacContact)
        {
            // Clearing first means that, with several matching contacts, only the last one's
            // accounts remain.
            Accounts.Clear();
            foreach (BACAccount acc in bacContact.Accounts)
            {
                Accounts.Add(new Account
                {
                    AccountName = acc.AcctName,
                    AccountNumber = acc.AccountNumber,
                    BankCode = acc.BankCode,
                    Currency = acc.Currency,
                    CustomerName = acc.NameEins
                });
            }
        }

        internal bool IsContactValid()
        {
            // A name of 27 characters passes and one of 28 fails.
            return ContactName.Length <= 27;
        }

        internal void ShowBusinessTransactions(Account account)
        {
            new SupportedTransactionsDialog(GetAccount(account)).ShowDialog();
        }

        /// <summary>
        /// Known codes map to fixed labels. Any other code is divided by 100 with integer division,
        /// so 300 gives FinTS 3.00, 150 gives HBCI 1.00 and 90 gives HBCI 0.0.
        /// </summary>
        private string FormatProtocol(int hbciVersion)
        {
            switch (hbciVersion)
            {
                case 201:
                    return "HBCI 2.0.1";
                case 210:
                    return "HBCI 2.1";
                case 220:
                    return "HBCI 2.2";
            }

            // A fixed dot separator keeps the output the same under any current culture.
            var info = new NumberFormatInfo { NumberDecimalSeparator = "." };
            if (hbciVersion < 100)
                return string.Format(info, "HBCI {0:0}.0", hbciVersion / 100);
            if (hbciVersion >= 300)
                return string.Format(info, "FinTS {0:0.00}", hbciVersion / 100);

            return string.Format(info, "HBCI {0:0.00}", hbciVersion / 100);
        }

        internal bool CanChangeProtocol()
        {
            return true;
        }

        internal void ChangeProtocol()
        {
            // The process's main window handle is passed to the library call, and the displayed
            // protocol is refreshed only when the call reports OK.
            IntPtr hwnd = Process.GetCurrentProcess().MainWindowHandle;

            var result = _bacContact.ChangeHbciVersion(hwnd);

            if (result == BACDialogResults.OK)
            {
                Protocol = FormatProtocol(_bacContact.HBCIVersion);
            }
        }

        public bool CanChangeSecurityProcedure()
        {
            return _securityMediaType == BACSecurityMediaTypes.ISV_FILE_DATA;
        }

        public bool CanShowBusinessTransactions()
        {
            return true;
        }

        public bool SaveChanges()
        {
            var result = true;

            try
            {
                // The library contact is updated only when at least one of the three edited values
                // differs from its loaded value, and then all three are written together.
                if (ContactName != _originalContactName
                    || SecurityMediaId != _originalSecurityMediaId
                    || CommunicationAdress != _originalCommunicationAddress)
                {
                    _bacContact.Name = ContactName;
                    _bacContact.SecurityMediaID = SecurityMediaId;
                    _bacContact.CommunicationsAddress = CommunicationAdress;

                    _bacContact.Update();
                }
            }
            catch (Exception)
            {
                // Any exception from the writes or from Update becomes a false result instead of
                // propagating.
                result = false;
            }

            return result;
        }
    }
}
