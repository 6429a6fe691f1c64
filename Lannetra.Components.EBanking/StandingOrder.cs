/*
 * Submits new, changed or cancelled SEPA standing orders through the DDBAC library, and reads back
 * the standing orders a bank holds for an account as XML. SubmitSepaOrders picks a setup, modify
 * or cancel job from the order's STATE and fills its pain message through AppendTransaction. It
 * then verifies the message and executes the job with DDBACHelper.ExecuteOrder, returning the
 * outcome through the success and message out parameters. GetStandingOrders runs a fetch-all job,
 * whose result GetStandingOrdersXml writes as one STANDING_ORDER element per order under a
 * RESPONSE root. No state is shared between calls; each call builds its own job object.
 */
using DDBAC.Net;
using DDBAC.Net.FinTS.SEPA;
using Lannetra.Components.EBanking.Model;
using System;
using System.Globalization;
using System.IO;
using System.Xml;

namespace Lannetra.Components.EBanking
{
    #region Internal: StandingOrder

    /// <summary>
    /// Holds only static members and keeps no fields, so calls do not affect one another.
    /// </summary>
    internal class StandingOrder
    {
        #region Internal: SubmitSepaOrders

        /// <summary>
        /// The return value always equals success. The caller must supply a non-null
        /// STANDING_ORDER, and STATE is matched case-sensitively, so "New" falls through to the
        /// default branch.
        /// </summary>
        internal static bool SubmitSepaOrders(BACAccount account, STANDING_ORDERS standingOrders, out bool success, out string message)
        {
            // Typed dynamic because the three job classes are distinct types, so members such as
            // SEPAPainMessage, WarningMessage and StandingOrder_Details are bound at run time; a
            // missing member fails only when the line runs.
            dynamic sepaOrder = null;

            switch (standingOrders.STANDING_ORDER.STATE)
            {
                case "new":
                    sepaOrder = new SetupSEPAStandingOrder(account);
                    break;

                case "edit":
                    // Edit and delete address an existing order by its bank ID, which new orders
                    // do not have yet.
                    sepaOrder = new ModifySEPAStandingOrder(account) { OrderID = standingOrders.STANDING_ORDER.SO_BANK_ID.ToString() };
                    break;

                case "delete":
                    sepaOrder = new CancelSEPAStandingOrder(account) { OrderID = standingOrders.STANDING_ORDER.SO_BANK_ID.ToString() };
                    break;

                // An unknown state returns before any job is built, so nothing is sent to the
                // bank.
                default:
                    success = false;
                    message = "cannot handle state '" + standingOrders.STANDING_ORDER.STATE + "' for standing order";
                    return success;
            }

            // The ordering account is set on the job and as FromAccount on its pain message before
            // the transaction is appended, so the message is complete when Verify runs.
            sepaOrder.InsertOrderingAccount(account);
            BACSepaMessage sepaMessage = (BACSepaMessage)sepaOrder.SEPAPainMessage;
            sepaMessage.FromAccount = account;
            AppendTransaction(sepaOrder, sepaMessage, standingOrders.STANDING_ORDER);
            string warnings = "";
            // Verify reports problems through the ref string; any non-empty text aborts before
            // execution and is passed back as the message.
            sepaMessage.Verify(ref warnings);
            if (warnings != null && warnings.Length > 0)
            {
                success = false;
                message = warnings;
                return success;
            }

            // execute order
            success = DDBACHelper.ExecuteOrder(null, sepaOrder);

            // On success the message is the warning text if there is any, otherwise the success
            // text; a failure replaces it with the error text.
            message = (sepaOrder.WarningMessage.Length == 0) ? sepaOrder.SuccessMessage : sepaOrder.WarningMessage;
            if (!success)
                message = sepaOrder.ErrorMessage;

            return success;
        }

        #endregion

        #region Private: AppendTransaction

        /// <summary>
        /// Adds exactly one SEPA order to the message and sets the schedule on the job's
        /// StandingOrder_Details. Passing the job as dynamic lets this work for setup, modify and
        /// cancel jobs alike.
        /// </summary>
        private static void AppendTransaction(dynamic order, BACSepaMessage sepaMessage, STANDING_ORDERSSTANDING_ORDER standingOrder)
        {
            BACSepaOrder sepaOrder = sepaMessage.Orders.Add();
            STANDING_ORDERSSTANDING_ORDERRECEIVERACCOUNT receiver = standingOrder.RECEIVER.ACCOUNT;
            BACAccount toAccount = new BACAccount();
            toAccount.SepaName = receiver.ACCOUNTHOLDER;
            toAccount.IBAN = receiver.IBAN;
            toAccount.BIC = receiver.BIC;
            toAccount.CountryCode = receiver.FI.COUNTRY.ToString();
            sepaOrder.ToAccount = toAccount;

            sepaOrder.Amount = standingOrder.AMOUNT.VALUE.Value;
            sepaOrder.CurrencyCode = standingOrder.AMOUNT.VALUE.CURRENCY;
            // Purpose lines are joined with single spaces, e.g. {"Rent", "May"} becomes "Rent
            // May".
            sepaOrder.Purpose = string.Join(" ", standingOrder.PURPOSE);
            // Builds a yyyyMMdd date from numeric parts, e.g. year 2024, month 3, day 7 gives
            // "20240307", because D4 and D2 pad with zeros.
            string startTime = String.Format("{0:D4}", standingOrder.FIRST_EXECUTION.DATE.YEAR) + String.Format("{0:D2}", standingOrder.FIRST_EXECUTION.DATE.MONTH) + String.Format("{0:D2}", standingOrder.FIRST_EXECUTION.DATE.DAY);
            order.StandingOrder_Details.Execute_FirstTimeOn = startTime;

            // The last execution date is optional and is detected by YEAR alone. When it is
            // absent, LastScheduledDate stays unset.
            if (!string.IsNullOrEmpty(standingOrder.LAST_EXECUTION.DATE.YEAR))
            {
                // The string parts are parsed to int so that D2 can pad them, e.g. "3" becomes
                // "03". int.Parse throws a FormatException on non-numeric text.
                string endTime = String.Format("{0:D4}", int.Parse(standingOrder.LAST_EXECUTION.DATE.YEAR)) + String.Format("{0:D2}", int.Parse(standingOrder.LAST_EXECUTION.DATE.MONTH)) + String.Format("{0:D2}", int.Parse(standingOrder.LAST_EXECUTION.DATE.DAY));
                order.StandingOrder_Details.LastScheduledDate = endTime;
            }

            // Maps DISPOSITION to TimeUnit, the element value to PeriodLen and POINTOFTIME to
            // ExecDay. GetStandingOrdersXml writes these back to the same attributes.
            order.StandingOrder_Details.TimeUnit = standingOrder.PERIODE.DISPOSITION;
            order.StandingOrder_Details.PeriodLen = standingOrder.PERIODE.Value;
            order.StandingOrder_Details.ExecDay = standingOrder.PERIODE.POINTOFTIME;
        }

        #endregion

        #region Internal: GetStandingOrders

        /// <summary>
        /// Returns the executed job on success, ready for GetStandingOrdersXml. On failure it
        /// returns null and sets message to the job's error text.
        /// </summary>
        internal static AllSEPAStandingOrders GetStandingOrders(BACAccount account, out bool success, out string message)
        {
            // init the sepa standing orders message
            AllSEPAStandingOrders order = new AllSEPAStandingOrders(account);
            order.InsertOrderingAccount(account);
            
            // supported remittance descriptos
            foreach (string descriptor in EBanking.RemittanceDescriptors)
            {
                // Each descriptor in EBanking.RemittanceDescriptors is assigned through
                // SEPAPainMsg_Supported.New, one per loop pass.
                order.SEPAPainMsg_Supported.New.SEPADescriptor = descriptor;
            }

            // execute order
            success = DDBACHelper.ExecuteOrder(null, order);
            // Without warnings the message is null, even when the call succeeds.
            message = order.WarningMessage.Length > 0 ? order.WarningMessage : null;

            if (success)
                return order;

            message = order.ErrorMessage;
            return null;
        }

        #endregion

        #region Internal: GetStandingOrdersXml

        /// <summary>
        /// Returns null for a null order, so a failed GetStandingOrders result can be passed
        /// straight in.
        /// </summary>
        internal static string GetStandingOrdersXml(AllSEPAStandingOrders order)
        {
            if (order != null)
            {
                using (StringWriter stringWriter = new StringWriter())
                {
                    using (XmlWriter xml = XmlWriter.Create(stringWriter))
                    {
                        xml.WriteStartDocument();
                        xml.WriteStartElement("RESPONSE");
                        xml.WriteAttributeString("TYPE", "STANDING_ORDERS");
                        xml.WriteStartElement("STANDING_ORDERS");

                        // Enumerating the job yields one Response per standing order held at the
                        // bank.
                        foreach (AllSEPAStandingOrders.Response item in order)
                        {
                            xml.WriteStartElement("STANDING_ORDER");

                            // Fields the bank response does not supply are written empty or as
                            // constants, so every STANDING_ORDER has the same set of elements.
                            xml.WriteElementString("TRANSACTION_ID", "");
                            xml.WriteElementString("SO_BANK_ID", item.OrderID);
                            xml.WriteElementString("STATE", "active");

                            xml.WriteStartElement("AMOUNT");
                            xml.WriteStartElement("VALUE");
                            // Only Orders[0] of each response is read, so each pain message must
                            // carry at least one order or the index throws.
                            xml.WriteAttributeString("CURRENCY", item.SEPAPainMessage.Orders[0].CurrencyCode);

                            // + / -
                            xml.WriteAttributeString("PREFIX", (item.SEPAPainMessage.Orders[0].Amount >= 0 ? "+" : "-"));
                            xml.WriteString(Math.Abs(item.SEPAPainMessage.Orders[0].Amount).ToString(@"F", CultureInfo.InvariantCulture));
                            xml.WriteEndElement();
                            xml.WriteEndElement();

                            xml.WriteStartElement("PURPOSE");
                            xml.WriteElementString("TEXT", item.SEPAPainMessage.Orders[0].Purpose);
                            xml.WriteEndElement();
                            xml.WriteElementString("PROGRAM", "");
                            xml.WriteElementString("STATE_OF_EXECUTION", "1");
                            xml.WriteElementString("STATE_OF_EXECUTION_DESC", "");
                            xml.WriteStartElement("DATE_CREATION");
                            xml.WriteStartElement("DATE");
                            // CreDtTm may be null, in which case all three date attributes are
                            // empty strings.
                            xml.WriteAttributeString("YEAR", (item.SEPAPainMessage.CreDtTm != null) ? item.SEPAPainMessage.CreDtTm.Value.ToString("yyyy") : "");
                            xml.WriteAttributeString("MONTH", (item.SEPAPainMessage.CreDtTm != null) ? item.SEPAPainMessage.CreDtTm.Value.ToString("MM") : "");
                            xml.WriteAttributeString("DAY", (item.SEPAPainMessage.CreDtTm != null) ? item.SEPAPainMessage.CreDtTm.Value.ToString("dd") : "");
                            xml.WriteEndElement();
                            xml.WriteEndElement();
                            xml.WriteElementString("TRANSACTION_KEY", "1052");
                            xml.WriteElementString("TRANSACTION_KEY_SUPPLEMENT", "");
                            xml.WriteElementString("DESTINATION", "");
                            xml.WriteElementString("SENDING_ID", "");
                            xml.WriteElementString("DBSTATE", "");

                            xml.WriteStartElement("SENDER");
                            xml.WriteStartElement("ADDRESS");
                            xml.WriteElementString("NAME", item.SEPAPainMessage.InitPty);
                            xml.WriteEndElement();
                            xml.WriteStartElement("ACCOUNT");
                            xml.WriteStartElement("FI");
                            xml.WriteAttributeString("NAME", "");
                            xml.WriteEndElement();
                            xml.WriteElementString("ACCOUNTHOLDER", "");
                            xml.WriteElementString("FK_ID", "");
                            xml.WriteStartElement("ACCOUNTID");
                            xml.WriteAttributeString("CURRENCY", "");
                            xml.WriteEndElement();
                            // Sender IBAN and BIC come from the job's ExecutingAccount, so they
                            // are the same for every item.
                            xml.WriteElementString("IBAN", order.ExecutingAccount.IBAN);
                            xml.WriteElementString("BIC", order.ExecutingAccount.BIC);
                            xml.WriteEndElement();
                            xml.WriteEndElement();

                            xml.WriteStartElement("RECEIVER");
                            xml.WriteStartElement("ADDRESS");
                            xml.WriteElementString("NAME", item.SEPAPainMessage.Orders[0].ToAccount.NameEins);
                            xml.WriteEndElement();
                            xml.WriteStartElement("ACCOUNT");
                            xml.WriteStartElement("FI");
                            xml.WriteAttributeString("NAME", "");
                            xml.WriteEndElement();
                            xml.WriteElementString("ACCOUNTHOLDER", item.SEPAPainMessage.Orders[0].ToAccount.SepaName);
                            xml.WriteStartElement("ACCOUNTID");
                            xml.WriteAttributeString("CURRENCY", "");
                            xml.WriteEndElement();
                            xml.WriteElementString("IBAN", item.SEPAPainMessage.Orders[0].ToAccount.IBAN);
                            xml.WriteElementString("BIC", item.SEPAPainMessage.Orders[0].ToAccount.BIC);
                            xml.WriteEndElement();
                            xml.WriteEndElement();

                            xml.WriteStartElement("FIRST_EXECUTION");
                            xml.WriteStartElement("DATE");
                            // Splits the stored yyyyMMdd text back into parts, e.g. "20240307"
                            // gives 2024, 03 and 07. The ?. operator yields null when the date is
                            // unset, while text shorter than eight characters would throw.
                            xml.WriteAttributeString("YEAR", item.StandingOrder_Details.Execute_FirstTimeOn?.Substring(0, 4));
                            xml.WriteAttributeString("MONTH", item.StandingOrder_Details.Execute_FirstTimeOn?.Substring(4, 2));
                            xml.WriteAttributeString("DAY", item.StandingOrder_Details.Execute_FirstTimeOn?.Substring(6, 2));
                            xml.WriteEndElement();
                            xml.WriteEndElement();

                            xml.WriteStartElement("LAST_EXECUTION");
                            xml.WriteStartElement("DATE");
                            // LastScheduledDate is unset for orders without an end date, so these
                            // attributes receive null.
                            xml.WriteAttributeString("YEAR", item.StandingOrder_Details.LastScheduledDate?.Substring(0, 4));
                            xml.WriteAttributeString("MONTH", item.StandingOrder_Details.LastScheduledDate?.Substring(4, 2));
                            xml.WriteAttributeString("DAY", item.StandingOrder_Details.LastScheduledDate?.Substring(6, 2));
                            xml.WriteEndElement();
                            xml.WriteEndElement();

                            xml.WriteStartElement("PERIODE");
                            // The execution day and period length are numeric and are converted
                            // with ToString; the time unit is written as it stands.
                            xml.WriteAttributeString("POINTOFTIME", item.StandingOrder_Details.ExecDay.ToString());
                            xml.WriteAttributeString("DISPOSITION", item.StandingOrder_Details.TimeUnit);
                            xml.WriteString(item.StandingOrder_Details.PeriodLen.ToString());
                            xml.WriteEndElement();

                            xml.WriteEndElement();
                        }

                        xml.WriteEndElement();
                        xml.WriteEndElement();
                        xml.WriteEndDocument();

                        // Flushing before the writer is disposed ensures that all output is in the
                        // StringWriter when it is read below.
                        xml.Flush();
                        xml.Close();
                    }

                    return stringWriter.ToString();
                }
            }

            return null;
        }

        #endregion
    }

    #endregion
}
