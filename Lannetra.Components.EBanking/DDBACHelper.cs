/*
 * Runs one banking order through a DDBAC dialog and returns whether it succeeded, writing any
 * failure text into the order's ErrorMessage. Success is taken from the dialog only when the order
 * carries no error, and only if a message was actually sent. On failure with no bank result, a
 * note about the bank's last reported status is appended to the error.
 */
using System;
using System.Windows;
using System.Windows.Forms;
using DDBAC.Net;

namespace Lannetra.Components.EBanking
{
    static class DDBACHelper
    {
        public static bool ExecuteOrder(IWin32Window parent, BACTransactionBase order)
        {
            bool result = false;
            string error = "";
            try
            {
                // Uses the shared ticket when BACBanking.Ticket is set; otherwise a new ticket is
                // made for this call only.
                var localTicket = BACBanking.Ticket ?? new BACTicket();

                BACDialog dialog = new BACDialog(EBanking.CurrentBacContact, null, EBanking.SecurityMedium, localTicket);
                dialog.ExecuteOrder(order);
                // A non-empty ErrorMessage after ExecuteOrder keeps result false, even if the
                // dialog reports the transaction as successful.
                if (string.IsNullOrEmpty(order.ErrorMessage))
                {
                    result = dialog.WasLastTransactionSuccessful;
                }
                if (result == true)
                {
                    // A success without a sent message counts as a failure: result is reset, and
                    // the throw routes this text into the catch as the error.
                    if (!dialog.HasMessageBeenSent())
                    {
                        result = false;
                        throw new Exception("Critical! HasMessageBeenSent is FALSE on Success! Do not release this to customers.");
                    }
                }
                if (!result)
                {
                    error = order.ErrorMessage;
                }
            }
            catch (Exception exc)
            {
                error = exc.Message;
                var bacException = exc as BACException;
                if (bacException != null)
                {
                    if (string.IsNullOrEmpty(bacException.ErrorCustomerText) == false)
                    {
                        error += "\r\nErrorCustomerText:\r\n";
                        error += bacException.ErrorCustomerText;
                    }
                }
                // Keeps an error already set by the dialog; the exception text, with the customer
                // text, fills it only when it is empty.
                if (string.IsNullOrEmpty(order.ErrorMessage))
                    order.ErrorMessage = error;
            }
            // Notes are added only when the call failed with error text and the order holds no
            // bank result; error stays empty when the order failed without setting any message, so
            // nothing is appended then.
            if (result == false && string.IsNullOrEmpty(error) == false)
            {
                if (order.ContainsBankResult() == false)
                {
                    if (order.LastMessage != null)
                    {
                        // Success and Accepted both mean the bank took the order; Rejected gets
                        // the opposite note; any other severity is reported as unclear.
                        if (order.LastMessage.ResultSeverity == BACMessageStatus.Success || order.LastMessage.ResultSeverity == BACMessageStatus.Accepted)
                        {
                            order.ErrorMessage += "\r\n\r\nDer Auftrag wurde von der Bank angenommen. " + order.LastMessage.ResultDisplayString + ". Bei der Verarbeitung der Antwort trat jedoch ein Fehler auf.";
                        }
                        else if (order.LastMessage.ResultSeverity == BACMessageStatus.Rejected)
                        {
                            order.ErrorMessage += "\r\n\r\nDer Auftrag wurde NICHT von der Bank angenommen. " + order.LastMessage.ResultDisplayString + ". Bei der Verarbeitung der Antwort trat ein Fehler auf.";
                        }
                        else
                        {
                            order.ErrorMessage += "\r\n\r\nDer Auftrag wurde an die Bank übertragen, es ist aber unklar ob der Auftrag angenommen wurde.";
                        }
                    }
                    else if (order.WasTransactionIncomplete())
                    {
                        order.ErrorMessage += "\r\n\r\nDer Auftrag wurde an die Bank übertragen, es ist aber unklar ob der Auftrag angenommen wurde.";
                    }
                }
            }
            return result;
        }
    }
}
