using System;
using System.Runtime.InteropServices;
using System.Xml;

using DDBAC.Net;

namespace EBanking.ScreenScraping.DDNetScrProxy
{
	/// <summary>
	/// Same as the domestic transfer, but builds an HITUES segment that also carries an execution
	/// date.
	/// </summary>
	public sealed class ExecutionSegmentTimePhasedNatRemittance : ExecutionSegment
	{
		public ExecutionSegmentTimePhasedNatRemittance(XmlDocument xmlRequest)
			: base(xmlRequest)
		{
		}

		public override string GetResponseTypeAttr()
		{
			return "TRANSFER";
		}

		public override BACSegment CreateBacSegment(BACContact bacContact)
		{
			BACSegment bacSegment = null;

			// Get and check the transaction values
			string strCurrency = null;

			// Create and initialize an HITUES segment
			BACAccount bacSenderAccount = FindSenderBacAccount(bacContact, "//TRANSACTION/SENDER");
			bacSegment = CreateEmptyBacSegment(bacSenderAccount, "HITUES");
			if (bacSegment != null)
			{
				// Add the sender
				bacSegment.InsertOrderingAccount(bacSenderAccount);

				// Get the receiver account details and insert them
				bacSegment["EmpfaengerKontoverbindung1", "Kontonummer1"] =
					XmlDataHelper.GetNodeText(XmlRequest.DocumentElement,
						"//TRANSACTION/RECEIVER/ACCOUNT/ACCOUNTID", "");
				// Falls back to country code 280 when the FI element has no COUNTRY attribute.
				bacSegment["EmpfaengerKontoverbindung1", "Laenderkennzeichen1"] =
					XmlDataHelper.GetNodeText(XmlRequest.DocumentElement,
					"//TRANSACTION/RECEIVER/ACCOUNT/FI/@COUNTRY", "280");
				bacSegment["EmpfaengerKontoverbindung1", "Kreditinstitutcode1"] =
					XmlDataHelper.GetNodeText(XmlRequest.DocumentElement,
					"//TRANSACTION/RECEIVER/ACCOUNT/FI", "");

				// Read the name of the recipient
				bacSegment["EmpfaengerNameEins1", "1"]
					= XmlDataHelper.GetNodeText(XmlRequest.DocumentElement,
									"//TRANSACTION/RECEIVER/ADDRESS/NAME[1]", "");
				// A second NAME element is optional; when it is missing an empty second name line
				// is sent.
				bacSegment["EmpfaengerNameZwei1", "1"]
					= XmlDataHelper.GetNodeText(XmlRequest.DocumentElement,
									"//TRANSACTION/RECEIVER/ADDRESS/NAME[2]", "");

				// Get and check the transaction values
				strCurrency = "";
				decimal decAmount = 0;
				string strAmountValuePath = "//TRANSACTION/AMOUNT/VALUE";
				// The currency is read along with the amount; a missing amount gives 0.
				decAmount = XmlDataHelper.GetNodeAmount(XmlRequest.DocumentElement, strAmountValuePath, decAmount, ref strCurrency);
				bacSegment["Zahlungsbetrag1", "Wert1"] = decAmount;
				bacSegment["Zahlungsbetrag1", "Waehrung1"] = strCurrency;

				// Get and insert the transaction key and its supplement
				bacSegment["Textschluessel1", "1"]
					= XmlDataHelper.GetNodeText(XmlRequest.DocumentElement,
									"//TRANSACTION/TRANSACTION_KEY", "51");
				bacSegment["Textschluesselergaenzung1", "1"]
					= XmlDataHelper.GetNodeText(XmlRequest.DocumentElement,
									"//TRANSACTION/TRANSACTION_KEY_SUPPLEMENT", "");

				// Get and insert the purpose lines
				const string strPurposeLine1Tag = "Zeile1";
				const string strPurposeLine2Tag = "Zeile2";
				const string strPurposeLine3Tag = "Zeile3";
				const string strPurposeLine4Tag = "Zeile4";
				const string strPurposeElementPath = "Verwendungszweck1";
				string strPurposeLine1XmlPath = "//TRANSACTION/PURPOSE/TEXT[1]";
				string strPurposeLine1 = "";
				// Up to four purpose TEXT lines are sent; missing ones are sent empty and any
				// beyond the fourth are dropped.
				bacSegment[strPurposeElementPath, strPurposeLine1Tag] =
					XmlDataHelper.GetNodeText(XmlRequest.DocumentElement,
						strPurposeLine1XmlPath, strPurposeLine1);
				string strPurposeLine2XmlPath = "//TRANSACTION/PURPOSE/TEXT[2]";
				string strPurposeLine2 = "";
				bacSegment[strPurposeElementPath, strPurposeLine2Tag] =
					XmlDataHelper.GetNodeText(XmlRequest.DocumentElement,
						strPurposeLine2XmlPath, strPurposeLine2);
				string strPurposeLine3XmlPath = "//TRANSACTION/PURPOSE/TEXT[3]";
				string strPurposeLine3 = "";
				bacSegment[strPurposeElementPath, strPurposeLine3Tag] =
					XmlDataHelper.GetNodeText(XmlRequest.DocumentElement,
						strPurposeLine3XmlPath, strPurposeLine3);
				string strPurposeLine4XmlPath = "//TRANSACTION/PURPOSE/TEXT[4]";
				string strPurposeLine4 = "";
				bacSegment[strPurposeElementPath, strPurposeLine4Tag] =
					XmlDataHelper.GetNodeText(XmlRequest.DocumentElement,
						strPurposeLine4XmlPath, strPurposeLine4);

				// Read the execution date
				DateTime dtBefore = DateTime.Now;
				string strXmlExecutionDatePath = "//TRANSACTION/DATE_OF_EXECUTING/DATE";
				// With no execution date in the request, the current local time is used as the
				// execution date.
				DateTime dtExecution = XmlDataHelper.GetNodeDate(XmlRequest.DocumentElement,
													strXmlExecutionDatePath, dtBefore);
				bacSegment["Ausfuehrungsdatum1", "1"] = dtExecution;
			}
			else
			{ }

			GC.KeepAlive(this);
			return bacSegment;
		}

		public override void ProcessResultMessage(BACMessage bacMessage)
		{
			// Set the transaction type for the result
			const string strResultTypeAttributeName = "TYPE";
			// XmlResult must already have a document element, because no template is loaded here.
			XmlResult.DocumentElement.SetAttribute(
				strResultTypeAttributeName, GetResponseTypeAttr());

			// Add the message status as STATUS element
			XmlDataHelper.CreateStatusElement(XmlResult.DocumentElement,
				bacMessage.ResultCode, MessageStatusToString(bacMessage.ResultSeverity), bacMessage.ResultDisplayString);

			// TAN used-information is only sent in case the client has requested it
			XmlDataHelper.CreateTanUsedElement(XmlResult.DocumentElement, TanUsed);

			// Keeps this instance alive until XmlResult has been fully updated.
			GC.KeepAlive(this);
		}

		protected sealed override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				// Release managed resources
				try
				{
					{
						// no managed resources to release
					}
				}
				finally
				{
					// Make sure the base class releases anything it needs to
					base.Dispose(true);
				}
			}
			else
			{
				// Release unmanaged resources	
				base.Dispose(false);
			}
		}

	} // public class ExecutionSegmentTimePhasedNatRemittance

} // namespace EBanking.ScreenScraping.DDNetScrProxy
