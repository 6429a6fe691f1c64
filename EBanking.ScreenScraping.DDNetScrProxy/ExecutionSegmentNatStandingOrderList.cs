/*
 * Requests the list of a sender account's national standing orders and turns the bank's answer
 * into a STANDING_ORDERS XML result. CreateBacSegment sends an HIDABS segment for the account
 * found under //TRANSACTION. ProcessResultMessage walks every HIDAB response segment of every
 * transaction and adds one STANDING_ORDER element per segment, each filled from a fixed template.
 * The paths it writes are the ones ExecutionSegmentNatStandingOrder reads: SO_BANK_ID,
 * AMOUNT/VALUE, RECEIVER/ACCOUNT, FIRST_EXECUTION, LAST_EXECUTION, and PERIODE with its
 * attributes.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Xml;
using DDBAC.Net;

namespace EBanking.ScreenScraping.DDNetScrProxy {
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
            // The sender is searched under //TRANSACTION itself, not under a SENDER child as the
            // SEPA segments do.
            sender = this.FindSenderBacAccount(bacContact, "//TRANSACTION");
            // The list request carries only the ordering account; no other field is set.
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
            decimal decAmount;
            string sCurrency;
            DateTime dttm;
            int iLine;
            XmlElement xelPurpose;
            XmlElement pStandingOrders;
            // LoadXml replaces the whole result document, so anything written to XmlResult earlier
            // is discarded. Unlike the single-order segments, no TAN-used element is added.
            this.XmlResult.LoadXml("<RESPONSE TYPE='STANDING_ORDERS'><STANDING_ORDERS></STANDING_ORDERS></RESPONSE>");
            XmlDataHelper.CreateStatusElement(this.XmlResult.DocumentElement, bacMessage.ResultCode, MessageStatusToString(bacMessage.ResultSeverity), bacMessage.ResultDisplayString);
            // Every order found is appended below this one STANDING_ORDERS element. With no HIDAB
            // segments it stays empty and only the status is reported.
            pStandingOrders = (XmlElement)this.XmlResult.DocumentElement.SelectSingleNode("//STANDING_ORDERS");
            using (transactionEnumerator = bacMessage.Transactions.GetEnumerator()) {
                while (transactionEnumerator.MoveNext()) {
                    using (segmentEnumerator = transactionEnumerator.Current.ResponseSegments.GetEnumerator()) {
                        while (segmentEnumerator.MoveNext()) {
                            pResSeg = segmentEnumerator.Current;
                            // Response segments of any other type in the same transaction are
                            // skipped.
                            if (pResSeg.Type != "HIDAB")
                                continue;
                            // The template supplies a default for every field the code below may
                            // leave untouched, such as EUR currencies, placeholder dates and empty
                            // LAST_EXECUTION and PERIODE attributes.
                            pStandingOrderProto = XmlDataHelper.CreateElementFromTemplate(pStandingOrders, "<STANDING_ORDER><TRANSACTION_ID/><SO_BANK_ID/><STATE>new</STATE><AMOUNT><VALUE CURRENCY='EUR' PREFIX='+'>0.00</VALUE></AMOUNT><PURPOSE/><PROGRAM/><STATE_OF_EXECUTION/><STATE_OF_EXECUTION_DESC/><DATE_CREATION><DATE YEAR='1970' MONTH='01' DAY='01'/></DATE_CREATION><TRANSACTION_KEY/><TRANSACTION_KEY_SUPPLEMENT/><DESTINATION/><SENDING_ID/><DBSTATE/><SENDER><ADDRESS><NAME/></ADDRESS><ACCOUNT><ACCOUNTHOLDER/><FK_ID/><ACCOUNTID CURRENCY='EUR'/><FI NAME=''/><IBAN/><BIC/></ACCOUNT></SENDER><RECEIVER><ADDRESS><NAME/></ADDRESS><ACCOUNT><ACCOUNTHOLDER/><FK_ID/><ACCOUNTID CURRENCY='EUR'/><FI NAME=''/><IBAN/><BIC/></ACCOUNT></RECEIVER><FIRST_EXECUTION><DATE YEAR='1970' MONTH='01' DAY='01'/></FIRST_EXECUTION><LAST_EXECUTION><DATE DAY='' MONTH='' YEAR=''/></LAST_EXECUTION><PERIODE DISPOSITION='' POINTOFTIME=''/></STANDING_ORDER>");
                            // The bank order ID is optional in the response; without it SO_BANK_ID
                            // stays empty.
                            if (pResSeg.IsDENull("Auftragsidentifikation", 1) == false) {
                                XmlDataHelper.SetNodeText(pStandingOrderProto, "SO_BANK_ID", pResSeg.GetDEString("Auftragsidentifikation", 1));
                            }
                            // Every listed order is marked active, replacing the template's "new".
                            XmlDataHelper.SetNodeText(pStandingOrderProto, "STATE", "active");
                            // The same Zahlungsbetrag group supplies both the value and the
                            // currency, which SetNodeAmount writes together.
                            decAmount = pResSeg.GetGDDecimal(pResSeg.FindDEGPos("Zahlungsbetrag", 1), "Wert", 1);
                            sCurrency = pResSeg.GetGDString(pResSeg.FindDEGPos("Zahlungsbetrag", 1), "Waehrung", 1);
                            XmlDataHelper.SetNodeAmount(pStandingOrderProto, "AMOUNT/VALUE", decAmount, sCurrency);
                            xelPurpose = (XmlElement)pStandingOrderProto.SelectSingleNode("PURPOSE");
                            lPos = pResSeg.FindDEGPos("Verwendungszweck", 1);
                            if (lPos != -1) {
                                lMax = pResSeg.GetMaxGD(lPos);
                                iLine = 1;
                                while (iLine <= lMax) {
                                    XmlDataHelper.CreatePurposeTextElement(xelPurpose, pResSeg.GetGDString(lPos, "Zeile", iLine));
                                    iLine = iLine + 1;
                                }
                            }
                            // Execution state and creation date are not taken from the bank: the
                            // state is fixed at "1" and the creation date is the processing time.
                            XmlDataHelper.SetNodeText(pStandingOrderProto, "STATE_OF_EXECUTION", "1");
                            dttm = DateTime.Now;
                            XmlDataHelper.SetNodeDate(pStandingOrderProto, "DATE_CREATION/DATE", dttm);
                            // The text key is always written, but its supplement only when
                            // present; otherwise that element stays empty.
                            XmlDataHelper.SetNodeInt32(pStandingOrderProto, "TRANSACTION_KEY", pResSeg.GetDEInteger("Textschluessel", 1));
                            if (pResSeg.IsDENull("Textschluesselergaenzung", 1) == false) {
                                XmlDataHelper.SetNodeInt32(pStandingOrderProto, "TRANSACTION_KEY_SUPPLEMENT", pResSeg.GetDEInteger("Textschluesselergaenzung", 1));
                            }
                            // The segment's ordering account is written to SENDER, and its receiver
                            // account and name below are written to RECEIVER, as a new order reads
                            // them.
                            XmlDataHelper.SetNodeText(pStandingOrderProto, "SENDER/ACCOUNT/FI", pResSeg.GetGDString(pResSeg.FindDEGPos("AuftraggeberKontoverbindung", 1), "Kreditinstitutcode", 1));
                            XmlDataHelper.SetNodeText(pStandingOrderProto, "SENDER/ACCOUNT/ACCOUNTID", pResSeg.GetGDString(pResSeg.FindDEGPos("AuftraggeberKontoverbindung", 1), "Kontonummer", 1));
                            // The sender and the receiver account currencies are both set to the
                            // currency of the payment amount.
                            XmlDataHelper.SetNodeText(pStandingOrderProto, "SENDER/ACCOUNT/ACCOUNTID/@CURRENCY", pResSeg.GetGDString(pResSeg.FindDEGPos("Zahlungsbetrag", 1), "Waehrung", 1));
                            // The receiver name goes to both ADDRESS/NAME and
                            // ACCOUNT/ACCOUNTHOLDER. ACCOUNTHOLDER is the path that
                            // ExecutionSegmentNatStandingOrder sends as EmpfaengerNameEins.
                            XmlDataHelper.SetNodeText(pStandingOrderProto, "RECEIVER/ADDRESS/NAME", pResSeg.GetDEString("EmpfaengerNameEins", 1));
                            XmlDataHelper.SetNodeText(pStandingOrderProto, "RECEIVER/ACCOUNT/FI", pResSeg.GetGDString(pResSeg.FindDEGPos("EmpfaengerKontoverbindung", 1), "Kreditinstitutcode", 1));
                            XmlDataHelper.SetNodeText(pStandingOrderProto, "RECEIVER/ACCOUNT/ACCOUNTHOLDER", pResSeg.GetDEString("EmpfaengerNameEins", 1));
                            XmlDataHelper.SetNodeText(pStandingOrderProto, "RECEIVER/ACCOUNT/ACCOUNTID", pResSeg.GetGDString(pResSeg.FindDEGPos("EmpfaengerKontoverbindung", 1), "Kontonummer", 1));
                            XmlDataHelper.SetNodeText(pStandingOrderProto, "RECEIVER/ACCOUNT/ACCOUNTID/@CURRENCY", pResSeg.GetGDString(pResSeg.FindDEGPos("Zahlungsbetrag", 1), "Waehrung", 1));
                            // The first execution date is always written. The last one is written
                            // only when the bank gave it; otherwise LAST_EXECUTION keeps the
                            // template's empty DAY, MONTH and YEAR.
                            dttm = pResSeg.GetGDDate(pResSeg.FindDEGPos("Dauerauftragdetails", 1), "ErstmalsAusfuehrenAm", 1);
                            XmlDataHelper.SetNodeDate(pStandingOrderProto, "FIRST_EXECUTION/DATE", dttm);
                            if (pResSeg.IsGDNull(pResSeg.FindDEGPos("Dauerauftragdetails", 1), "LetztmalsAusfuehrenAm", 1) == false) {
                                dttm = pResSeg.GetGDDate(pResSeg.FindDEGPos("Dauerauftragdetails", 1), "LetztmalsAusfuehrenAm", 1);
                                XmlDataHelper.SetNodeDate(pStandingOrderProto, "LAST_EXECUTION/DATE", dttm);
                            }
                            // Zeiteinheit becomes the DISPOSITION attribute, Ausfuehrungstag the
                            // POINTOFTIME attribute and Turnus the text of PERIODE. This is the
                            // reverse of the mapping in ExecutionSegmentNatStandingOrder, so a
                            // listed order can be sent back for editing.
                            XmlDataHelper.SetNodeText(pStandingOrderProto, "PERIODE/@DISPOSITION", pResSeg.GetGDString(pResSeg.FindDEGPos("Dauerauftragdetails", 1), "Zeiteinheit", 1));
                            XmlDataHelper.SetNodeInt32(pStandingOrderProto, "PERIODE/@POINTOFTIME", pResSeg.GetGDInteger(pResSeg.FindDEGPos("Dauerauftragdetails", 1), "Ausfuehrungstag", 1));
                            XmlDataHelper.SetNodeInt32(pStandingOrderProto, "PERIODE", pResSeg.GetGDInteger(pResSeg.FindDEGPos("Dauerauftragdetails", 1), "Turnus", 1));
                        }
                    }
                }
            }
            GC.KeepAlive(this);
        }
        [HandleProcessCorruptedStateExceptions]
        protected sealed override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
            // Own cleanup runs first, then base disposal in a finally so that it runs even if the
            // cleanup fails.
            if (disposing) {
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
