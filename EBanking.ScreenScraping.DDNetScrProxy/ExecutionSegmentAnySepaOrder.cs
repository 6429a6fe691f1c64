/*
 * Shared base for the SEPA order segments. It turns parts of the XML request into the library's
 * SEPA message, receiver account and purpose text, and derived classes combine these in their
 * CreateBacSegment overrides. Every helper reads from the XmlRequest given to the constructor,
 * below an XPath prefix that the caller passes. The same code therefore serves whichever element
 * holds the data, for example //TRANSACTION/RECEIVER. The helpers keep no state between calls, and
 * disposal is passed on to ExecutionSegment.
 */
using DDBAC.Net;
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Xml;

namespace EBanking.ScreenScraping.DDNetScrProxy
{
    /// <summary>
    /// The class is abstract and adds helpers only; the derived SEPA segments supply
    /// CreateBacSegment, ProcessResultMessage and the response type.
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
        /// Binds a new SEPA message to an already created segment and to the sender account, and
        /// callers then add orders to its Orders collection. Neither argument is checked, so
        /// callers pass the non-null segment returned by CreateEmptyBacSegment.
        /// </summary>
        protected BACSepaMessage CreateEmptyBacSepaMessage(BACSegment bacSegment, BACAccount bacAccount)
        {
            BACSepaMessage bacSepaMessage = new BACSepaMessage();
            bacSepaMessage.Segment = bacSegment;
            bacSepaMessage.FromAccount = bacAccount;
            // GC.KeepAlive keeps this instance reachable up to this point, so its finalizer cannot
            // run while the method is still working with it.
            GC.KeepAlive(this);
            return bacSepaMessage;
        }

        /// <summary>
        /// Reads a receiver account from the elements below sXPath. Missing nodes give empty
        /// strings, except the currency, which defaults to EUR. For example, with sXPath
        /// //TRANSACTION/RECEIVER the IBAN is read from //TRANSACTION/RECEIVER/ACCOUNT/IBAN.
        /// </summary>
        protected BACAccount CreateReceiverBacAccount(string sXPath)
        {
            BACAccount bacAccount = new BACAccount();
            bacAccount.AccountNumber = XmlDataHelper.GetNodeText(this.XmlRequest.DocumentElement, sXPath + "/ACCOUNT/ACCOUNTID", "");
            bacAccount.Currency = XmlDataHelper.GetNodeText(this.XmlRequest.DocumentElement, sXPath + "/ACCOUNT/ACCOUNTID/@CURRENCY", "EUR");
            bacAccount.BankCode = XmlDataHelper.GetNodeText(this.XmlRequest.DocumentElement, sXPath + "/ACCOUNT/FI", "");
            bacAccount.IBAN = XmlDataHelper.GetNodeText(this.XmlRequest.DocumentElement, sXPath + "/ACCOUNT/IBAN", "");
            bacAccount.BIC = XmlDataHelper.GetNodeText(this.XmlRequest.DocumentElement, sXPath + "/ACCOUNT/BIC", "");
            // The two name lines come from the first and second ADDRESS/NAME elements, not from
            // ACCOUNT/ACCOUNTHOLDER.
            bacAccount.NameEins = XmlDataHelper.GetNodeText(this.XmlRequest.DocumentElement, sXPath + "/ADDRESS/NAME[1]", "");
            bacAccount.NameZwei = XmlDataHelper.GetNodeText(this.XmlRequest.DocumentElement, sXPath + "/ADDRESS/NAME[2]", "");
            GC.KeepAlive(this);
            return bacAccount;
        }

        /// <summary>
        /// Works like CreateReceiverBacAccount, except that the single name comes from
        /// ACCOUNT/ACCOUNTHOLDER and NameZwei is left unset.
        /// </summary>
        protected BACAccount CreateReceiverBacAccountSO(string sXPath)
        {
            BACAccount bacAccount = new BACAccount();
            bacAccount.AccountNumber = XmlDataHelper.GetNodeText(this.XmlRequest.DocumentElement, sXPath + "/ACCOUNT/ACCOUNTID", "");
            bacAccount.Currency = XmlDataHelper.GetNodeText(this.XmlRequest.DocumentElement, sXPath + "/ACCOUNT/ACCOUNTID/@CURRENCY", "EUR");
            bacAccount.BankCode = XmlDataHelper.GetNodeText(this.XmlRequest.DocumentElement, sXPath + "/ACCOUNT/FI", "");
            bacAccount.IBAN = XmlDataHelper.GetNodeText(this.XmlRequest.DocumentElement, sXPath + "/ACCOUNT/IBAN", "");
            bacAccount.BIC = XmlDataHelper.GetNodeText(this.XmlRequest.DocumentElement, sXPath + "/ACCOUNT/BIC", "");
            bacAccount.NameEins = XmlDataHelper.GetNodeText(this.XmlRequest.DocumentElement, sXPath + "/ACCOUNT/ACCOUNTHOLDER", "");
            GC.KeepAlive(this);
            return bacAccount;
        }

        /// <summary>
        /// Joins up to four purpose lines, TEXT[1] to TEXT[4], into one string of at most 140
        /// characters and adds a space after each non-empty line. Each Substring length is the room
        /// that is left, so once 140 characters are reached nothing more is appended and the length
        /// cannot go negative. Example: TEXT[1] "Rent" and TEXT[3] "May", with the others empty,
        /// give "Rent May " with its trailing space. A 150-character TEXT[1] is cut to 140
        /// characters and every later line is dropped.
        /// </summary>
        protected string CollectSepaPurposeText(string sXPath)
        {
            string sPurpose = "";
            string sSeparator = " ";
            string sLine = XmlDataHelper.GetNodeText(this.XmlRequest.DocumentElement, sXPath + "/TEXT[1]", "");
            if (!string.IsNullOrEmpty(sLine))
            {

                sPurpose = sPurpose + sLine.Substring(0, Math.Min(140 - sPurpose.Length, sLine.Length));
                sPurpose = sPurpose + sSeparator.Substring(0, Math.Min(140 - sPurpose.Length, sSeparator.Length));
            }
            sLine = XmlDataHelper.GetNodeText(this.XmlRequest.DocumentElement, sXPath + "/TEXT[2]", "");
            if (!string.IsNullOrEmpty(sLine))
            {

                sPurpose = sPurpose + sLine.Substring(0, Math.Min(140 - sPurpose.Length, sLine.Length));
                sPurpose = sPurpose + sSeparator.Substring(0, Math.Min(140 - sPurpose.Length, sSeparator.Length));
            }
            sLine = XmlDataHelper.GetNodeText(this.XmlRequest.DocumentElement, sXPath + "/TEXT[3]", "");
            if (!string.IsNullOrEmpty(sLine))
            {

                sPurpose = sPurpose + sLine.Substring(0, Math.Min(140 - sPurpose.Length, sLine.Length));
                sPurpose = sPurpose + sSeparator.Substring(0, Math.Min(140 - sPurpose.Length, sSeparator.Length));
            }
            sLine = XmlDataHelper.GetNodeText(this.XmlRequest.DocumentElement, sXPath + "/TEXT[4]", "");
            if (!string.IsNullOrEmpty(sLine))
            {

                sPurpose = sPurpose + sLine.Substring(0, Math.Min(140 - sPurpose.Length, sLine.Length));
                sPurpose = sPurpose + sSeparator.Substring(0, Math.Min(140 - sPurpose.Length, sSeparator.Length));
            }
            // When no line had text, the purpose becomes "---" instead of an empty string.
            if (string.IsNullOrEmpty(sPurpose))
            {
                sPurpose = "---";
            }
            GC.KeepAlive(this);
            return sPurpose;
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // When disposing, this class's resources are released first, and the finally makes
            // base.Dispose(true) run even if that throws. The finalizer path goes straight to
            // base.Dispose(false).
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
