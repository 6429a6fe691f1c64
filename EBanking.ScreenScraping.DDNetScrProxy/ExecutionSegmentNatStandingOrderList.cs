using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Xml;
using DDBAC.Net;

namespace EBanking.ScreenScraping.DDNetScrProxy {
    /// <summary>
    /// Lists all domestic standing orders of the sender account and writes each one as a
    /// STANDING_ORDER element under STANDING_ORDERS.
    /// </summary>
    public sealed class ExecutionSegmentNatStandingOrderList : ExecutionSegment {
        public ExecutionSegmentNatStandingOrderList(XmlDocument xmlRequest) : base(xmlRequest) {}
        private void ReleaseResources() {}
        public sealed override string GetResponseTypeAttr() {
            return "STANDING_ORDERS";
        }
        // CreateBacSegment
        public sealed override BACSegment CreateBacSegment(BACContact bacContact) {
            BACSegment result;
            BACAccount sender;
            // The sender account is looked up from the TRANSACTION element rather than a
            // STANDING_ORDER element.
            sender = this.FindSenderBacAccount(bacContact, "//TRANSACTION");
            result = this.CreateEmptyBacSegment(sender, "HIDABS");
            if (result != null)
                result.InsertOrderingAccount(sender);
            GC.KeepAlive(this);
            return result;
        }
        // ProcessResultMessage
        public sealed override void ProcessResultMessage(BACMessage bacMessage) {
            BACSegment pResSeg;
            XmlElement pStandingOrderProto;
            IEnumerator<BACSegment> segmentEnumerator;
            int lPos;
            IEnumerator<BACTransaction> transactionEnumerator;
            int lMax;
            decimal dTmp;
            string text;
            string s3;
            string text2;
            string text3;
            string s7;
            string s8;
            DateTime dttm;
            int tm;
            XmlElement xel;
            string s9;
            string s10;
            string s11;
            string s12;
            string s13;
            XmlElement pStandingOrders;
            string s14 = "<RESPONSE TYPE='STANDING_ORDERS'><STANDING_ORDERS></STANDING_ORDERS></RESPONSE>";
            // Loading this skeleton replaces any earlier result document, so the response always
            // starts with an empty STANDING_ORDERS list.
            this.XmlResult.LoadXml(s14);
            XmlDataHelper.CreateStatusElement(this.XmlResult.DocumentElement, bacMessage.ResultCode, MessageStatusToString(bacMessage.ResultSeverity), bacMessage.ResultDisplayString);
            s13 = "//STANDING_ORDERS";
            pStandingOrders = (XmlElement)this.XmlResult.DocumentElement.SelectSingleNode(s13);
            using (transactionEnumerator = bacMessage.Transactions.GetEnumerator()) {
                while (transactionEnumerator.MoveNext()) {
                    using (segmentEnumerator = transactionEnumerator.Current.ResponseSegments.GetEnumerator()) {
                        while (segmentEnumerator.MoveNext()) {
                            pResSeg = segmentEnumerator.Current;
                            s12 = "HIDAB";
                            // Only HIDAB segments hold standing orders; other response segments in
                            // the same transaction are skipped.
                            if (pResSeg.Type != s12)
                                continue;
                            // The template gives every element and attribute a default, so the
                            // later SetNode calls only have to overwrite existing nodes; absent
                            // fields keep these defaults.
                            pStandingOrderProto = XmlDataHelper.CreateElementFromTemplate(pStandingOrders, "<STANDING_ORDER><TRANSACTION_ID/><SO_BANK_ID/><STATE>new</STATE><AMOUNT><VALUE CURRENCY='EUR' PREFIX='+'>0.00</VALUE></AMOUNT><PURPOSE/><PROGRAM/><STATE_OF_EXECUTION/><STATE_OF_EXECUTION_DESC/><DATE_CREATION><DATE YEAR='1970' MONTH='01' DAY='01'/></DATE_CREATION><TRANSACTION_KEY/><TRANSACTION_KEY_SUPPLEMENT/><DESTINATION/><SENDING_ID/><DBSTATE/><SENDER><ADDRESS><NAME/></ADDRESS><ACCOUNT><ACCOUNTHOLDER/><FK_ID/><ACCOUNTID CURRENCY='EUR'/><FI NAME=''/><IBAN/><BIC/></ACCOUNT></SENDER><RECEIVER><ADDRESS><NAME/></ADDRESS><ACCOUNT><ACCOUNTHOLDER/><FK_ID/><ACCOUNTID CURRENCY='EUR'/><FI NAME=''/><IBAN/><BIC/></ACCOUNT></RECEIVER><FIRST_EXECUTION><DATE YEAR='1970' MONTH='01' DAY='01'/></FIRST_EXECUTION><LAST_EXECUTION><DATE DAY='' MONTH='' YEAR=''/></LAST_EXECUTION><PERIODE DISPOSITION='' POINTOFTIME=''/></STANDING_ORDER>");
                            if (pResSeg.IsDENull("Auftragsidentifikation", 1) == false) {
                                s11 = "SO_BANK_ID";
                                XmlDataHelper.SetNodeText(pStandingOrderProto, s11, pResSeg.GetDEString("Auftragsidentifikation", 1));
                            }
                            // Every order returned by the bank is reported as active, replacing
                            // the template's "new".
                            XmlDataHelper.SetNodeText(pStandingOrderProto, "STATE", "active");
                            s10 = "Wert";
                            dTmp = pResSeg.GetGDDecimal(pResSeg.FindDEGPos("Zahlungsbetrag", 1), s10, 1);
                            s9 = "Waehrung";
                            s8 = pResSeg.GetGDString(pResSeg.FindDEGPos("Zahlungsbetrag", 1), s9, 1);
                            XmlDataHelper.SetNodeAmount(pStandingOrderProto, "AMOUNT/VALUE", dTmp, s8);
                            xel = (XmlElement)pStandingOrderProto.SelectSingleNode("PURPOSE");
                            lPos = pResSeg.FindDEGPos("Verwendungszweck", 1);
                            // FindDEGPos returns -1 when the segment has no purpose group; the
                            // PURPOSE element then stays empty.
                            if (lPos != -1) {
                                // Purpose lines are numbered from 1, so the loop runs from 1 up to
                                // and including lMax.
                                lMax = pResSeg.GetMaxGD(lPos);
                                tm = 1;
                                while (tm <= lMax) {
                                    XmlDataHelper.CreatePurposeTextElement(xel, pResSeg.GetGDString(lPos, "Zeile", tm));
                                    tm = tm + 1;
                                }
                            }
                            XmlDataHelper.SetNodeText(pStandingOrderProto, "STATE_OF_EXECUTION", "1");
                            // The bank does not return a creation date, so the time of the listing
                            // is written instead.
                            dttm = DateTime.Now;
                            XmlDataHelper.SetNodeDate(pStandingOrderProto, "DATE_CREATION/DATE", dttm);
                            s7 = "TRANSACTION_KEY";
                            XmlDataHelper.SetNodeInt32(pStandingOrderProto, s7, pResSeg.GetDEInteger("Textschluessel", 1));
                            // The supplement is optional; when null the template's empty
                            // TRANSACTION_KEY_SUPPLEMENT stays.
                            if (pResSeg.IsDENull("Textschluesselergaenzung", 1) == false) {
                                s3 = "TRANSACTION_KEY_SUPPLEMENT";
                                XmlDataHelper.SetNodeInt32(pStandingOrderProto, s3, pResSeg.GetDEInteger("Textschluesselergaenzung", 1));
                            }
                            text3 = "Kreditinstitutcode";
                            // The segment's ordering account is written to SENDER, and its receiver
                            // account and name below are written to RECEIVER, as a new order reads
                            // them.
                            text2 = "SENDER/ACCOUNT/FI";
                            XmlDataHelper.SetNodeText(pStandingOrderProto, text2, pResSeg.GetGDString(pResSeg.FindDEGPos("AuftraggeberKontoverbindung", 1), text3, 1));
                            text = "Kontonummer";
                            s3 = "SENDER/ACCOUNT/ACCOUNTID";
                            XmlDataHelper.SetNodeText(pStandingOrderProto, s3, pResSeg.GetGDString(pResSeg.FindDEGPos("AuftraggeberKontoverbindung", 1), text, 1));
                            text = "Waehrung";
                            s3 = "SENDER/ACCOUNT/ACCOUNTID/@CURRENCY";
                            // Both account currencies are taken from the payment amount's
                            // currency, because the account groups are read without one.
                            XmlDataHelper.SetNodeText(pStandingOrderProto, s3, pResSeg.GetGDString(pResSeg.FindDEGPos("Zahlungsbetrag", 1), text, 1));
                            s3 = "RECEIVER/ADDRESS/NAME";
                            XmlDataHelper.SetNodeText(pStandingOrderProto, s3, pResSeg.GetDEString("EmpfaengerNameEins", 1));
                            text = "Kreditinstitutcode";
                            s3 = "RECEIVER/ACCOUNT/FI";
                            XmlDataHelper.SetNodeText(pStandingOrderProto, s3, pResSeg.GetGDString(pResSeg.FindDEGPos("EmpfaengerKontoverbindung", 1), text, 1));
                            s3 = "RECEIVER/ACCOUNT/ACCOUNTHOLDER";
                            XmlDataHelper.SetNodeText(pStandingOrderProto, s3, pResSeg.GetDEString("EmpfaengerNameEins", 1));
                            s3 = "Kontonummer";
                            text = "RECEIVER/ACCOUNT/ACCOUNTID";
                            XmlDataHelper.SetNodeText(pStandingOrderProto, text, pResSeg.GetGDString(pResSeg.FindDEGPos("EmpfaengerKontoverbindung", 1), s3, 1));
                            s3 = "Waehrung";
                            text = "RECEIVER/ACCOUNT/ACCOUNTID/@CURRENCY";
                            XmlDataHelper.SetNodeText(pStandingOrderProto, text, pResSeg.GetGDString(pResSeg.FindDEGPos("Zahlungsbetrag", 1), s3, 1));
                            s3 = "ErstmalsAusfuehrenAm";
                            dttm = pResSeg.GetGDDate(pResSeg.FindDEGPos("Dauerauftragdetails", 1), s3, 1);
                            XmlDataHelper.SetNodeDate(pStandingOrderProto, "FIRST_EXECUTION/DATE", dttm);
                            s3 = "LetztmalsAusfuehrenAm";
                            // The last execution date is optional; without it LAST_EXECUTION keeps
                            // empty DAY, MONTH and YEAR attributes, which marks an open-ended
                            // order.
                            if (pResSeg.IsGDNull(pResSeg.FindDEGPos("Dauerauftragdetails", 1), s3, 1) == false) {
                                text = "LetztmalsAusfuehrenAm";
                                dttm = pResSeg.GetGDDate(pResSeg.FindDEGPos("Dauerauftragdetails", 1), text, 1);
                                XmlDataHelper.SetNodeDate(pStandingOrderProto, "LAST_EXECUTION/DATE", dttm);
                            }
                            s3 = "Zeiteinheit";
                            text = "PERIODE/@DISPOSITION";
                            XmlDataHelper.SetNodeText(pStandingOrderProto, text, pResSeg.GetGDString(pResSeg.FindDEGPos("Dauerauftragdetails", 1), s3, 1));
                            text = "Ausfuehrungstag";
                            s3 = "PERIODE/@POINTOFTIME";
                            XmlDataHelper.SetNodeInt32(pStandingOrderProto, s3, pResSeg.GetGDInteger(pResSeg.FindDEGPos("Dauerauftragdetails", 1), text, 1));
                            s3 = "Turnus";
                            text = "PERIODE";
                            // The interval goes into the text of PERIODE, while the time unit and
                            // day are its DISPOSITION and POINTOFTIME attributes.
                            XmlDataHelper.SetNodeInt32(pStandingOrderProto, text, pResSeg.GetGDInteger(pResSeg.FindDEGPos("Dauerauftragdetails", 1), s3, 1));
                        }
                    }
                }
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
