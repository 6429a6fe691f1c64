using System;
using System.Xml;
using DDBAC.Net;

namespace EBanking.ScreenScraping.DDNetScrProxy
{
	/// <summary>
	/// Implements the standing order execution segment for SEPA requests.
	/// </summary>
	public sealed class ExecutionSegmentSepaStandingOrder : ExecutionSegmentAnySepaOrder
	{
		/// <SUMMARY>
		/// Constructs an instance dependant on the XML formatted input.
		/// </SUMMARY>
		/// <PARAM name="xmlRequest">The XML formatted input for the current aktion.</PARAM>
		public ExecutionSegmentSepaStandingOrder(XmlDocument xmlRequest) 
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
			return "STANDING_ORDER";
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
			string sSegType;
			StandingOrderState StandingOrderState;
			BACSepaMessage bacSEPAMessage;
			BACSepaOrder bacSEPAOrder;
			BACAccount bacSenderAccount;
			string sCurrencyCode = "";
			DateTime nodeDate;

			// The sender account is looked up before the state is read, so every state, including
			// an unknown one, needs a SENDER element in the request.
			bacSenderAccount = FindSenderBacAccount(bacContact, "//STANDING_ORDER/SENDER");
			
			StandingOrderState = GetStandingOrderState("//STANDING_ORDER");
			// The state picks the request segment: create, change and delete each use their own
			// segment type. Any other state returns null, and no segment is built.
			switch (StandingOrderState)
			{
				case StandingOrderState.sostatCreate:
					sSegType = "HICDES"; // sepa standing order
					break;
				case StandingOrderState.sostatEdit:
					sSegType = "HICDNS"; // sepa standing order change
					break;
				case StandingOrderState.sostatRemove:
					sSegType = "HICDLS"; // sepa standing order delete
					break;
				default:
					return null;
			}
			
			// Create our destination segment and load data from XML
			bacSegment = CreateEmptyBacSegment(bacSenderAccount, sSegType);
			if (bacSegment != null)
			{
				bacSEPAMessage = CreateEmptyBacSepaMessage(bacSegment, bacSenderAccount);
				// One message carries exactly one order here; the receiver, amount and purpose
				// below all go onto it.
				bacSEPAOrder = bacSEPAMessage.Orders.Add();

				// Zielkontoverbindung
				bacSEPAOrder.ToAccount = CreateReceiverBacAccountSO("//STANDING_ORDER/RECEIVER");
				
				// Betrag
				bacSEPAOrder.Amount = XmlDataHelper.GetNodeAmount(XmlRequest.DocumentElement, "//STANDING_ORDER/AMOUNT/VALUE", 0m, ref sCurrencyCode);
				// sCurrencyCode is filled through the ref argument of GetNodeAmount and stays
				// empty if the amount node gives no currency.
				bacSEPAOrder.CurrencyCode = sCurrencyCode;
				bacSEPAOrder.Purpose = CollectSepaPurposeText("//STANDING_ORDER/PURPOSE");

				// A new order runs from its requested first date, or from today if that date is
				// missing.
				if (StandingOrderState == StandingOrderState.sostatCreate)
				{
					// Ausführungsdatum
					bacSEPAMessage.ExecutionDate = XmlDataHelper.GetNodeDate(XmlRequest.DocumentElement, "//STANDING_ORDER/FIRST_EXECUTION/DATE",
						DateTime.Now);
				}
				else
				{
					// A change or delete runs after the bank's minimum lead days for this segment
					// type, counted from now. For example, 2 lead days on the 10th give the 12th.
					bacSEPAMessage.ExecutionDate = DateTime.Now.AddDays(GetMinVorlaufDays(bacSenderAccount, sSegType));

					// assign the bank code to be deleted / changed
					bacSegment["Auftragsidentifikation1", "1"] = XmlDataHelper.GetNodeText(XmlRequest.DocumentElement, "//STANDING_ORDER/SO_BANK_ID", "");
				}
				
				// The first execution date is written to the segment for every state, including
				// delete, and falls back to today as well.
				bacSegment["Dauerauftragdetails1", "ErstmalsAusfuehrenAm1"] =
				XmlDataHelper.GetNodeDate(XmlRequest.DocumentElement, "//STANDING_ORDER/FIRST_EXECUTION/DATE",
				DateTime.Now);
				
				// Without a unit, the order defaults to "M" with interval 1 and execution day 1.
				bacSegment["Dauerauftragdetails1", "Zeiteinheit1"] = XmlDataHelper.GetNodeTextNoEmpty(XmlRequest.DocumentElement, "//STANDING_ORDER/PERIODE/@DISPOSITION", "M");
				bacSegment["Dauerauftragdetails1", "Turnus1"] = XmlDataHelper.GetNodeInt32(XmlRequest.DocumentElement, "//STANDING_ORDER/PERIODE", 1);
				bacSegment["Dauerauftragdetails1", "Ausfuehrungstag1"] = XmlDataHelper.GetNodeInt32(XmlRequest.DocumentElement, "//STANDING_ORDER/PERIODE/@POINTOFTIME", 1);

				// DateTime.MinValue marks a missing last date. In that case the field is left
				// unset and the order stays open-ended.
				nodeDate = XmlDataHelper.GetNodeDate(XmlRequest.DocumentElement, "//STANDING_ORDER/LAST_EXECUTION/DATE", DateTime.MinValue);
				if (nodeDate != DateTime.MinValue)
				{
				    bacSegment["Dauerauftragdetails1", "LetztmalsAusfuehrenAm1"] = nodeDate;
				}
			}
			// This keeps the instance reachable until the segment has been fully built from its
			// XmlRequest.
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
			string sSegType;
			
			String Id;
			StandingOrderState StandingOrderState;
			BACSegment bacSegment;
			
			// The TYPE attribute and status are written before the state check, so a delete reply
			// carries only the status and TAN elements.
			XmlResult.DocumentElement.SetAttribute("TYPE", GetResponseTypeAttr());

			// Description
			XmlDataHelper.CreateStatusElement(XmlResult.DocumentElement, 
				bacMessage.ResultCode, MessageStatusToString(bacMessage.ResultSeverity),
				bacMessage.ResultDisplayString);
			XmlDataHelper.CreateTanUsedElement(XmlResult.DocumentElement, TanUsed);
			
			StandingOrderState = GetStandingOrderState("//STANDING_ORDER");
			if (StandingOrderState != StandingOrderState.sostatRemove)
			{
				// get Id from the response segment
				if (StandingOrderState == StandingOrderState.sostatCreate)
				{
					// Reply segment types are the request types without the trailing "S".
					sSegType = "HICDE";
				}
				else
				{
					sSegType = "HICDN";
				}

				Id = "";
				// Every transaction is scanned with no break, so the last matching reply segment
				// wins.
				foreach(BACTransaction bacTransaction in bacMessage.Transactions)
				{
					int Pos = bacTransaction.ResponseSegments.FindSegmentType(sSegType, 0);
					if (Pos >= 0)
					{
						bacSegment = bacTransaction.ResponseSegments[Pos];
						if (bacSegment != null)
						{
							Id = bacSegment.GetDEString("Auftragsidentifikation",1);
						}
					}
				}
				// If the bank returns no id, for example on a change it does not renumber, the id
				// from the request is echoed back.
				if (string.IsNullOrEmpty(Id))
				{
					Id = XmlDataHelper.GetNodeText(XmlRequest.DocumentElement, "//STANDING_ORDER/SO_BANK_ID", "");
				}
				string NodeName = "SO_BANK_ID";
				XmlDataHelper.CreateElement(XmlResult.DocumentElement, NodeName).InnerText = Id;
			}
			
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
