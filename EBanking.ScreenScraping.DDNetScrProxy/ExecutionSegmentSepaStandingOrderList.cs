using System;
using System.Xml;
using DDBAC.Net;

namespace EBanking.ScreenScraping.DDNetScrProxy
{
	/// <summary>
	/// Implements the standing order execution segment for SEPA requests.
	/// </summary>
	public sealed class ExecutionSegmentSepaStandingOrderList : ExecutionSegmentAnySepaOrder
	{
		/// <SUMMARY>
		/// Constructs an instance dependant on the XML formatted input.
		/// </SUMMARY>
		/// <PARAM name="xmlRequest">The XML formatted input for the current aktion.</PARAM>
		public ExecutionSegmentSepaStandingOrderList(XmlDocument xmlRequest) 
			: base(xmlRequest)
		{
		}


		/// <SUMMARY>
		/// Overrides virtual base class method. Returns the type string of the result document
		/// element.
		/// </SUMMARY>
		/// <RETURNS>A string containing the type of the result.</RETURNS>
		public sealed override string GetResponseTypeAttr()
		{
			return "STANDING_ORDERS";
		}

		/// <SUMMARY>
		/// Overrides virtual base class method. Creates the complete HBCI segment for use
		/// with the DDHBCI library. This method is called by <c>ExecutionSegment.PrepareExecution()</c>.
		/// </SUMMARY>
		/// <PARAM name="bacContact">A <c>BACContact</c> instance handling contacts (aka users) for HBCI.</PARAM>
		/// <RETURNS>A BAC segment instance.</RETURNS>
		public sealed override BACSegment CreateBacSegment(BACContact bacContact)
		{
			BACSegment bacSegment;
			BACAccount bacSenderAccount = FindSenderBacAccount(bacContact, "//TRANSACTION");
			
			// Create our destination segment and load data from XML
			bacSegment = CreateEmptyBacSegment(bacSenderAccount, "HICDBS");
			if (bacSegment != null)
			{
				bacSegment.InsertOrderingAccount(bacSenderAccount);
			}
			GC.KeepAlive(this);
			return bacSegment;
		}

		/// <SUMMARY>
		/// Overrides virtual base class method. Processes the result of the message in <c>bacMessage</c> and
		/// stores the result in memory.
		/// </SUMMARY>
		/// <PARAM name="bacMessage">The message containing the result in reply to the HBCI request segment.</PARAM>
		public sealed override void ProcessResultMessage(BACMessage bacMessage)
		{
			XmlElement standingOrderEl;
			// The result is replaced wholesale, so no earlier content of XmlResult survives.
			var XmlResultTemplate = "<RESPONSE TYPE='STANDING_ORDERS'><STANDING_ORDERS></STANDING_ORDERS></RESPONSE>";

			XmlResult.LoadXml(XmlResultTemplate);

			// Description
			XmlDataHelper.CreateStatusElement(XmlResult.DocumentElement, 
				bacMessage.ResultCode, MessageStatusToString(bacMessage.ResultSeverity),
				bacMessage.ResultDisplayString);
			
			
			XmlElement standingOrdersList = XmlResult.DocumentElement.SelectSingleNode("//STANDING_ORDERS") as XmlElement;
		
			foreach(BACTransaction bacTransaction in bacMessage.Transactions)
			{
				foreach(BACSegment bacSegment2 in bacTransaction.ResponseSegments)
				{
					// Only list reply segments are read; every other response segment is skipped.
					if ("HICDB" != bacSegment2.Type)
						continue;

					BACDataObject bacPainMessage;
					bacPainMessage = bacSegment2["SEPAPainMessage1", "1"] as BACDataObject;
					// An empty or missing pain payload adds no entries for that segment.
					if ((bacPainMessage != null) && (bacPainMessage.GetDataLength > 0))
					{
						BACSepaMessage bacSEPAMessage = new BACSepaMessage();
						bacPainMessage.WriteToObject(bacSEPAMessage);

						foreach(BACSepaOrder bacSepaOrder2 in bacSEPAMessage.Orders)
						{
							// Each order gets a full template so every element exists before
							// SetNodeText fills it.
							standingOrderEl = XmlDataHelper.CreateElementFromTemplate(standingOrdersList, "<STANDING_ORDER>"
							+ "<TRANSACTION_ID/>"
							+ "<SO_BANK_ID/>"
							+ "<STATE>new</STATE>"
							+ "<AMOUNT><VALUE CURRENCY='EUR' PREFIX='+'>0.00</VALUE></AMOUNT>"
							+ "<PURPOSE/>"
							+ "<PROGRAM/>"
							+ "<STATE_OF_EXECUTION/>"
							+ "<STATE_OF_EXECUTION_DESC/>"
							+ "<DATE_CREATION>"
							+ "<DATE YEAR='1970' MONTH='01' DAY='01'/>"
							+ "</DATE_CREATION>"
							+ "<TRANSACTION_KEY/>"
							+ "<TRANSACTION_KEY_SUPPLEMENT/>"
							+ "<DESTINATION/>"
							+ "<SENDING_ID/>"
							+ "<DBSTATE/>"
							+ "<SENDER><ADDRESS><NAME/></ADDRESS><ACCOUNT><ACCOUNTHOLDER/><FK_ID/><ACCOUNTID CURRENCY='EUR'/><FI NAME=''/><IBAN/><BIC/></ACCOUNT></SENDER>"
							+ "<RECEIVER><ADDRESS><NAME/></ADDRESS><ACCOUNT><ACCOUNTHOLDER/><FK_ID/><ACCOUNTID CURRENCY='EUR'/><FI NAME=''/><IBAN/><BIC/></ACCOUNT></RECEIVER>"
							+ "<FIRST_EXECUTION>"
							+ "<DATE YEAR='1970' MONTH='01' DAY='01'/>"
							+ "</FIRST_EXECUTION>"
							+ "<LAST_EXECUTION>"
							+ "<DATE DAY='' MONTH='' YEAR=''/>"
							+ "</LAST_EXECUTION>"
							+ "<PERIODE DISPOSITION='' POINTOFTIME=''/>"
							+ "</STANDING_ORDER>");

							// The bank id comes from the enclosing segment, so all orders parsed
							// from one segment share it.
							XmlDataHelper.SetNodeText(standingOrderEl, "SO_BANK_ID",
								bacSegment2.GetDEString("Auftragsidentifikation",1));
							
							XmlDataHelper.SetNodeText(standingOrderEl, "STATE", "active");
							
							XmlDataHelper.SetNodeAmount(standingOrderEl, "AMOUNT/VALUE",
								bacSepaOrder2.Amount, bacSepaOrder2.CurrencyCode);
							XmlElement st = standingOrderEl.SelectSingleNode("PURPOSE") as XmlElement;
							// Purposes longer than 27 characters are split into two lines, and the
							// second holds the whole rest. For example, 60 characters give lines
							// of 27 and 33.
							if (bacSepaOrder2.Purpose.Length > 27)
							{
								XmlDataHelper.CreatePurposeTextElement(st, bacSepaOrder2.Purpose.Substring(0,27));
								XmlDataHelper.CreatePurposeTextElement(st, bacSepaOrder2.Purpose.Substring(27));
							}
							else
							{
								XmlDataHelper.CreatePurposeTextElement(st, bacSepaOrder2.Purpose);

							}
							// The execution state, transaction key and creation date are set to
							// fixed values, not read from the reply. The creation date is the time
							// of parsing.
							XmlDataHelper.SetNodeText(standingOrderEl, "STATE_OF_EXECUTION", "1");
							XmlDataHelper.SetNodeDate(standingOrderEl, "DATE_CREATION/DATE",DateTime.Now);
							XmlDataHelper.SetNodeText(standingOrderEl, "TRANSACTION_KEY", "1052");

							XmlElement senderEl = standingOrderEl.SelectSingleNode("SENDER") as XmlElement;
							SetAccountInfo(senderEl, bacSEPAMessage.FromAccount);

							XmlElement receiverEl = standingOrderEl.SelectSingleNode("RECEIVER") as XmlElement;
							SetAccountInfo(receiverEl, bacSepaOrder2.ToAccount);

							DateTime newdate;
							newdate = bacSegment2.GetGDDate(bacSegment2.FindDEGPos("Dauerauftragdetails",1), "ErstmalsAusfuehrenAm",1);
							XmlDataHelper.SetNodeDate(standingOrderEl, "FIRST_EXECUTION/DATE", newdate);

							// The last execution date is written only when the bank sent one.
							// Otherwise the template's empty DATE attributes remain.
							if (!bacSegment2.IsGDNull(bacSegment2.FindDEGPos("Dauerauftragdetails",1), "LetztmalsAusfuehrenAm",1))
							{
								newdate = bacSegment2.GetGDDate(bacSegment2.FindDEGPos("Dauerauftragdetails",1), "LetztmalsAusfuehrenAm",1);
								XmlDataHelper.SetNodeDate(standingOrderEl, "LAST_EXECUTION/DATE", newdate);
							}

							XmlDataHelper.SetNodeText(standingOrderEl, "PERIODE/@DISPOSITION", bacSegment2.GetGDString(bacSegment2.FindDEGPos("Dauerauftragdetails",1), "Zeiteinheit",1));
							XmlDataHelper.SetNodeInt32(standingOrderEl, "PERIODE/@POINTOFTIME", bacSegment2.GetGDInteger(bacSegment2.FindDEGPos("Dauerauftragdetails",1), "Ausfuehrungstag",1));
							XmlDataHelper.SetNodeInt32(standingOrderEl, "PERIODE", bacSegment2.GetGDInteger(bacSegment2.FindDEGPos("Dauerauftragdetails",1), "Turnus",1));
						}
					}
				}
			}
			GC.KeepAlive(this);
		}
		
		/// <summary>
		/// This copies the account fields into the ADDRESS and ACCOUNT children of a SENDER or
		/// RECEIVER element. NameEins serves as both the holder and the address name.
		/// </summary>
		public void SetAccountInfo(XmlNode xmlNode, BACAccount account)
		{
			XmlDataHelper.SetNodeText(xmlNode, "ACCOUNT/FI", account.BankCode);
			XmlDataHelper.SetNodeText(xmlNode, "ACCOUNT/ACCOUNTHOLDER", account.NameEins);
			XmlDataHelper.SetNodeText(xmlNode, "ADDRESS/NAME", account.NameEins);
			XmlDataHelper.SetNodeText(xmlNode, "ACCOUNT/ACCOUNTID", account.AccountNumber);
			XmlDataHelper.SetNodeText(xmlNode, "ACCOUNT/ACCOUNTID/@CURRENCY", account.Currency);
			XmlDataHelper.SetNodeText(xmlNode, "ACCOUNT/IBAN", account.IBAN);
			XmlDataHelper.SetNodeText(xmlNode, "ACCOUNT/BIC", account.BIC);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Implementation of IDisposable
		/// </summary>
		/// <param name="disposing">Determines whether this object is disposed or disposing</param>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected sealed override void Dispose(bool disposing)
		{
			if(disposing)
			{
				try
				{
					// free managed resources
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
