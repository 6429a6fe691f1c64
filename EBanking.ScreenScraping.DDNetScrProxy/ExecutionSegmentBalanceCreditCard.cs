using System;
using DDBAC.Net;
using System.Xml;

namespace EBanking.ScreenScraping.DDNetScrProxy
{
	/// <summary>
	/// Implements the credit card balance execution segment.
	/// </summary>
	public sealed class ExecutionSegmentBalanceCreditCard : ExecutionSegment
	{
		/// <SUMMARY>
		/// Constructs an instance dependant on the XML formatted input.
		/// </SUMMARY>
		/// <PARAM name="xmlRequest">The XML formatted input for the current aktion.</PARAM>
		public ExecutionSegmentBalanceCreditCard(XmlDocument xmlRequest) 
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
			return "BALANCE";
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
			// The card account is taken from the request's TRANSACTION element. Its AccountNumber
			// is sent as the card number.
			BACAccount bacSenderAccount = FindSenderBacAccount(bacContact, "//TRANSACTION");

			// Create our destination segment and load data from XML
			bacSegment = CreateEmptyBacSegment(bacSenderAccount, "DIKKSS");
			if (bacSegment != null)
			{
				bacSegment.InsertOrderingAccount(bacSenderAccount);
				bacSegment["Kreditkartennummer1", "1"] = bacSenderAccount.AccountNumber;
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
			decimal decAmount;
			char cCreditDebit;
			DateTime dtDate = new DateTime(1970,1,1);
			string sCurrency;
			const string cst_XmlResultTemplate = "<RESPONSE TYPE='BALANCE'>"
				+ "<BALANCE><VALUE CURRENCY='EUR' PREFIX='+'>0.00</VALUE><DATE YEAR='1970' MONTH='01' DAY='01'/></BALANCE>"
				+ "</RESPONSE>";
			
			XmlResult.LoadXml(cst_XmlResultTemplate);
			
			// Description
			XmlDataHelper.CreateStatusElement(XmlResult.DocumentElement, bacMessage.ResultCode,
				MessageStatusToString(bacMessage.ResultSeverity),
				bacMessage.ResultDisplayString);
			// Balance & Date
			foreach(BACTransaction bacTransaction in bacMessage.Transactions)
			{
				// Only the first transaction with a balance reply is used, because the loop breaks
				// after it. With none, the template's zero balance dated 1970-01-01 remains.
				int Pos = bacTransaction.ResponseSegments.FindSegmentType("DIKKS", 0);
				if (Pos >= 0)
				{
					bacSegment = bacTransaction.ResponseSegments[Pos];
					if (bacSegment!=null)
					{
						decAmount = bacSegment.GetGDDecimal(bacSegment.FindDEGPos("Aktuellersaldo",1), "Wert",1);
						sCurrency = bacSegment.GetGDString(bacSegment.FindDEGPos("Aktuellersaldo",1), "Waehrung",1);
						// [0] takes the first character of the debit/credit mark. An empty mark
						// would throw here.
						cCreditDebit = bacSegment.GetGDString(bacSegment.FindDEGPos("Aktuellersaldo",1), "SollHabenKennzeichen",1)[0];
						XmlDataHelper.SetNodeAmount(XmlResult.DocumentElement, @"//BALANCE/VALUE", decAmount, sCurrency, cCreditDebit);
						dtDate = bacSegment.GetGDDate(bacSegment.FindDEGPos("Aktuellersaldo",1), "Datum",1);
						XmlDataHelper.SetNodeDate(XmlResult.DocumentElement, @"//BALANCE/DATE", dtDate);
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
