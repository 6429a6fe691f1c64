/*
 * Builds and submits SEPA multi-remittance orders through the DDBAC library, choosing one of four
 * order types by two flags: instant or standard, immediate or postdated. Each path creates the
 * order and sets OptOut from the registry helper and the account's supported transactions. It then
 * fills the order's pain message through AppendTransactions and copies the summed amount into the
 * totals field. The message verifies itself, and the order is executed through DDBACHelper only if
 * verification returns no text. The outcome is both returned and written to the success out
 * parameter, and message carries the abort, verification, warning, success or error text.
 */
using DDBAC.Net;
using DDBAC.Net.FinTS;
using DDBAC.Net.FinTS.SEPA;
using Lannetra.Components.EBanking.Common;
using Lannetra.Components.EBanking.Interface;
using Lannetra.Components.EBanking.Model;
using System;
using System.Linq;

namespace Lannetra.Components.EBanking
{
  internal  class SepaMultiRemittance
    {

        #region Single Booking
        /// <summary>
        /// Dispatches on instantRemittance alone and passes singleBooking through unchanged. The
        /// return value equals the success out value on every path, because each branch either
        /// returns success or returns false after success was set to false.
        /// </summary>
        internal static bool SubmitSepaRemittance(BACAccount account, TRANSACTIONS transactions, bool singleBooking, bool instantRemittance, out bool success, out string message)
        {
            if (instantRemittance)
            {
                return SubmitSepaInstantRemittance(account, transactions, singleBooking, out success, out message);
            }
            return SubmitSepaRemittance(account, transactions, singleBooking, out success, out message);
        }

        private static bool SubmitSepaRemittance(BACAccount account, TRANSACTIONS transactions, bool singleBooking, out bool success, out string message)
        {
            SEPAMultRemitt order = new SEPAMultRemitt(account);
            // OptOut is true only when the registry setting is on and the account lists a
            // transaction of type "HKVOO"; if either is missing it stays false.
            order.OptOut = RegistryHelper.DeactivateVopEnabled() && IsVopDeactivationSupported(account);
            order.InsertOrderingAccount(account);
            // The booking choice is carried twice: SingleBooking_Desired on the order and
            // BtchBookg as its inverse on the message, so singleBooking true gives BtchBookg
            // false.
            order.SingleBooking_Desired = singleBooking;

            var msg = order.SEPAPainMessage;
            msg.FromAccount = account;
            msg.BtchBookg = !singleBooking;
            // Transactions must be appended before the totals are set, since the totals are their
            // running sum. A failed amount check returns here, before Verify or execution, with
            // success false and the abort text from AppendTransactions.
            var totals = AppendTransactions(msg, transactions, out success, out message);
            if (!success)
                return false;
            // The totals value comes from the summed amounts, and its currency comes from the
            // account.
            order.TotalsField.Value = totals;
            order.TotalsField.Currency = account.Currency;

            string why = "";
            // Verify reports problems only through the ref string. An empty string after the call
            // counts as valid; any text becomes the message and the order is not executed.
            msg.Verify(ref why);
            if (!string.IsNullOrEmpty(why))
            {
                success = false;
                message = why;
                return success;
            }

            // ExecuteOrder gets null as its first argument. The message prefers WarningMessage
            // when it has any characters, else SuccessMessage, and a failed execution then
            // replaces it with ErrorMessage.
            success = DDBACHelper.ExecuteOrder(null, order);
            message = order.WarningMessage.Length > 0 ? order.WarningMessage : order.SuccessMessage;

            if (!success)
                message = order.ErrorMessage;

            return success;
        }


        private static bool SubmitSepaInstantRemittance(BACAccount account, TRANSACTIONS transactions, bool singleBooking, out bool success, out string message)
        {
            InstantMultiRemitt order = new InstantMultiRemitt(account);
            // Same OptOut rule as the standard path. SingleBooking_Desired is not set on this
            // order type, so the booking choice reaches it only through BtchBookg.
            order.OptOut = RegistryHelper.DeactivateVopEnabled() && IsVopDeactivationSupported(account);
            order.InsertOrderingAccount(account);

            var msg = order.SEPAPainMessage;
            msg.FromAccount = account;           
            msg.BtchBookg = !singleBooking;
            var totals = AppendTransactions(msg, transactions, out success, out message);
            if (!success)
                return false;
            order.TotalsField.Value = totals;
            order.TotalsField.Currency = account.Currency;
            string why = "";
            msg.Verify(ref why);
            if (!string.IsNullOrEmpty(why))
            {
                success = false;
                message = why;
                return success;
            }
            success = DDBACHelper.ExecuteOrder(null, order);
            message = order.WarningMessage.Length > 0 ? order.WarningMessage : order.SuccessMessage;

            if (!success)
                message = order.ErrorMessage;

            return success;
        }
        #endregion

        #region Postdated

        internal static bool SubmitPostdatedSepaRemittance(BACAccount account, TRANSACTIONS transactions, bool singleBooking, bool instantRemittance, out bool success, out string message)
        {
            if (instantRemittance)
            {
                return SubmitPostdatedInstantSepaRemittance(account, transactions, singleBooking, out success, out message);
            }
            return SubmitPostdatedSepaRemittance(account, transactions, singleBooking, out success, out message);
        }
        private static bool SubmitPostdatedSepaRemittance(BACAccount account, TRANSACTIONS transactions, bool singleBooking, out bool success, out string message)
        {
            SubmitPostdatedSEPAMultRemitt order = new SubmitPostdatedSEPAMultRemitt(account);
            order.OptOut = RegistryHelper.DeactivateVopEnabled() && IsVopDeactivationSupported(account);
            order.InsertOrderingAccount(account);
            order.SingleBooking_Desired = singleBooking;

            var msg = order.SEPAPainMessage;            
            msg.BtchBookg = !singleBooking;
            msg.FromAccount = account;
            // The execution date is read from the first transaction only and applies to the whole
            // message, so TRANSACTION needs at least one entry. Non-numeric YEAR, MONTH or DAY
            // strings make int.Parse throw, and nothing here catches it.
            msg.ExecutionDate = new DateTime(int.Parse(transactions.TRANSACTION[0].DATE_OF_EXECUTING.DATE.YEAR), int.Parse(transactions.TRANSACTION[0].DATE_OF_EXECUTING.DATE.MONTH), int.Parse(transactions.TRANSACTION[0].DATE_OF_EXECUTING.DATE.DAY));

            var totals = AppendTransactions(msg, transactions, out success, out message);
            if (!success)
                return false;
            order.TotalsField.Value = totals;
            order.TotalsField.Currency = account.Currency;
            string why = "";
            msg.Verify(ref why);
            if (!string.IsNullOrEmpty(why))
            {
                success = false;
                message = why;
                return success;
            }
            success = DDBACHelper.ExecuteOrder(null, order);
            message = order.WarningMessage.Length > 0 ? order.WarningMessage : order.SuccessMessage;

            if (!success)
                message = order.ErrorMessage;

            return success;
        }

        private static bool SubmitPostdatedInstantSepaRemittance(BACAccount account, TRANSACTIONS transactions, bool singleBooking, out bool success, out string message)
        {
            InstantPostdatedMultiRemitt order = new InstantPostdatedMultiRemitt(account);
            order.OptOut = RegistryHelper.DeactivateVopEnabled() && IsVopDeactivationSupported(account);
            order.InsertOrderingAccount(account);

            var msg = order.SEPAPainMessage;
            msg.BtchBookg = !singleBooking;
            msg.FromAccount = account;
            // As in the standard postdated path, only the first transaction's date is parsed, and
            // this happens before any amount is checked.
            msg.ExecutionDate = new DateTime(int.Parse(transactions.TRANSACTION[0].DATE_OF_EXECUTING.DATE.YEAR), int.Parse(transactions.TRANSACTION[0].DATE_OF_EXECUTING.DATE.MONTH), int.Parse(transactions.TRANSACTION[0].DATE_OF_EXECUTING.DATE.DAY));

            var totals = AppendTransactions(msg, transactions, out success, out message);
            if (!success)
                return false;

            order.TotalsField.Value = totals;
            order.TotalsField.Currency = account.Currency;

            string why = "";
            msg.Verify(ref why);
            if (!string.IsNullOrEmpty(why))
            {
                success = false;
                message = why;
                return success;
            }
            success = DDBACHelper.ExecuteOrder(null, order);
            message = order.WarningMessage.Length > 0 ? order.WarningMessage : order.SuccessMessage;

            if (!success)
                message = order.ErrorMessage;

            return success;
        }
        #endregion

        #region helper

        /// <summary>
        /// Adds one order per transaction to the message and returns the sum of their amounts; for
        /// example, amounts 100.00 and 25.50 give 125.50. A transaction whose prefix is not exactly
        /// "+", including "-", empty or null, stops the loop with success false and a zero result.
        /// Orders added for earlier transactions stay in the message, but every caller returns
        /// before verifying or executing it. An empty TRANSACTION collection gives zero with
        /// success true.
        /// </summary>
        private static decimal AppendTransactions(BACSepaMessage sepaMessage, TRANSACTIONS transactions, out bool success, out string message)
        {
            success = true;
            message = string.Empty;
            decimal totals = new decimal();
            foreach (var transaction in transactions.TRANSACTION)
            {
                if (transaction.AMOUNT.VALUE.PREFIX != "+")
                {
                    success = false;
                    message = "Die Übertragung wurde abgebrochen, da mindestens eine SEPA-Überweisung einen negativen Euro-Betrag enthält. Bitte korrigieren Sie Ihre Eingaben.";
                    return decimal.Zero;
                }

                BACSepaOrder order = sepaMessage.Orders.Add();
                BACAccount recipient = new BACAccount();
                recipient.NameEins = transaction.RECEIVER.ADDRESS.NAME[0];
                // NAME needs at least two entries. The second is used only when it differs from
                // the first, so ["X", "X"] leaves NameZwei unset and ["X", "Y"] sets it to "Y".
                if (transaction.RECEIVER.ADDRESS.NAME[1] != transaction.RECEIVER.ADDRESS.NAME[0])
                {
                    recipient.NameZwei = transaction.RECEIVER.ADDRESS.NAME[1];
                }
                recipient.IBAN = transaction.RECEIVER.ACCOUNT.IBAN;
                recipient.BIC = transaction.RECEIVER.ACCOUNT.BIC;
                order.Amount = transaction.AMOUNT.VALUE.Value;
                // The sum reads order.Amount after it is assigned, so the totals match the amounts
                // placed in the message.
                totals += order.Amount;
                order.CurrencyCode = "EUR";
                // All purpose lines are joined with single spaces into one string.
                order.Purpose = string.Join(" ", transaction.PURPOSE);
                order.ToAccount = recipient;
            }
            return totals;
        }

        private static bool IsVopDeactivationSupported(BACAccount account)
        {
            // Looks for an exact, case-sensitive match of the type string among the account's
            // available transactions; an account with none gives false.
            return account.AvailableTransactions.Any(transaction => transaction.Type.Equals("HKVOO"));
        }

        /// <summary>
        /// Static and settable, so replacing it changes the OptOut decision for every later order
        /// this class builds in the process.
        /// </summary>
        internal static IEbankingRegistryHelper RegistryHelper { get; set; } = new EbankingRegistryHelper();

        #endregion

    }
}
