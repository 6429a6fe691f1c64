/*
 * Builds a SEPA direct debit pain message with DDBAC, either for one debit or for a batch, and
 * submits it. Both submit methods follow the same order: pick the B2B or standard transaction,
 * attach the ordering account, set the sequence type and execution date, add the orders, check the
 * date against the lead-time window, call Verify, then execute. Validation outcomes come back
 * through the success and message out parameters. Date parts that cannot be parsed throw from
 * GetDateTime instead. Only the batch method reads lead times and the totals flag from the
 * account's BPD segment.
 */
using System;
using System.Linq;
using DDBAC.Net;
using DDBAC.Net.FinTS;
using DDBAC.Net.FinTS.SEPA;

namespace Lannetra.Components.EBanking;

/// <summary>
/// Builds SEPA direct debit orders, checks the execution date against lead times, and submits
/// through DDBAC.
/// </summary>
internal class SepaDebit
{
        /// <summary>
        /// Outputs start as success true and an empty message. Every early return sets success to
        /// false with a fixed German text or the Verify text. Otherwise success comes from
        /// executing the transaction.
        /// </summary>
        public static void SubmitSingleSepaDebit(BACAccount account, SEPADEBITSSEPADEBIT sepadebit, out bool success, out string message)
        {
            success = true;
            message = string.Empty;

            BACTransactionBase transaction;
            BACSepaMessage sepaPainMessage;
            DateTime executiondate;

            // Default window: from today to 99 days ahead. The single-debit path never narrows it
            // from the bank parameters.
            int minLeadDays = 0;
            int maxLeadDays = 99;

            // Transaction key 104 selects the B2B direct debit variant; any other key uses the
            // standard one.
            if (sepadebit.TRANSACTION_KEY == "104")
            {
                SubmitPostdatedSEPAB2BSingDirDeb b2bDebit = new SubmitPostdatedSEPAB2BSingDirDeb(account);
                b2bDebit.InsertOrderingAccount(account);
                sepaPainMessage = b2bDebit.SEPAPainMessage;
                transaction = b2bDebit;
                sepaPainMessage.DirDebType = sepadebit.SEQUENCE_TYPE;

                // GetDateTime throws on non-numeric parts or an impossible date, so bad input
                // leaves this method as an exception and does not return success false.
                executiondate = GetDateTime(sepadebit.DATE_OF_EXECUTING.DATE.YEAR, sepadebit.DATE_OF_EXECUTING.DATE.MONTH, sepadebit.DATE_OF_EXECUTING.DATE.DAY);
                sepaPainMessage.ExecutionDate = executiondate;

                _ = new SubmitPostdatedSEPAB2BMultDirDeb.Parameter(account.FindOptimalBPDSegment(SubmitPostdatedSEPAB2BMultDirDeb.Parameter.HBCICode));
            }
            else
            {
                SubmitPostdatedSEPASingDirDeb standardDebit = new SubmitPostdatedSEPASingDirDeb(account);
                standardDebit.InsertOrderingAccount(account);
                sepaPainMessage = standardDebit.SEPAPainMessage;
                transaction = standardDebit;
                sepaPainMessage.DirDebType = sepadebit.SEQUENCE_TYPE;

                executiondate = GetDateTime(sepadebit.DATE_OF_EXECUTING.DATE.YEAR, sepadebit.DATE_OF_EXECUTING.DATE.MONTH, sepadebit.DATE_OF_EXECUTING.DATE.DAY);
                sepaPainMessage.ExecutionDate = executiondate;

                _ = new SubmitPostdatedSEPAMultDirDeb.Parameter(account.FindOptimalBPDSegment(SubmitPostdatedSEPAMultDirDeb.Parameter.HBCICode));
            }

            // Setting FromAccount after the branch covers both variants in one place.
            sepaPainMessage.FromAccount = account;

            decimal TotalDebit = decimal.Zero;

            // Orders.Add creates an order inside the pain message and returns it for filling; this
            // path adds exactly one.
            BACSepaOrder sepaOrder = sepaPainMessage.Orders.Add();

            // The account built from the RECEIVER name, IBAN and BIC becomes the order's ToAccount
            // below.
            DDBAC.Net.BACAccount ReceiverAccount = new DDBAC.Net.BACAccount
            {
                SepaName = sepadebit.RECEIVER.ADDRESS.NAME,
                IBAN = sepadebit.RECEIVER.ACCOUNT.IBAN,
                BIC = sepadebit.RECEIVER.ACCOUNT.BIC
            };

            sepaOrder.Amount = sepadebit.AMOUNT.VALUE.Value;
            sepaOrder.CurrencyCode = sepadebit.AMOUNT.VALUE.CURRENCY;
            // Purpose parts are joined with single spaces, so ["Rent", "May"] becomes "Rent May".
            sepaOrder.Purpose = string.Join(" ", sepadebit.PURPOSE);
            sepaOrder.ToAccount = ReceiverAccount;

            sepaOrder.MandateId = sepadebit.MANDATE.MANDATEID;
            // The mandate date goes through the same parsing as the execution date and throws the
            // same way.
            sepaOrder.MandateDate = GetDateTime(sepadebit.MANDATE.DATE_SIGNED.DATE.YEAR, sepadebit.MANDATE.DATE_SIGNED.DATE.MONTH, sepadebit.MANDATE.DATE_SIGNED.DATE.DAY);
            sepaOrder.CreditorId = sepadebit.CID;
            // Amendment indicator false: the order carries no mandate amendment.
            sepaOrder.AmdmntInd = false;

            TotalDebit = TotalDebit + sepaOrder.Amount;

            // The comparison uses dates only, so the time of day does not change the result; a
            // minimum of 0 allows today.
            DateTime minDate = DateTime.Now.AddDays(minLeadDays);
            if (executiondate.Date < minDate.Date)
            {
                success = false;
                // The text says the execution date lies before the earliest possible execution
                // day.
                message = "Das Ausführungsdatum liegt vor dem erstmöglichen Ausführungstag";
                return;
            }

            DateTime maxDate = DateTime.Now.AddDays(maxLeadDays);
            // With the default maximum of 99, a date 99 days from today passes and one 100 days
            // ahead is rejected.
            if (executiondate.Date > maxDate.Date)
            {
                success = false;
                // The text says the execution date lies after the latest possible execution day.
                message = "Das Ausführungsdatum liegt nach dem spätestmöglichen Ausführungstag";
                return;
            }

            string msg = "";
            // Verify reports problems through msg instead of throwing; any non-empty text stops
            // the submission.
            sepaPainMessage.Verify(ref msg);
            if (!string.IsNullOrEmpty(msg))
            {
                success = false;
                message = msg;
                return;
            }

            // The boolean returned by ExecuteOrder becomes success. The first argument is passed
            // as null.
            success = DDBACHelper.ExecuteOrder(null, transaction);

            // Warning text takes priority over success text. On success it is replaced with the
            // success text anyway, so the warning survives only on failure when ErrorMessage is
            // null.
            message = transaction.WarningMessage.Length > 0 ? transaction.WarningMessage : transaction.SuccessMessage;

            if (success)
            {
                message = transaction.SuccessMessage;
                return;
            }
            // Any non-null ErrorMessage replaces the earlier text, even an empty one.
            if (transaction.ErrorMessage != null)
            {
                message = transaction.ErrorMessage;
            }
        }

        /// <summary>
        /// Batch submission: type, sequence and execution date come only from the first entry, so
        /// all entries must share them. An empty SEPADEBIT array throws IndexOutOfRangeException.
        /// </summary>
        internal static void SubmitSepaDebit(BACAccount account, SEPADEBITS sepadebits, bool singleBooking, out bool success, out string message)
        {
            success = true;
            message = string.Empty;
            // Stays false unless the BPD segment gives a value, so by default no totals field is
            // filled.
            Boolean TotalsField_Required = false;
            BACTransactionBase transaction;
            BACSepaMessage sepaPainMessage;
            DateTime executiondate;

            int minLeadDays = 0;
            int maxLeadDays = 99;

            // Both are declared outside the branches so that the totals step further down can
            // reach the concrete transaction type.
            SubmitPostdatedSEPAB2BMultDirDeb b2bDebits = null;
            SubmitPostdatedSEPAMultDirDeb standardDebits = null;

            if (sepadebits.SEPADEBIT[0].TRANSACTION_KEY == "104")
            {
                b2bDebits = new SubmitPostdatedSEPAB2BMultDirDeb(account);
                b2bDebits.InsertOrderingAccount(account);
                // The same flag goes to the transaction here and, inverted, to the pain message on
                // the next line.
                b2bDebits.SingBooking_Desired = singleBooking;
                sepaPainMessage = b2bDebits.SEPAPainMessage;
                // Batch booking is the inverse of singleBooking, and it is set both on the
                // transaction and on the pain message.
                sepaPainMessage.BtchBookg = !singleBooking;
                transaction = b2bDebits;
                // DirDebType is set before the switch below, which reads it back to choose the
                // lead times.
                sepaPainMessage.DirDebType = sepadebits.SEPADEBIT[0].SEQUENCE_TYPE;

                executiondate = GetDateTime(sepadebits.SEPADEBIT[0].DATE_OF_EXECUTING.DATE.YEAR, sepadebits.SEPADEBIT[0].DATE_OF_EXECUTING.DATE.MONTH, sepadebits.SEPADEBIT[0].DATE_OF_EXECUTING.DATE.DAY);
                sepaPainMessage.ExecutionDate = executiondate;

                // The parameter object wraps the BPD segment found for the B2B multiple-debit
                // code, and the lead times and totals flag come from it.
                var SubmitPostdatedSEPAParams = new SubmitPostdatedSEPAB2BMultDirDeb.Parameter(account.FindOptimalBPDSegment(SubmitPostdatedSEPAB2BMultDirDeb.Parameter.HBCICode));
                // Bank lead times override the defaults only when the BPD segment supplies them;
                // any other sequence type keeps the 0 to 99 window.
                switch (sepaPainMessage.DirDebType)
                {
                case "FRST":
                case "OOFF":
                    // Each bound is taken on its own. Example: FRST with a minimum of 5 and no
                    // maximum gives a window of 5 to 99 days.
                    if (SubmitPostdatedSEPAParams.SubmitPostdatedSEPAMultDirDeb_Param.Min_LeadTime_FRSTOOFF != null)
                    {
                        minLeadDays = (int)SubmitPostdatedSEPAParams.SubmitPostdatedSEPAMultDirDeb_Param.Min_LeadTime_FRSTOOFF;
                    }

                    if (SubmitPostdatedSEPAParams.SubmitPostdatedSEPAMultDirDeb_Param.Max_LeadTime_FRSTOOFF != null)
                    {
                        maxLeadDays = (int)SubmitPostdatedSEPAParams.SubmitPostdatedSEPAMultDirDeb_Param.Max_LeadTime_FRSTOOFF;
                    }
                    break;
                case "FNAL":
                case "RCUR":
                    if (SubmitPostdatedSEPAParams.SubmitPostdatedSEPAMultDirDeb_Param.Min_LeadTime_FNALRCUR != null)
                    {
                        minLeadDays = (int)SubmitPostdatedSEPAParams.SubmitPostdatedSEPAMultDirDeb_Param.Min_LeadTime_FNALRCUR;
                    }

                    if (SubmitPostdatedSEPAParams.SubmitPostdatedSEPAMultDirDeb_Param.Max_LeadTime_FNALRCUR != null)
                    {
                        maxLeadDays = (int)SubmitPostdatedSEPAParams.SubmitPostdatedSEPAMultDirDeb_Param.Max_LeadTime_FNALRCUR;
                    }
                    break;
                }

                // The nullable flag is cast only when present; null keeps false.
                if (SubmitPostdatedSEPAParams.SubmitPostdatedSEPAMultDirDeb_Param.TotalsField_Required != null)
                {
                    TotalsField_Required = (Boolean)SubmitPostdatedSEPAParams.SubmitPostdatedSEPAMultDirDeb_Param.TotalsField_Required;
                }
            }
            else
            {
                // This branch repeats the B2B steps with the standard transaction and the standard
                // segment code. A change to one branch usually needs the same change in the other.
                standardDebits = new SubmitPostdatedSEPAMultDirDeb(account);
                standardDebits.InsertOrderingAccount(account);
                standardDebits.SingBooking_Desired = singleBooking;
                sepaPainMessage = standardDebits.SEPAPainMessage;
                sepaPainMessage.BtchBookg = !singleBooking;
                transaction = standardDebits;
                sepaPainMessage.DirDebType = sepadebits.SEPADEBIT[0].SEQUENCE_TYPE;

                executiondate = GetDateTime(sepadebits.SEPADEBIT[0].DATE_OF_EXECUTING.DATE.YEAR, sepadebits.SEPADEBIT[0].DATE_OF_EXECUTING.DATE.MONTH, sepadebits.SEPADEBIT[0].DATE_OF_EXECUTING.DATE.DAY);
                sepaPainMessage.ExecutionDate = executiondate;

                // Lead times and the totals flag here come from the standard multiple-debit
                // segment, by the same rules as in the B2B branch.
                var SubmitPostdatedSEPAParams = new SubmitPostdatedSEPAMultDirDeb.Parameter(account.FindOptimalBPDSegment(SubmitPostdatedSEPAMultDirDeb.Parameter.HBCICode));
                switch (sepaPainMessage.DirDebType)
                {
                case "FRST":
                case "OOFF":
                    if (SubmitPostdatedSEPAParams.SubmitPostdatedSEPAMultDirDeb_Param.Min_LeadTime_FRSTOOFF != null)
                    {
                        minLeadDays = (int)SubmitPostdatedSEPAParams.SubmitPostdatedSEPAMultDirDeb_Param.Min_LeadTime_FRSTOOFF;
                    }

                    if (SubmitPostdatedSEPAParams.SubmitPostdatedSEPAMultDirDeb_Param.Max_LeadTime_FRSTOOFF != null)
                    {
                        maxLeadDays = (int)SubmitPostdatedSEPAParams.SubmitPostdatedSEPAMultDirDeb_Param.Max_LeadTime_FRSTOOFF;
                    }
                    break;
                case "FNAL":
                case "RCUR":
                    if (SubmitPostdatedSEPAParams.SubmitPostdatedSEPAMultDirDeb_Param.Min_LeadTime_FNALRCUR != null)
                    {
                        minLeadDays = (int)SubmitPostdatedSEPAParams.SubmitPostdatedSEPAMultDirDeb_Param.Min_LeadTime_FNALRCUR;
                    }

                    if (SubmitPostdatedSEPAParams.SubmitPostdatedSEPAMultDirDeb_Param.Max_LeadTime_FNALRCUR != null)
                    {
                        maxLeadDays = (int)SubmitPostdatedSEPAParams.SubmitPostdatedSEPAMultDirDeb_Param.Max_LeadTime_FNALRCUR;
                    }
                    break;
                }

                if (SubmitPostdatedSEPAParams.SubmitPostdatedSEPAMultDirDeb_Param.TotalsField_Required != null)
                {
                    TotalsField_Required = (Boolean)SubmitPostdatedSEPAParams.SubmitPostdatedSEPAMultDirDeb_Param.TotalsField_Required;
                }
            }

            sepaPainMessage.FromAccount = account;

            decimal TotalDebit = decimal.Zero;
            // Adds every entry as an order and totals the amounts for the optional totals field.
            foreach (SEPADEBITSSEPADEBIT sepadebit in sepadebits.SEPADEBIT)
            {
                // Each entry gets its own order in the same pain message, in array order.
                BACSepaOrder sepaOrder = sepaPainMessage.Orders.Add();

                DDBAC.Net.BACAccount ReceiverAccount = new DDBAC.Net.BACAccount
                {
                    SepaName = sepadebit.RECEIVER.ADDRESS.NAME,
                    IBAN = sepadebit.RECEIVER.ACCOUNT.IBAN,
                    BIC = sepadebit.RECEIVER.ACCOUNT.BIC
                };

                sepaOrder.Amount = sepadebit.AMOUNT.VALUE.Value;
                sepaOrder.CurrencyCode = sepadebit.AMOUNT.VALUE.CURRENCY;
                // A null PURPOSE array makes string.Join throw ArgumentNullException.
                sepaOrder.Purpose = string.Join(" ", sepadebit.PURPOSE);
                sepaOrder.ToAccount = ReceiverAccount;

                sepaOrder.MandateId = sepadebit.MANDATE.MANDATEID;
                sepaOrder.MandateDate = GetDateTime(sepadebit.MANDATE.DATE_SIGNED.DATE.YEAR, sepadebit.MANDATE.DATE_SIGNED.DATE.MONTH, sepadebit.MANDATE.DATE_SIGNED.DATE.DAY);
                sepaOrder.CreditorId = sepadebit.CID;
                sepaOrder.AmdmntInd = false;
                // Amounts are added as they stand, whatever their currency. Orders of 10.00 and
                // 5.50 give 15.50.
                TotalDebit = TotalDebit + sepaOrder.Amount;
            }

            // This window may have been narrowed by the bank values above. Example: a minimum of 2
            // rejects an execution date of tomorrow.
            DateTime minDate = DateTime.Now.AddDays(minLeadDays);
            if (executiondate.Date < minDate.Date)
            {
                success = false;
                message = "Das Ausführungsdatum liegt vor dem erstmöglichen Ausführungstag";
                return;
            }

            // A BPD maximum replaces 99 here. A maximum of 14 rejects any date more than 14 days
            // after today.
            DateTime maxDate = DateTime.Now.AddDays(maxLeadDays);
            if (executiondate.Date > maxDate.Date)
            {
                success = false;
                message = "Das Ausführungsdatum liegt nach dem spätestmöglichen Ausführungstag";
                return;
            }

            // The totals field is filled only when the bank requires it. Its currency is fixed to
            // EUR whatever each order's CurrencyCode is.
            if (TotalsField_Required)
            {
                // Exactly one of b2bDebits and standardDebits is non-null, depending on the branch
                // taken above.
                if (b2bDebits != null)
                {
                    // The sum from the loop is written into the transaction's totals field.
                    b2bDebits.TotalsField.Value = TotalDebit;
                    b2bDebits.TotalsField.Currency = "EUR";
                }
                if (standardDebits != null)
                {
                    standardDebits.TotalsField.Value = TotalDebit;
                    standardDebits.TotalsField.Currency = "EUR";
                }
            }

            string msg = "";
            // Verify fills msg with its findings instead of throwing; any non-empty text ends the
            // method before execution.
            sepaPainMessage.Verify(ref msg);
            if (!string.IsNullOrEmpty(msg))
            {
                success = false;
                message = msg;
                return;
            }

            // As in the single path, the result of ExecuteOrder decides success.
            success = DDBACHelper.ExecuteOrder(null, transaction);

            // The warning is kept only when execution fails and ErrorMessage is null, because
            // success replaces it with SuccessMessage.
            message = transaction.WarningMessage.Length > 0 ? transaction.WarningMessage : transaction.SuccessMessage;

            if (success)
            {
                message = transaction.SuccessMessage;
                return;
            }
            if (transaction.ErrorMessage != null)
            {
                message = transaction.ErrorMessage;
            }
        }

        /// <summary>
        /// Parses the three parts as integers. Text that is not a number throws ArgumentException;
        /// numbers that form no valid date throw ArgumentOutOfRangeException from the DateTime
        /// constructor.
        /// </summary>
        private static DateTime GetDateTime(string yearString, string monthString, string dayString)
        {
            // int.TryParse uses the current culture and allows surrounding whitespace and a sign,
            // so " 2024" parses. The checks short-circuit, so a bad year stops the month and day
            // from being parsed.
            if (!int.TryParse(yearString, out var year) ||
                !int.TryParse(monthString, out var month) ||
                !int.TryParse(dayString, out var day))
            {
                throw new ArgumentException("Invalid date string values.");
            }

            // Numbers that parse but form no date, such as 2023, 2 and 29, reach this line and
            // throw here. The result has midnight as its time.
            return new DateTime(year, month, day);
        }
}
