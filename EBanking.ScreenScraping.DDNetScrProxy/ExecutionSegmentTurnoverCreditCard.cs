using System;
using DDBAC.Net;
using System.Xml;

namespace EBanking.ScreenScraping.DDNetScrProxy
{
	/// <summary>
	/// Implements the credit card turnover execution segment.
	/// </summary>
	public sealed class ExecutionSegmentTurnoverCreditCard : ExecutionSegment
	{
		/// <SUMMARY>
		/// Constructs an instance dependant on the XML formatted input.
		/// </SUMMARY>
		/// <PARAM name="xmlRequest">The XML formatted input for the current aktion.</PARAM>
		public ExecutionSegmentTurnoverCreditCard(XmlDocument xmlRequest) 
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
			// The same TYPE as the template that ProcessResultMessage loads.
			return "TRANSACTION_LIST";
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
			bacSegment = CreateEmptyBacSegment(bacSenderAccount, "DIKKUS");
			if (bacSegment != null)
			{
				bacSegment.InsertOrderingAccount(bacSenderAccount);
				bacSegment["Kreditkartennummer1", "1"] = bacSenderAccount.AccountNumber;
				// new DateTime(0) is the "no date" marker. The from and to dates are only set when
				// present.
				DateTime dtFrom = XmlDataHelper.GetNodeDate(XmlRequest.DocumentElement, "//TRANSACTION/FROM/DATE", new DateTime(0));
				if (dtFrom != new DateTime(0))
				{
					bacSegment["DatumVon1", "1"] = dtFrom;
				}
				DateTime dtTo = XmlDataHelper.GetNodeDate(XmlRequest.DocumentElement, "//TRANSACTION/TO/DATE", new DateTime(0));
				if (dtTo != new DateTime(0))
				{
					bacSegment["DatumBis1", "1"] = dtTo;
				}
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
			BACSegment bacSegment;
			int Pos, Pos2;
			XmlElement transactionEl;
			decimal decAmount;
			char cCreditDebit;
			DateTime dtDate = new DateTime(1970,1,1);
			DateTime dtDate2 = new DateTime(1970,1,1);
			DateTime dtDate3 = new DateTime(1970,1,1);
			String sCurrency;
			const string cst_XmlResultTemplate = "<RESPONSE TYPE='TRANSACTION_LIST'>"
				+ "<OPENING_BALANCE><VALUE CURRENCY='EUR' PREFIX='+'>0.00</VALUE><DATE YEAR='1970' MONTH='01' DAY='01'/></OPENING_BALANCE>"
				+ "<CLOSING_BALANCE><VALUE CURRENCY='EUR' PREFIX='+'>0.00</VALUE><DATE YEAR='1970' MONTH='01' DAY='01'/></CLOSING_BALANCE>"
				+ "<TRANSACTIONS></TRANSACTIONS>"
				+ "</RESPONSE>";
			
			// Only the closing balance is filled in below. The opening balance keeps its template
			// value.
			XmlResult.LoadXml(cst_XmlResultTemplate);
			// Description
			XmlDataHelper.CreateStatusElement(XmlResult.DocumentElement, bacMessage.ResultCode,
				MessageStatusToString(bacMessage.ResultSeverity),
				bacMessage.ResultDisplayString);
			XmlElement transactionsEl = XmlResult.DocumentElement.SelectSingleNode("//TRANSACTIONS") as XmlElement;


			// Balance & Date
			foreach(BACTransaction bacTransaction in bacMessage.Transactions)
			{
				int Pos1 = bacTransaction.ResponseSegments.FindSegmentType("DIKKU", 0);
				if (Pos1 >= 0)
				{
					bacSegment = bacTransaction.ResponseSegments[Pos1];
					if (bacSegment!=null)
					{
						decAmount = bacSegment.GetGDDecimal(bacSegment.FindDEGPos("Aktuellersaldo",1), "Wert",1);
						
						sCurrency = bacSegment.GetGDString(bacSegment.FindDEGPos("Aktuellersaldo",1), "Waehrung",1);
						cCreditDebit = bacSegment.GetGDString(bacSegment.FindDEGPos("Aktuellersaldo",1), "SollHabenKennzeichen",1)[0];
						XmlDataHelper.SetNodeAmount(XmlResult.DocumentElement, "//CLOSING_BALANCE/VALUE", decAmount, sCurrency, cCreditDebit);
						dtDate2 = bacSegment.GetGDDate(bacSegment.FindDEGPos("Aktuellersaldo",1), "Datum",1);
						// Only the date part of the balance date is written.
						XmlDataHelper.SetNodeDate(XmlResult.DocumentElement, @"//CLOSING_BALANCE/DATE", dtDate2.Date);
						// Entry groups are numbered from 1. The loop stops at the first missing or
						// empty group, so a gap ends the list.
						Pos = 1;
						while (true)
						{
							Pos2 = bacSegment.FindDEGPos("UmsatzKreditkartenkonto", Pos);
							if (Pos2 == -1 || bacSegment.GetMaxGD(Pos2) <= 0)
								break;
							transactionEl = XmlDataHelper.CreateElementFromTemplate(transactionsEl, "<TRANSACTION>"
								+ "<PEER>"
								+ "<ACCOUNT><ACCOUNTID/><FI/><IBAN/><BIC/></ACCOUNT>"
								+ "<NAME/>"
								+ "</PEER>"
								+ "<TXCODE>0</TXCODE>"
								+ "<TYPE/>"
								+ "<ENTRY_DATE><DATE YEAR='1970' MONTH='01' DAY='01'/></ENTRY_DATE>"
								+ "<VALIDITY_DATE><DATE YEAR='1970' MONTH='01' DAY='01'/></VALIDITY_DATE>"
								+ "<AMOUNT><VALUE CURRENCY='EUR' PREFIX='+'>0.00</VALUE></AMOUNT>"
								+ "<PURPOSE/>"
								+ "</TRANSACTION>");
							dtDate = bacSegment.GetGDDate(Pos2, "Buchungsdatum", 1);
							XmlDataHelper.SetNodeDate(transactionEl, "ENTRY_DATE/DATE", dtDate);
							// If there is no value date, the booking date is used instead.
							if (!bacSegment.IsGDNull(Pos2, "Wertstellungsdatum",1))
							{
								dtDate2 = bacSegment.GetGDDate(Pos2, "Wertstellungsdatum",1);
								XmlDataHelper.SetNodeDate(transactionEl, "VALIDITY_DATE/DATE", dtDate2);
							}
							else
							{
								dtDate3 = bacSegment.GetGDDate(Pos2, "Buchungsdatum", 1);
								XmlDataHelper.SetNodeDate(transactionEl, "VALIDITY_DATE/DATE", dtDate3);
							}
							decAmount = bacSegment.GetGDDecimal(Pos2, "BuchungsbetragWert", 1);
							sCurrency = bacSegment.GetGDString(Pos2, "BuchungsbetragWaehrung",1);
							cCreditDebit = bacSegment.GetGDString(Pos2, "BuchungsbetragSollHabenKennzeichen",1)[0];
							XmlDataHelper.SetNodeAmount(transactionEl, "AMOUNT/VALUE", decAmount, sCurrency, cCreditDebit);
							XmlElement el = transactionEl.SelectSingleNode("PURPOSE") as XmlElement;
							// Each base text line is always written, limited to 27 characters.
							// Each supplement line is written only when present and follows its
							// own base line.
							XmlDataHelper.CreatePurposeTextElement(el, bacSegment.GetGDString(Pos2, "TransaktionGrundtextEins",1), 27);
							if (!bacSegment.IsGDNull(Pos2, "TransaktionZusatzEins",1))
								XmlDataHelper.CreatePurposeTextElement(el, bacSegment.GetGDString(Pos2, "TransaktionZusatzEins",1), 27);
							XmlDataHelper.CreatePurposeTextElement(el, bacSegment.GetGDString(Pos2, "TransaktionGrundtextZwei",1), 27);
							if (!bacSegment.IsGDNull(Pos2, "TransaktionZusatzZwei",1))
								XmlDataHelper.CreatePurposeTextElement(el, bacSegment.GetGDString(Pos2, "TransaktionZusatzZwei",1), 27);
							XmlDataHelper.CreatePurposeTextElement(el, bacSegment.GetGDString(Pos2, "TransaktionGrundtextDrei",1), 27);
							if (!bacSegment.IsGDNull(Pos2, "TransaktionZusatzDrei",1))
								XmlDataHelper.CreatePurposeTextElement(el, bacSegment.GetGDString(Pos2, "TransaktionZusatzDrei",1), 27);
							XmlDataHelper.CreatePurposeTextElement(el, bacSegment.GetGDString(Pos2, "TransaktionGrundtextVier",1), 27);
							if (!bacSegment.IsGDNull(Pos2, "TransaktionZusatzVier",1))
								XmlDataHelper.CreatePurposeTextElement(el, bacSegment.GetGDString(Pos2, "TransaktionZusatzVier",1), 27);
							++Pos;
						}

						// Only the first transaction carrying a turnover segment is read.
						break;
					}
				}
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
