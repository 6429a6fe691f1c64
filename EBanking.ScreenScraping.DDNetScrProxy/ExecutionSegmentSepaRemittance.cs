/*
 * Builds an immediate SEPA credit transfer from the //TRANSACTION element of the request and
 * reports the bank's status back. CreateBacSegment creates an HICCSS segment for the sender
 * account and wraps it in a SEPA message with a single order. It then fills that order through the
 * helpers of ExecutionSegmentAnySepaOrder. ProcessResultMessage writes only type, status and TAN
 * usage and reads no order ID from the response.
 */
using DDBAC.Net;
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Xml;

namespace EBanking.ScreenScraping.DDNetScrProxy
{
    public sealed class ExecutionSegmentSepaRemittance : ExecutionSegmentAnySepaOrder
    {
        public ExecutionSegmentSepaRemittance(XmlDocument xmlRequest) : base(xmlRequest)
        {
        }

        private void ReleaseResources()
        {
        }

        public sealed override string GetResponseTypeAttr()
        {
            return "SEPA_TRANSFER";
        }

        public sealed override BACSegment CreateBacSegment(BACContact bacContact)
        {
            BACSegment bacSegment = null;
            string sCurrency = null;
            // If CreateEmptyBacSegment returns null, no SEPA message is built and null is
            // returned.
            BACAccount bacAccount = this.FindSenderBacAccount(bacContact, "//TRANSACTION/SENDER");
            bacSegment = this.CreateEmptyBacSegment(bacAccount, "HICCSS");
            if (bacSegment != null)
            {
                BACSepaMessage bacSepaMessage = this.CreateEmptyBacSepaMessage(bacSegment, bacAccount);
                // Exactly one order is added per request. The receiver comes from the ACCOUNT and
                // ADDRESS/NAME children of the RECEIVER element.
                BACSepaOrder bacSepaOrder = bacSepaMessage.Orders.Add();
                bacSepaOrder.ToAccount = this.CreateReceiverBacAccount("//TRANSACTION/RECEIVER");
                sCurrency = "";
                // sCurrency receives the currency read with the amount; a missing amount
                // falls back to 0.
                bacSepaOrder.Amount = XmlDataHelper.GetNodeAmount(this.XmlRequest.DocumentElement, "//TRANSACTION/AMOUNT/VALUE", 0m, ref sCurrency);
                bacSepaOrder.CurrencyCode = sCurrency;
                // Purpose lines are joined and limited to 140 characters, or become "---" when
                // none is given.
                bacSepaOrder.Purpose = this.CollectSepaPurposeText("//TRANSACTION/PURPOSE");
            }
            GC.KeepAlive(this);
            return bacSegment;
        }

        public sealed override void ProcessResultMessage(BACMessage bacMessage)
        {
            // TYPE is SEPA_TRANSFER, the same value the scheduled SEPA transfer reports.
            this.XmlResult.DocumentElement.SetAttribute("TYPE", this.GetResponseTypeAttr());
            XmlDataHelper.CreateStatusElement(this.XmlResult.DocumentElement, bacMessage.ResultCode, MessageStatusToString(bacMessage.ResultSeverity), bacMessage.ResultDisplayString);
            XmlDataHelper.CreateTanUsedElement(this.XmlResult.DocumentElement, this.TanUsed);
            GC.KeepAlive(this);
        }
        [HandleProcessCorruptedStateExceptions]
        protected sealed override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    ReleaseResources();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }
}
