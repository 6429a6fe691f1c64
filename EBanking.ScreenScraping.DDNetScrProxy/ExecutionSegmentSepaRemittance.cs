using DDBAC.Net;
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Xml;

namespace EBanking.ScreenScraping.DDNetScrProxy
{
    /// <summary>
    /// Sends one immediate SEPA transfer built from the TRANSACTION request and reports only status
    /// and TAN use.
    /// </summary>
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
            double tmp = 0.0;
            BACSegment bACSegment = null;
            string text = null;
            BACAccount bACAccount = this.FindSenderBacAccount(bacContact, "//TRANSACTION/SENDER");
            bACSegment = this.CreateEmptyBacSegment(bACAccount, "HICCSS");
            if (bACSegment != null)
            {
                BACSepaMessage bACSepaMessage = this.CreateEmptyBacSepaMessage(bACSegment, bACAccount);
                // Exactly one order is added to the message, so each request makes a single
                // transfer.
                BACSepaOrder bACSepaOrder = bACSepaMessage.Orders.Add();
                bACSepaOrder.ToAccount = this.CreateReceiverBacAccount("//TRANSACTION/RECEIVER");
                text = "";
                // text receives the currency read with the amount by reference; a missing amount
                // falls back to 0.
                bACSepaOrder.Amount = XmlDataHelper.GetNodeAmount(this.XmlRequest.DocumentElement, "//TRANSACTION/AMOUNT/VALUE", (decimal)tmp, ref text);
                bACSepaOrder.CurrencyCode = text;
                bACSepaOrder.Purpose = this.CollectSepaPurposeText("//TRANSACTION/PURPOSE");
            }
            GC.KeepAlive(this);
            return bACSegment;
        }

        /// <summary>
        /// An immediate transfer has no bank reference to return, so the result holds only the
        /// type, status and TAN use.
        /// </summary>
        public sealed override void ProcessResultMessage(BACMessage bacMessage)
        {
            string res_type_name = "TYPE";
            this.XmlResult.DocumentElement.SetAttribute(res_type_name, this.GetResponseTypeAttr());
            XmlDataHelper.CreateStatusElement(this.XmlResult.DocumentElement, bacMessage.ResultCode, MessageStatusToString(bacMessage.ResultSeverity), bacMessage.ResultDisplayString);
            XmlDataHelper.CreateTanUsedElement(this.XmlResult.DocumentElement, this.TanUsed);
            GC.KeepAlive(this);
        }
        [HandleProcessCorruptedStateExceptions]
        protected sealed override void Dispose([MarshalAs(UnmanagedType.U1)] bool A_0)
        {
            if (A_0)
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
