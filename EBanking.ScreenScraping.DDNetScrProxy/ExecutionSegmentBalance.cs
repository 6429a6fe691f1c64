/*
 * Handles an account balance request. CreateBacSegment finds the sender account under
 * //TRANSACTION and builds a balance query for that one account, based on its HISALS parameters.
 * ProcessResultMessage then writes the bank's answer into a BALANCE response holding the status,
 * the booked balance and its date.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Xml;
using DDBAC.Net;

namespace EBanking.ScreenScraping.DDNetScrProxy
{
	public sealed class ExecutionSegmentBalance : ExecutionSegment
	{
		public ExecutionSegmentBalance(XmlDocument xmlRequest)
			: base(xmlRequest)
		{
		}

		public sealed override string GetResponseTypeAttr() {
			return "BALANCE";
		}

		public sealed override BACSegment CreateBacSegment(BACContact bacContact) {
			
			BACSegment bacSegment = null;
			
			BACAccount bacAccount = FindSenderBacAccount(bacContact, "//TRANSACTION");
			bacSegment = CreateEmptyBacSegment(bacAccount, "HISALS");
			if (bacSegment != null) {
				// AlleKonten1 is set to false so only the inserted ordering account is queried; a
				// null segment, meaning no matching parameter segment, is returned as is.
				bacSegment.InsertOrderingAccount(bacAccount);
				bacSegment["AlleKonten1", "1"] = false;
			}

			GC.KeepAlive(this);
			return bacSegment;
		}

		public sealed override void ProcessResultMessage(BACMessage bacMessage) {
			
			// The template supplies 0.00 EUR with prefix "+" and date 1970-01-01, which stay in
			// place if no response carries a HISAL segment.
			XmlResult.LoadXml("<RESPONSE TYPE='BALANCE'><BALANCE><VALUE CURRENCY='EUR' PREFIX='+'>0.00</VALUE><DATE YEAR='1970' MONTH='01' DAY='01'/></BALANCE></RESPONSE>");

			XmlDataHelper.CreateStatusElement(this.XmlResult.DocumentElement, bacMessage.ResultCode, MessageStatusToString(bacMessage.ResultSeverity), bacMessage.ResultDisplayString);

			// Only the first transaction with a HISAL segment is used; the loop breaks after
			// copying it.
			foreach (BACTransaction bacTransaction in bacMessage.Transactions) {
				int iPos = bacTransaction.ResponseSegments.FindSegmentType("HISAL", 0);
				if (iPos >= 0) {
					BACSegment bacSegment = bacTransaction.ResponseSegments[iPos];
					if (bacSegment != null) {
						decimal dBalance = bacSegment.GetGDDecimal(bacSegment.FindDEGPos("SaldoGebucht", 1), "Wert", 1);
						string sCurrency = bacSegment.GetGDString(bacSegment.FindDEGPos("SaldoGebucht", 1), "Waehrung", 1);
						// Only the first character of the SollHabenKennzeichen text is passed on
						// as the sign flag.
						char chSHKZ = bacSegment.GetGDString(bacSegment.FindDEGPos("SaldoGebucht", 1), "SollHabenKennzeichen", 1)[0];
						DateTime dtDate = bacSegment.GetGDDate(bacSegment.FindDEGPos("SaldoGebucht", 1), "Datum", 1);

						XmlDataHelper.SetNodeAmount(XmlResult.DocumentElement, "//BALANCE/VALUE", dBalance, sCurrency, chSHKZ);
						XmlDataHelper.SetNodeDate(this.XmlResult.DocumentElement, "//BALANCE/DATE", dtDate);
						break;
					}
				}
			}

			GC.KeepAlive(this);
		}

		#region IDisposable Members

		[HandleProcessCorruptedStateExceptions]
		protected sealed override void Dispose(bool disposing) {

			if (disposing) {
				try {
				}
				finally {
					base.Dispose(true);
				}
			} else {
				base.Dispose(false);
			}
		}
		#endregion

	}
}
