using DDBAC.Net;
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Xml;

namespace EBanking.ScreenScraping.DDNetScrProxy
{
    /// <summary>
    /// Shared helpers for SEPA transfers: wrapping a segment in a SEPA message, building the
    /// receiver account from request XML, and joining purpose lines.
    /// </summary>
    public abstract class ExecutionSegmentAnySepaOrder : ExecutionSegment
    {
        public ExecutionSegmentAnySepaOrder(XmlDocument xmlRequest) : base(xmlRequest)
        {
        }

        private void ReleaseResources()
        {
        }

        /// <summary>
        /// The message holds the segment and the sender account; callers add orders to it after
        /// this returns.
        /// </summary>
        protected BACSepaMessage CreateEmptyBacSepaMessage(BACSegment bacSegment, BACAccount bacAccount)
        {
            BACSepaMessage bACSepaMessage = new BACSepaMessage();
            bACSepaMessage.Segment = bacSegment;
            bACSepaMessage.FromAccount = bacAccount;
            GC.KeepAlive(this);
            return bACSepaMessage;
        }

        /// <summary>
        /// Reads the receiver from ADDRESS/NAME lines; the currency falls back to EUR and every
        /// other field to an empty string.
        /// </summary>
        protected BACAccount CreateReceiverBacAccount(string sXPath)
        {
            BACAccount bACAccount = new BACAccount();
            string text = "";
            bACAccount.AccountNumber = XmlDataHelper.GetNodeText(this.XmlRequest.DocumentElement, sXPath + "/ACCOUNT/ACCOUNTID", text);
            string text2 = "EUR";
            bACAccount.Currency = XmlDataHelper.GetNodeText(this.XmlRequest.DocumentElement, sXPath + "/ACCOUNT/ACCOUNTID/@CURRENCY", text2);
            text = "";
            bACAccount.BankCode = XmlDataHelper.GetNodeText(this.XmlRequest.DocumentElement, sXPath + "/ACCOUNT/FI", text);
            text = "";
            bACAccount.IBAN = XmlDataHelper.GetNodeText(this.XmlRequest.DocumentElement, sXPath + "/ACCOUNT/IBAN", text);
            text = "";
            bACAccount.BIC = XmlDataHelper.GetNodeText(this.XmlRequest.DocumentElement, sXPath + "/ACCOUNT/BIC", text);
            text = "";
            bACAccount.NameEins = XmlDataHelper.GetNodeText(this.XmlRequest.DocumentElement, sXPath + "/ADDRESS/NAME[1]", text);
            text = "";
            bACAccount.NameZwei = XmlDataHelper.GetNodeText(this.XmlRequest.DocumentElement, sXPath + "/ADDRESS/NAME[2]", text);
            GC.KeepAlive(this);
            return bACAccount;
        }

        /// <summary>
        /// Same as CreateReceiverBacAccount except that the single name comes from
        /// ACCOUNT/ACCOUNTHOLDER and no second name is set.
        /// </summary>
        protected BACAccount CreateReceiverBacAccountSO(string sXPath)
        {
            BACAccount bACAccount = new BACAccount();
            string text = "";
            bACAccount.AccountNumber = XmlDataHelper.GetNodeText(this.XmlRequest.DocumentElement, sXPath + "/ACCOUNT/ACCOUNTID", text);
            string text2 = "EUR";
            bACAccount.Currency = XmlDataHelper.GetNodeText(this.XmlRequest.DocumentElement, sXPath + "/ACCOUNT/ACCOUNTID/@CURRENCY", text2);
            text = "";
            bACAccount.BankCode = XmlDataHelper.GetNodeText(this.XmlRequest.DocumentElement, sXPath + "/ACCOUNT/FI", text);
            text = "";
            bACAccount.IBAN = XmlDataHelper.GetNodeText(this.XmlRequest.DocumentElement, sXPath + "/ACCOUNT/IBAN", text);
            text = "";
            bACAccount.BIC = XmlDataHelper.GetNodeText(this.XmlRequest.DocumentElement, sXPath + "/ACCOUNT/BIC", text);
            text = "";
            bACAccount.NameEins = XmlDataHelper.GetNodeText(this.XmlRequest.DocumentElement, sXPath + "/ACCOUNT/ACCOUNTHOLDER", text);
            GC.KeepAlive(this);
            return bACAccount;
        }

        /// <summary>
        /// Joins up to four purpose lines into one text of at most 140 characters. Each non-empty
        /// line is followed by one space, and every append is cut to the room left. Example: a
        /// 138-character first line leaves 2 characters, so only the first 2 characters of the
        /// second line fit and its trailing space is dropped.
        /// </summary>
        protected string CollectSepaPurposeText(string sXPath)
        {
            string s = "";
            string text = s;
            string text2 = " ";
            string text3 = XmlDataHelper.GetNodeText(this.XmlRequest.DocumentElement, sXPath + "/TEXT[1]", s);
            if (!string.IsNullOrEmpty(text3))
            {

                // Math.Min keeps the Substring length within the remaining room, so it never
                // exceeds 140 characters or runs past the line's end.
                text = text + text3.Substring(0, Math.Min(140 - text.Length, text3.Length));
                text = text + text2.Substring(0, Math.Min(140 - text.Length, text2.Length));
            }
            text3 = XmlDataHelper.GetNodeText(this.XmlRequest.DocumentElement, sXPath + "/TEXT[2]", s);
            if (!string.IsNullOrEmpty(text3))
            {

                text = text + text3.Substring(0, Math.Min(140 - text.Length, text3.Length));
                text = text + text2.Substring(0, Math.Min(140 - text.Length, text2.Length));
            }
            text3 = XmlDataHelper.GetNodeText(this.XmlRequest.DocumentElement, sXPath + "/TEXT[3]", s);
            if (!string.IsNullOrEmpty(text3))
            {

                text = text + text3.Substring(0, Math.Min(140 - text.Length, text3.Length));
                text = text + text2.Substring(0, Math.Min(140 - text.Length, text2.Length));
            }
            text3 = XmlDataHelper.GetNodeText(this.XmlRequest.DocumentElement, sXPath + "/TEXT[4]", s);
            if (!string.IsNullOrEmpty(text3))
            {

                text = text + text3.Substring(0, Math.Min(140 - text.Length, text3.Length));
                text = text + text2.Substring(0, Math.Min(140 - text.Length, text2.Length));
            }
            // When all four lines are empty or absent, "---" is sent instead of an empty purpose.
            if (string.IsNullOrEmpty(text))
            {
                text = "---";
            }
            GC.KeepAlive(this);
            return text;
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool A_0)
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
