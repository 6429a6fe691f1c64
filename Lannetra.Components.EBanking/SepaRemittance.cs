/*
 * Builds and submits a single SEPA transfer through the DDBAC library, using one of four order
 * types chosen by the instant and postdated flags. Each path creates the order and fills its pain
 * message through AppendTransaction. Postdated paths then add the execution date, and the message
 * verifies itself. The order is executed via DDBACHelper only when verification leaves no text.
 * The result is returned and mirrored in the success out parameter, while message carries the
 * abort, verification, warning, success or error text.
 */
using DDBAC.Net;
using DDBAC.Net.FinTS.SEPA;
using Lannetra.Components.EBanking.Model;
using Lannetra.Components.EBanking.Interface;
using Lannetra.Components.EBanking.Common;

namespace Lannetra.Components.EBanking
{
    class SepaRemittance
    {
        #region Single Booking

        /// <summary>
        /// Dispatches on instantRemittance only. On every path the return value equals the success
        /// out value.
        /// </summary>
        internal static bool SubmitSepaRemittance(BACAccount account, TRANSACTION transaction, bool instantRemittance, out bool success, out string message)
        {
            if (instantRemittance)
            {
                return SubmitSepaInstantRemittance(account, transaction, out success, out message);
            }
            return SubmitSepaRemittance(account, transaction, out success, out message);
        }

        private static bool SubmitSepaRemittance(BACAccount account, TRANSACTION transaction, out bool success, out string message)
        {
            SEPASingRemitt order = new SEPASingRemitt(account);
            order.InsertOrderingAccount(account);

            var msg = order.SEPAPainMessage;
            msg.FromAccount = account;       
            // Passing false selects the standard service-level setting in AppendTransaction. A
            // non-positive prefix returns here, before Verify or execution.
            AppendTransaction(msg, transaction, false, out success, out message);
            if (!success)
                return false;

            string why = "";
            msg.Verify(ref why);
            if (!string.IsNullOrEmpty(why))
            {
                success = false;
                message = why;
                return success;
            }
            // ExecuteOrder gets null as its first argument. WarningMessage is preferred when
            // non-empty, else SuccessMessage, and a failed execution replaces either with
            // ErrorMessage.
            success = DDBACHelper.ExecuteOrder(null, order);
            message = order.WarningMessage.Length > 0 ? order.WarningMessage : order.SuccessMessage;

            if (!success)
                message = order.ErrorMessage;

            return success;
        }

        private static bool SubmitSepaInstantRemittance(BACAccount account, TRANSACTION transaction, out bool success, out string message)
        {
            InstantSingRemitt order = new InstantSingRemitt(account);
            order.InsertOrderingAccount(account);

            var msg = order.SEPAPainMessage;
            msg.FromAccount = account;
            // Passing true makes AppendTransaction set ChrgBr on the order and put the service
            // level on the message rather than on the order.
            AppendTransaction(msg, transaction, true, out success, out message);
            if (!success)
                return false;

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

        internal static bool SubmitPostdatedSepaRemittance(BACAccount account, TRANSACTION transaction, bool instantRemittance, out bool success, out string message)
        {
            if (instantRemittance)
            {
                return SubmitPostdatedInstantSepaRemittance(account, transaction, out success, out message);
            }
            return SubmitPostdatedSepaRemittance(account, transaction, out success, out message);
        }

        private static bool SubmitPostdatedSepaRemittance(BACAccount account, TRANSACTION transaction, out bool success, out string message)
        {
            SubmitPostdatedSEPASingRemitt order = new SubmitPostdatedSEPASingRemitt(account);
            order.InsertOrderingAccount(account);

            var msg = order.SEPAPainMessage;
            msg.FromAccount = account;            
            AppendTransaction(msg, transaction, false, out success, out message);
            if (!success)
                return false;
            // The date is set only after the amount check has passed, so a rejected amount returns
            // before the date strings are parsed. Non-numeric YEAR, MONTH or DAY make int.Parse
            // throw, and nothing here catches it.
            msg.ExecutionDate = new System.DateTime(int.Parse(transaction.DATE_OF_EXECUTING.DATE.YEAR), int.Parse(transaction.DATE_OF_EXECUTING.DATE.MONTH), int.Parse(transaction.DATE_OF_EXECUTING.DATE.DAY));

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

        private static bool SubmitPostdatedInstantSepaRemittance(BACAccount account, TRANSACTION transaction, out bool success, out string message)
        {
            InstantSingRemittRecipient order = new InstantSingRemittRecipient(account);
            order.InsertOrderingAccount(account);


            var msg = order.SEPAPainMessage;
            msg.FromAccount = account;            
            AppendTransaction(msg, transaction, true, out success, out message);
            if (!success)
                return false;
            // Same date handling as the standard postdated path, applied to the instant order type
            // after the instant settings are in place.
            msg.ExecutionDate = new System.DateTime(int.Parse(transaction.DATE_OF_EXECUTING.DATE.YEAR), int.Parse(transaction.DATE_OF_EXECUTING.DATE.MONTH), int.Parse(transaction.DATE_OF_EXECUTING.DATE.DAY));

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
        /// Adds exactly one order to the message unless the amount prefix is not "+". In that case
        /// nothing is added, success is false and message holds a fixed German abort text.
        /// </summary>
        private static void AppendTransaction(BACSepaMessage sepaMessage, TRANSACTION transaction, bool instant, out bool success, out string message)
        {
            success = true;
            message = string.Empty;

            if (transaction.AMOUNT.VALUE.PREFIX != "+")
            {
                success = false;
                message = "Die Übertragung wurde abgebrochen, da mindestens die SEPA-Überweisung einen negativen Euro-Betrag enthält. Bitte korrigieren Sie Ihre Eingaben.";
                return;
            }

            BACSepaOrder order = sepaMessage.Orders.Add();

            BACAccount recipient = new BACAccount();
            recipient.NameEins = transaction.RECEIVER.ADDRESS.NAME[0];
            // NAME needs at least two entries. NameZwei is set only when the second name differs
            // from the first, so ["X", "X"] leaves it unset.
            if (transaction.RECEIVER.ADDRESS.NAME[1] != transaction.RECEIVER.ADDRESS.NAME[0])
            {
                recipient.NameZwei = transaction.RECEIVER.ADDRESS.NAME[1];
            }
            recipient.IBAN = transaction.RECEIVER.ACCOUNT.IBAN;
            recipient.BIC = transaction.RECEIVER.ACCOUNT.BIC;

            order.Amount = transaction.AMOUNT.VALUE.Value;
            order.CurrencyCode = "EUR";
            // The purpose lines are joined with single spaces into one string.
            order.Purpose = string.Join(" ", transaction.PURPOSE);
            order.ToAccount = recipient;
            // Instant orders get ChrgBr "SLEV" on the order and service level "SEPA" on the whole
            // message. Standard orders get "SEPA" as the service level of this order alone.
            if (instant)
            {
                order.ChrgBr = "SLEV";
                sepaMessage.SvcLvl = "SEPA";
            }
            else
            {
                order.SvcLvl = "SEPA";
            }
            // Maps TRANSACTION_KEY 153, 154, 156 and 169 to the listed purpose codes. Any other
            // key assigns the order's current PurposeCode back to it, leaving the value the new
            // order already had. For example, key 153 gives "SALA" and key 100 changes nothing.
            order.PurposeCode = transaction.TRANSACTION_KEY switch
            {
                153 => "SALA",
                154 => "CBFF",
                156 => "GOVT",
                169 => "CHAR",
                _ => order.PurposeCode
            };
        }
        #endregion
    }
}
