/*
 * Builds a SEPA credit transfer with a requested execution date from the //TRANSACTION element and
 * reports the bank's status. It follows the same path as ExecutionSegmentSepaRemittance, with two
 * differences. The segment type is HICSES instead of HICCSS, and the execution date is set on the
 * SEPA message as a whole. The result carries the same SEPA_TRANSFER type, so the response alone
 * does not tell the two kinds of transfer apart.
 */
using DDBAC.Net;
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Xml;

namespace EBanking.ScreenScraping.DDNetScrProxy
{
    public sealed class ExecutionSegmentTimePhasedSepaRemittance : ExecutionSegmentAnySepaOrder
    {
        public ExecutionSegmentTimePhasedSepaRemittance(XmlDocument xmlRequest) : base(xmlRequest)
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
            BACSepaMessage bacSepaMessage = null;
            string sCurrency = null;
            BACAccount bacAccount = this.FindSenderBacAccount(bacContact, "//TRANSACTION/SENDER");
            // A null segment from CreateEmptyBacSegment skips all order data, including the
            // execution date.
            bacSegment = this.CreateEmptyBacSegment(bacAccount, "HICSES");
            if (bacSegment != null)
            {
                bacSepaMessage = this.CreateEmptyBacSepaMessage(bacSegment, bacAccount);
                BACSepaOrder bacSepaOrder = bacSepaMessage.Orders.Add();
                // Receiver, amount, currency and purpose are read exactly as for the immediate
                // transfer.
                bacSepaOrder.ToAccount = this.CreateReceiverBacAccount("//TRANSACTION/RECEIVER");
                sCurrency = "";
                bacSepaOrder.Amount = XmlDataHelper.GetNodeAmount(this.XmlRequest.DocumentElement, "//TRANSACTION/AMOUNT/VALUE", 0m, ref sCurrency);
                bacSepaOrder.CurrencyCode = sCurrency;
                bacSepaOrder.Purpose = this.CollectSepaPurposeText("//TRANSACTION/PURPOSE");
                // Without a DATE_OF_EXECUTING/DATE in the request, the execution date falls back
                // to the current local time.
                DateTime date = System.DateTime.Now;
                bacSepaMessage.ExecutionDate = XmlDataHelper.GetNodeDate(this.XmlRequest.DocumentElement, "//TRANSACTION/DATE_OF_EXECUTING/DATE", date);
            }
            GC.KeepAlive(this);
            return bacSegment;
        }

        public sealed override void ProcessResultMessage(BACMessage bacMessage)
        {
            // Only type, status and TAN usage are returned; the execution date is not echoed.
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
