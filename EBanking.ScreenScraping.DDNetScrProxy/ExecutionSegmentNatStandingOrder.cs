/*
 * Builds a national standing-order request segment from the //STANDING_ORDER element of the XML
 * request and writes the bank's answer back to the XML result. CreateBacSegment chooses the
 * segment type from the order state (create, edit or remove) and fills in the amount, receiver,
 * text key, purpose and schedule. ProcessResultMessage reads the same state again to decide
 * whether to look for a bank order ID in the response. Both methods read only XmlRequest, so the
 * state seen when sending and the state seen when processing the result agree as long as the
 * request is unchanged.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Xml;
using DDBAC.Net;

namespace EBanking.ScreenScraping.DDNetScrProxy {
    public sealed class ExecutionSegmentNatStandingOrder : ExecutionSegment {
        public ExecutionSegmentNatStandingOrder(XmlDocument xmlRequest) : base(xmlRequest) {}
        private void ReleaseResources() {}
        public sealed override string GetResponseTypeAttr() {
            return "STANDING_ORDER";
        }
        // CreateBacSegment
        public sealed override BACSegment CreateBacSegment(BACContact bacContact) {
            BACSegment result;
            BACAccount sender;
            StandingOrderState state;
            string segType;
            DateTime date;
            string iso_cur = null;
            state = this.GetStandingOrderState("//STANDING_ORDER");
            // Create maps to HIDAES, edit to HIDANS and remove to HIDALS. Any other state returns
            // null before the sender account is looked up.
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
            // A null segment skips all field filling and is returned as null.
            result = this.CreateEmptyBacSegment(sender, segType);
            if (result != null) {
                result.InsertOrderingAccount(sender);
                // GetNodeAmount writes the currency it finds into iso_cur, which is then stored as
                // the currency of the amount.
                iso_cur = "";
                result["Zahlungsbetrag1", "Wert1"] = XmlDataHelper.GetNodeAmount(this.XmlRequest.DocumentElement, "//STANDING_ORDER/AMOUNT/VALUE", 0m, ref iso_cur);
                result["Zahlungsbetrag1", "Waehrung1"] = iso_cur;
                result["EmpfaengerKontoverbindung1", "Kontonummer1"] = XmlDataHelper.GetNodeText(this.XmlRequest.DocumentElement, "//STANDING_ORDER/RECEIVER/ACCOUNT/ACCOUNTID", "");
                result["EmpfaengerKontoverbindung1", "Kreditinstitutcode1"] = XmlDataHelper.GetNodeText(this.XmlRequest.DocumentElement, "//STANDING_ORDER/RECEIVER/ACCOUNT/FI", "");
                result["EmpfaengerNameEins1", "1"] = XmlDataHelper.GetNodeText(this.XmlRequest.DocumentElement, "//STANDING_ORDER/RECEIVER/ACCOUNT/ACCOUNTHOLDER", "");
                result["Textschluessel1", "1"] = XmlDataHelper.GetNodeText(this.XmlRequest.DocumentElement, "//STANDING_ORDER/TRANSACTION_KEY", "");
                result["Textschluesselergaenzung", "1"] = XmlDataHelper.GetNodeText(this.XmlRequest.DocumentElement, "//STANDING_ORDER/TRANSACTION_KEY_SUPPLEMENT", "");
                // The four purpose lines are copied one to one into Zeile1 to Zeile4, without the
                // 140-character joining used for SEPA orders.
                result["Verwendungszweck1", "Zeile1"] = XmlDataHelper.GetNodeText(this.XmlRequest.DocumentElement, "//STANDING_ORDER/PURPOSE/TEXT[1]", "");
                result["Verwendungszweck1", "Zeile2"] = XmlDataHelper.GetNodeText(this.XmlRequest.DocumentElement, "//STANDING_ORDER/PURPOSE/TEXT[2]", "");
                result["Verwendungszweck1", "Zeile3"] = XmlDataHelper.GetNodeText(this.XmlRequest.DocumentElement, "//STANDING_ORDER/PURPOSE/TEXT[3]", "");
                result["Verwendungszweck1", "Zeile4"] = XmlDataHelper.GetNodeText(this.XmlRequest.DocumentElement, "//STANDING_ORDER/PURPOSE/TEXT[4]", "");
                // Only edit and remove refer to an existing order, so only they send the bank's
                // order ID taken from SO_BANK_ID.
                if (state != ExecutionSegment.StandingOrderState.sostatCreate) {
                    result["Auftragsidentifikation1", "1"] = XmlDataHelper.GetNodeText(this.XmlRequest.DocumentElement, "//STANDING_ORDER/SO_BANK_ID", "");
                }
                // Schedule defaults when the request leaves fields out: first execution now, time
                // unit "M", interval 1 and execution day 1.
                result["Dauerauftragdetails1", "ErstmalsAusfuehrenAm1"] = XmlDataHelper.GetNodeDate(this.XmlRequest.DocumentElement, "//STANDING_ORDER/FIRST_EXECUTION/DATE", DateTime.Now);
                result["Dauerauftragdetails1", "Zeiteinheit1"] = XmlDataHelper.GetNodeTextNoEmpty(this.XmlRequest.DocumentElement, "//STANDING_ORDER/PERIODE/@DISPOSITION", "M");
                result["Dauerauftragdetails1", "Turnus1"] = XmlDataHelper.GetNodeInt32(this.XmlRequest.DocumentElement, "//STANDING_ORDER/PERIODE", 1);
                result["Dauerauftragdetails1", "Ausfuehrungstag1"] = XmlDataHelper.GetNodeInt32(this.XmlRequest.DocumentElement, "//STANDING_ORDER/PERIODE/@POINTOFTIME", 1);
                // DateTime.MinValue marks a missing last execution date, and in that case
                // LetztmalsAusfuehrenAm is not set at all.
                date = XmlDataHelper.GetNodeDate(this.XmlRequest.DocumentElement, "//STANDING_ORDER/LAST_EXECUTION/DATE", DateTime.MinValue);
                if (date != DateTime.MinValue)
                    result["Dauerauftragdetails1", "LetztmalsAusfuehrenAm1"] = date;
            }
            GC.KeepAlive(this);
            return result;
        }
        // ProcessResultMessage
        public sealed override void ProcessResultMessage(BACMessage bacMessage) {
            System.Collections.Generic.IEnumerator<BACTransaction> transactionEnumerator;
            string sBankId;
            BACSegment pResSeg;
            int pos;
            BACTransaction pTransaction;
            string segType;
            StandingOrderState state;
            // Type, status and TAN usage are written for every state.
            this.XmlResult.DocumentElement.SetAttribute("TYPE", this.GetResponseTypeAttr());
            XmlDataHelper.CreateStatusElement(this.XmlResult.DocumentElement, bacMessage.ResultCode, MessageStatusToString(bacMessage.ResultSeverity), bacMessage.ResultDisplayString);
            XmlDataHelper.CreateTanUsedElement(this.XmlResult.DocumentElement, this.TanUsed);
            state = this.GetStandingOrderState("//STANDING_ORDER");
            // A removal gets no SO_BANK_ID element. Create looks for HIDAE response segments, and
            // every other state looks for HIDAN, including a state that CreateBacSegment rejected.
            if (state != StandingOrderState.sostatRemove) {
                if (state == StandingOrderState.sostatCreate)
                    segType = "HIDAE";
                else
                    segType = "HIDAN";
                sBankId = string.Empty;
                // Each transaction is searched once from position 0, and an ID found in a later
                // transaction overwrites an earlier one.
                using (transactionEnumerator = bacMessage.Transactions.GetEnumerator()) {
                    while (transactionEnumerator.MoveNext()) {
                        pTransaction = transactionEnumerator.Current;
                        pos = pTransaction.ResponseSegments.FindSegmentType(segType, 0);
                        if (pos >= 0) {
                            pResSeg = pTransaction.ResponseSegments[pos];
                            if (pResSeg != null)
                                sBankId = pResSeg.GetDEString("Auftragsidentifikation", 1);
                        }
                    }
                }
                // If no response segment supplied an ID, the ID from the request is echoed back,
                // so an edit still reports the order's known ID.
                if (string.IsNullOrEmpty(sBankId) == true) {
                    sBankId = XmlDataHelper.GetNodeText(this.XmlRequest.DocumentElement, "//STANDING_ORDER/SO_BANK_ID", "");
                }
                XmlDataHelper.CreateElement(this.XmlResult.DocumentElement, "SO_BANK_ID").InnerText = sBankId;
            }
            GC.KeepAlive(this);
        }
        [HandleProcessCorruptedStateExceptions]
        protected sealed override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
            // Own cleanup runs first, then base disposal in a finally so that it runs even if the
            // cleanup throws.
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
