using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Xml;
using DDBAC.Net;

namespace EBanking.ScreenScraping.DDNetScrProxy {
    /// <summary>
    /// Builds the create, change or delete order for one domestic standing order from the
    /// STANDING_ORDER request and writes the result with the bank's standing order reference.
    /// </summary>
    public sealed class ExecutionSegmentNatStandingOrder : ExecutionSegment {
        public ExecutionSegmentNatStandingOrder(XmlDocument xmlRequest) : base(xmlRequest) {}
        private void ReleaseResources() {}
        public sealed override string GetResponseTypeAttr() {
            return "STANDING_ORDER";
        }
        // CreateBacSegment
        public sealed override BACSegment CreateBacSegment(BACContact bacContact) {
            double tmp = 0d;
            BACSegment result;
            BACAccount sender;
            StandingOrderState state;
            string segType;
            string str;
            string s2;
            string s3;
            string s4;
            DateTime date;
            string iso_cur = null;
            // The request state picks the segment type; any state other than create, edit or
            // remove yields no segment at all.
            state = this.GetStandingOrderState("//STANDING_ORDER");
            switch (state) {
                case ExecutionSegment.StandingOrderState.sostatCreate:
                    segType = "HIDAES";
                    break;
                case ExecutionSegment.StandingOrderState.sostatEdit:
                    segType = "HIDANS";
                    break;
                case ExecutionSegment.StandingOrderState.sostatRemove:
                    segType = "HIDALS";
                    break;
                default:
                    return null;
            }
            sender = this.FindSenderBacAccount(bacContact, "//STANDING_ORDER/SENDER");
            // When no segment can be created, none of the fields below are filled and null is
            // returned.
            result = this.CreateEmptyBacSegment(sender, segType);
            if (result != null) {
                result.InsertOrderingAccount(sender);
                iso_cur = "";
                // iso_cur is filled by reference with the currency read alongside the amount, so
                // it must be set before the currency field below is written.
                result["Zahlungsbetrag1", "Wert1"] = (object)XmlDataHelper.GetNodeAmount((XmlNode)this.XmlRequest.DocumentElement, "//STANDING_ORDER/AMOUNT/VALUE", (decimal)tmp, ref iso_cur);
                result["Zahlungsbetrag1", "Waehrung1"] = (object)iso_cur;
                str = "";
                result["EmpfaengerKontoverbindung1", "Kontonummer1"] = (object)XmlDataHelper.GetNodeText(this.XmlRequest.DocumentElement, "//STANDING_ORDER/RECEIVER/ACCOUNT/ACCOUNTID", str);
                str = "";
                result["EmpfaengerKontoverbindung1", "Kreditinstitutcode1"] = (object)XmlDataHelper.GetNodeText(this.XmlRequest.DocumentElement, "//STANDING_ORDER/RECEIVER/ACCOUNT/FI", str);
                str = "";
                result["EmpfaengerNameEins1", "1"] = (object)XmlDataHelper.GetNodeText(this.XmlRequest.DocumentElement, "//STANDING_ORDER/RECEIVER/ACCOUNT/ACCOUNTHOLDER", str);
                str = "";
                result["Textschluessel1", "1"] = (object)XmlDataHelper.GetNodeText(this.XmlRequest.DocumentElement, "//STANDING_ORDER/TRANSACTION_KEY", str);
                str = "";
                result["Textschluesselergaenzung", "1"] = (object)XmlDataHelper.GetNodeText(this.XmlRequest.DocumentElement, "//STANDING_ORDER/TRANSACTION_KEY_SUPPLEMENT", str);
                str = "";
                result["Verwendungszweck1", "Zeile1"] = (object)XmlDataHelper.GetNodeText(this.XmlRequest.DocumentElement, "//STANDING_ORDER/PURPOSE/TEXT[1]", str);
                str = "";
                result["Verwendungszweck1", "Zeile2"] = (object)XmlDataHelper.GetNodeText(this.XmlRequest.DocumentElement, "//STANDING_ORDER/PURPOSE/TEXT[2]", str);
                str = "";
                result["Verwendungszweck1", "Zeile3"] = (object)XmlDataHelper.GetNodeText(this.XmlRequest.DocumentElement, "//STANDING_ORDER/PURPOSE/TEXT[3]", str);
                str = "";
                result["Verwendungszweck1", "Zeile4"] = (object)XmlDataHelper.GetNodeText(this.XmlRequest.DocumentElement, "//STANDING_ORDER/PURPOSE/TEXT[4]", str);
                // Create sends no bank reference because the bank assigns one; edit and remove
                // must name the existing order by its SO_BANK_ID.
                if (state != ExecutionSegment.StandingOrderState.sostatCreate) {
                    str = "";
                    result["Auftragsidentifikation1", "1"] = (object)XmlDataHelper.GetNodeText(this.XmlRequest.DocumentElement, "//STANDING_ORDER/SO_BANK_ID", str);
                }
                // A missing first execution date falls back to the current local time.
                date = DateTime.Now;
                result["Dauerauftragdetails1", "ErstmalsAusfuehrenAm1"] = (object)XmlDataHelper.GetNodeDate(this.XmlRequest.DocumentElement, "//STANDING_ORDER/FIRST_EXECUTION/DATE", date);
                // An absent or empty time unit falls back to "M"; GetNodeTextNoEmpty also replaces
                // an empty value, unlike GetNodeText.
                s2 = "M";
                result["Dauerauftragdetails1", "Zeiteinheit1"] = (object)XmlDataHelper.GetNodeTextNoEmpty(this.XmlRequest.DocumentElement, "//STANDING_ORDER/PERIODE/@DISPOSITION", s2);
                str = "//STANDING_ORDER/PERIODE";
                s3 = "Turnus1";
                s4 = "Dauerauftragdetails1";
                // The interval is read from the text of the PERIODE element itself and falls back
                // to 1 when absent.
                result[s4, s3] = (object)XmlDataHelper.GetNodeInt32(this.XmlRequest.DocumentElement, str, 1);
                str = "//STANDING_ORDER/PERIODE/@POINTOFTIME";
                s3 = "Ausfuehrungstag1";
                s4 = "Dauerauftragdetails1";
                // The execution day comes from the POINTOFTIME attribute of the same element and
                // also falls back to 1.
                result[s4, s3] = (object)XmlDataHelper.GetNodeInt32(this.XmlRequest.DocumentElement, str, 1);
                str = "//STANDING_ORDER/LAST_EXECUTION/DATE";
                // DateTime.MinValue marks an absent last execution date, so an open-ended order
                // leaves the field unset instead of sending a placeholder date.
                date = XmlDataHelper.GetNodeDate(this.XmlRequest.DocumentElement, str, DateTime.MinValue);
                if (date != DateTime.MinValue)
                    result["Dauerauftragdetails1", "LetztmalsAusfuehrenAm1"] = (object)date;
            }
            // Keeps this instance reachable until the segment has been fully built.
            GC.KeepAlive(this);
            return result;
        }
        // ProcessResultMessage
        public sealed override void ProcessResultMessage(BACMessage bacMessage) {
            System.Collections.Generic.IEnumerator<BACTransaction> transactionEnumerator;
            string text;
            BACSegment pResSeg;
            int pos;
            BACTransaction pTransaction;
            string segType;
            StandingOrderState state;
            string s, s2, s3;
            string res_type_name = "TYPE";
            this.XmlResult.DocumentElement.SetAttribute(res_type_name, this.GetResponseTypeAttr());
            XmlDataHelper.CreateStatusElement(this.XmlResult.DocumentElement, bacMessage.ResultCode, MessageStatusToString(bacMessage.ResultSeverity), bacMessage.ResultDisplayString);
            XmlDataHelper.CreateTanUsedElement(this.XmlResult.DocumentElement, this.TanUsed);
            state = this.GetStandingOrderState("//STANDING_ORDER");
            // A removal returns no SO_BANK_ID element; create and edit both report the reference.
            if (state != StandingOrderState.sostatRemove) {
                // The response segment type is the request type without its trailing "S", so
                // HIDAES answers with HIDAE and HIDANS with HIDAN.
                if (state == StandingOrderState.sostatCreate)
                    segType = "HIDAE";
                else
                    segType = "HIDAN";
                text = string.Empty;
                using (transactionEnumerator = bacMessage.Transactions.GetEnumerator()) {
                    // All transactions are scanned and a later match overwrites an earlier one, so
                    // the last matching response segment wins.
                    while (transactionEnumerator.MoveNext()) {
                        pTransaction = transactionEnumerator.Current;
                        pos = pTransaction.ResponseSegments.FindSegmentType(segType, 0);
                        if (pos >= 0) {
                            pResSeg = pTransaction.ResponseSegments[pos];
                            if (pResSeg != null)
                                text = pResSeg.GetDEString("Auftragsidentifikation", 1);
                        }
                    }
                }
                // When the bank returns no reference, the one sent in the request is echoed back;
                // on create that is usually empty.
                if (string.IsNullOrEmpty(text) == true) {
                    s = "";
                    s2 = "//STANDING_ORDER/SO_BANK_ID";
                    text = XmlDataHelper.GetNodeText(this.XmlRequest.DocumentElement, s2, s);
                }
                s3 = "SO_BANK_ID";
                XmlDataHelper.CreateElement(this.XmlResult.DocumentElement, s3).InnerText = text;
            }
            GC.KeepAlive(this);
        }
        [HandleProcessCorruptedStateExceptions]
        protected sealed override void Dispose([MarshalAs(UnmanagedType.U1)] bool A_0) {
            if (A_0) {
                try {
                    this.ReleaseResources();
                } finally {
                    base.Dispose(true);
                }
            } else
                base.Dispose(false);
        }
    }
}
