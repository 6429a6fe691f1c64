using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Xml;

using DDBAC.Net;
using DDBAC.Net.Swift;

namespace EBanking.ScreenScraping.DDNetScrProxy
{
	/// <summary>
	/// Builds an HIKAZS account statement request from the TRANSACTION request and turns the HIKAZ
	/// reply into a TRANSACTION_LIST response with balances and transaction entries.
	/// </summary>
	public sealed class ExecutionSegmentTurnover : ExecutionSegment
	{
		/// <summary>
		/// Set only by the constructor; when false, the unbooked part of the reply is ignored and
		/// the closing balance is taken unchanged from the statement.
		/// </summary>
		private bool m_bIncludeUnbooked;
		public ExecutionSegmentTurnover(XmlDocument xmlRequest, bool bIncludeUnbooked)
			: base(xmlRequest)
		{
			// Get a flag indicating whether unbooked entries are included
			m_bIncludeUnbooked = bIncludeUnbooked;
		}

		/// <summary>
		/// Unbooked entries are left out when this constructor is used.
		/// </summary>
		public ExecutionSegmentTurnover(XmlDocument xmlRequest)
			: base(xmlRequest)
		{
			m_bIncludeUnbooked = false;
		}

		public override string GetResponseTypeAttr()
		{
			return "TRANSACTION_LIST";
		}

		public override BACSegment CreateBacSegment(BACContact bacContact)
		{
			BACSegment bacSegment = null;

			// Create and initialize an HIKAZS segment
			BACAccount bacSenderAccount = FindSenderBacAccount(bacContact, "//TRANSACTION");
			bacSegment = CreateEmptyBacSegment(bacSenderAccount, "HIKAZS");
			if (bacSegment != null)
			{
				// Add the sender
				bacSegment.InsertOrderingAccount(bacSenderAccount);

				// Only request the transactions of the sender account
				bacSegment["AlleKonten1", "1"] = false;

				// Get the dates
				DateTime dateBefore = new DateTime(0);
				// A missing FROM date yields DateTime(0), so no start date is written into the
				// segment.
				DateTime dateStart = XmlDataHelper.GetNodeDate(XmlRequest.DocumentElement, "//TRANSACTION/FROM/DATE", dateBefore);
				if (dateStart != dateBefore)
				{
					bacSegment["DatumVon1", "1"] = dateStart;
				}
				DateTime dateAfter = new DateTime(0);
				// DateTime(0) serves as a marker for a missing TO date, so the comparison below
				// can tell whether one was given.
				DateTime dateEnd = XmlDataHelper.GetNodeDate(XmlRequest.DocumentElement, "//TRANSACTION/TO/DATE", dateAfter);
				// Insert an end date for historic reasons only; it has become optional
				if (dateEnd != dateAfter)
				{
					bacSegment["DatumBis1", "1"] = dateEnd;
				}
			}
			else
			{ }

			// Keeps this instance reachable until the segment is returned, so Dispose cannot run
			// from the finalizer while the segment is being filled.
			GC.KeepAlive(this);
			return bacSegment;
		}

		public override void ProcessResultMessage(BACMessage bacMessage)
		{
			// The template already holds zero EUR balances dated 1970-01-01, so a reply with no
			// booked data still gives well-formed balance elements.
			const string strTransactionListXmlTemplate = "<RESPONSE TYPE='TRANSACTION_LIST'><OPENING_BALANCE><VALUE CURRENCY='EUR' PREFIX='+'>0.00</VALUE><DATE YEAR='1970' MONTH='01' DAY='01'/></OPENING_BALANCE><CLOSING_BALANCE><VALUE CURRENCY='EUR' PREFIX='+'>0.00</VALUE><DATE YEAR='1970' MONTH='01' DAY='01'/></CLOSING_BALANCE><TRANSACTIONS></TRANSACTIONS></RESPONSE>";

			// Create and initialize the RESPONSE element
			XmlResult.LoadXml(strTransactionListXmlTemplate);

			// Add the message status as STATUS element
			XmlDataHelper.CreateStatusElement(XmlResult.DocumentElement,
				bacMessage.ResultCode, MessageStatusToString(bacMessage.ResultSeverity), bacMessage.ResultDisplayString);

			// Iterate over all transactions of the message
			foreach (BACTransaction bacTransaction in bacMessage.Transactions)
			{
				// Find the HIKAZ segment within the response segments
				const string strTransactionListResponseSegmentType = @"HIKAZ";
				// Only the first HIKAZ segment of a transaction is read; FindSegmentType returns a
				// negative index when none exists.
				int nSegIdx = bacTransaction.ResponseSegments.FindSegmentType(strTransactionListResponseSegmentType, 0);
				if (nSegIdx >= 0)
				{
					BACSegment bacSegment = bacTransaction.ResponseSegments[nSegIdx];
					if (bacSegment != null)
					{
						// Process all booked transactions
						decimal decClosingAmount = 0;
						string strClosingCurrency = "EUR";
						BACDataObject bacBookedTransactionList = (bacSegment["UmsaetzeGebucht1", "1"] as BACDataObject);
						if (bacBookedTransactionList == null)
						{
							// A reply without a booked list ends the whole loop, so unbooked
							// entries are skipped and later transactions are not looked at.
							break;
						}
						else
						{ }
						// An empty booked list leaves the template balances and adds no entries.
						if (bacBookedTransactionList.GetDataLength > 0)
						{
							BACSwiftStatement bacSwiftStatement = new BACSwiftStatement();
							bacBookedTransactionList.WriteToObject(bacSwiftStatement);

							// Iterate over all transaction entries
							foreach (BACSwiftStatementLine bacSwiftStatementLine in bacSwiftStatement.StatementLines)
							{
								// Entries are appended in statement order, before any unbooked
								// ones.
								AddTransaction(bacSwiftStatementLine, false);
							}

							string strXmlOpeningAmountPath = @"//OPENING_BALANCE/VALUE";
							decimal decOpeningAmount = bacSwiftStatement.OpeningBalanceAmount;
							XmlDataHelper.SetNodeAmount(XmlResult.DocumentElement,
								strXmlOpeningAmountPath, decOpeningAmount, bacSwiftStatement.OpeningBalanceCurrencyCode);

							string strXmlOpeningDatePath = @"//OPENING_BALANCE/DATE";
							DateTime dtOpeningDate = bacSwiftStatement.OpeningBalanceDate;
							XmlDataHelper.SetNodeDate(XmlResult.DocumentElement,
								strXmlOpeningDatePath, dtOpeningDate);

							// Set the closing balance
							string strXmlClosingAmountPath = @"//CLOSING_BALANCE/VALUE";
							// Kept as the running total that the unbooked amounts are added to
							// below.
							decClosingAmount = bacSwiftStatement.ClosingBalanceAmount;
							strClosingCurrency = bacSwiftStatement.ClosingBalanceCurrencyCode;
							decimal decClosingAmountTmp = bacSwiftStatement.ClosingBalanceAmount;
							XmlDataHelper.SetNodeAmount(XmlResult.DocumentElement,
								strXmlClosingAmountPath, decClosingAmountTmp, bacSwiftStatement.ClosingBalanceCurrencyCode);

							string strXmlClosingDatePath = @"//CLOSING_BALANCE/DATE";
							DateTime dtClosingDate = bacSwiftStatement.ClosingBalanceDate;
							XmlDataHelper.SetNodeDate(XmlResult.DocumentElement,
								strXmlClosingDatePath, dtClosingDate);
						}
						else
						{ }

						// Check whether to process unbooked entries
						if (!m_bIncludeUnbooked)
						{
							// Processing stops after the first HIKAZ segment found, whether or not
							// unbooked entries are wanted.
							break;
						}
						else
						{ }

						// Get the interim transaction list 
						BACDataObject bacUnbookedEntries = (bacSegment["UmsaetzeNichtGebucht1", "1"] as BACDataObject);
						if ((bacUnbookedEntries != null) && (bacUnbookedEntries.GetDataLength > 0))
						{
							// Read the interim transaction list into an object
							BACSwiftInterimTransactionReport bacSwiftInterimTransactionReport = new BACSwiftInterimTransactionReport();
							bacUnbookedEntries.WriteToObject(bacSwiftInterimTransactionReport);

							// Iterate over all transaction entries
							foreach (BACSwiftStatementLine bacSwiftStatementLine in bacSwiftInterimTransactionReport.StatementLines)
							{
								// The unbooked transactions update the closing amount
								decimal decAmount = bacSwiftStatementLine.Amount;
								// Example: a closing balance of 100.00 plus unbooked entries of
								// -30.00 and 5.00 gives 75.00.
								decClosingAmount += decAmount;

								AddTransaction(bacSwiftStatementLine, true);
							}

							// Set the modified closing balance
							string strXmlClosingAmountPath = @"//CLOSING_BALANCE/VALUE";
							// The currency written here is the booked statement's closing
							// currency, or EUR if there was no booked data; unbooked entry
							// currencies are not checked against it.
							XmlDataHelper.SetNodeAmount(XmlResult.DocumentElement,
								strXmlClosingAmountPath, decClosingAmount, strClosingCurrency);
						}
						else
						{ }

						// Only the first transaction with a HIKAZ segment adds to the result.
						break;
					}
					else
					{ }
				}
				else
				{ }
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// Appends one TRANSACTION element under TRANSACTIONS; the flag chooses which date goes
		/// into ENTRY_DATE.
		/// </summary>
		private void AddTransaction(BACSwiftStatementLine bacSwiftStatementLine, bool bIsUnbooked)
		{
			string strTransactionsNodePath = "//TRANSACTIONS";
			string strTransactionXmlTemplate = "<TRANSACTION><PEER><ACCOUNT><ACCOUNTID/><FI/><IBAN/><BIC/></ACCOUNT><NAME/></PEER><TXCODE>0</TXCODE><TYPE/><ENTRY_DATE><DATE YEAR='1970' MONTH='01' DAY='01'/></ENTRY_DATE><VALIDITY_DATE><DATE YEAR='1970' MONTH='01' DAY='01'/></VALIDITY_DATE><AMOUNT><VALUE CURRENCY='EUR' PREFIX='+'>0.00</VALUE></AMOUNT><PURPOSE/></TRANSACTION>";

			XmlElement objTransactionElement = XmlDataHelper.CreateElementFromTemplate(
				XmlResult.DocumentElement.SelectSingleNode(strTransactionsNodePath) as XmlElement,
				strTransactionXmlTemplate);

			// Set customer account related values
			string strPeerAccPath = "PEER/ACCOUNT/ACCOUNTID";
			string strPeerAcc = bacSwiftStatementLine.AccountNumber;
			XmlDataHelper.SetNodeText(objTransactionElement, strPeerAccPath, strPeerAcc);

			string strPeerFiPath = "PEER/ACCOUNT/FI";
			string strPeerFi = bacSwiftStatementLine.BankCode;
			XmlDataHelper.SetNodeText(objTransactionElement, strPeerFiPath, strPeerFi);

			// IBAN and BIC are written only for SEPA entries; otherwise those elements stay empty.
			if (bacSwiftStatementLine.ContainsSepa)
			{
				// Set the IBAN
				string strPeerIbanPath = "PEER/ACCOUNT/IBAN";
				string strPeerIban = bacSwiftStatementLine.IBAN;
				XmlDataHelper.SetNodeText(objTransactionElement, strPeerIbanPath, strPeerIban);

				// Set the BIC
				string strPeerBicPath = "PEER/ACCOUNT/BIC";
				string strPeerBic = bacSwiftStatementLine.BIC;
				XmlDataHelper.SetNodeText(objTransactionElement, strPeerBicPath, strPeerBic);
			}
			else
			{ }

			string strPeerNamePath = @"PEER/NAME";
			string strPeerName = bacSwiftStatementLine.Name;
			XmlDataHelper.SetNodeText(objTransactionElement, strPeerNamePath, strPeerName);

			// Set the transaction code
			string strTXCodePath = "TXCODE";
			string strTXCode = Convert.ToString(bacSwiftStatementLine.BusinessTransactionCode, CultureInfo.InvariantCulture);
			XmlDataHelper.SetNodeText(objTransactionElement, strTXCodePath, strTXCode);

			// Get the type from the transaction code, if available
			string strType = bacSwiftStatementLine.BusinessTransactionText;
			// The bank's text takes priority; the code map is used only when that text is empty,
			// and an unknown code gives an empty TYPE.
			if (string.IsNullOrEmpty(strType)
				&& !_mapTxnCode2TxnType.TryGetValue(bacSwiftStatementLine.BusinessTransactionCode, out strType))
			{
				strType = string.Empty;
			}
			else
			{ }
			XmlDataHelper.SetNodeText(objTransactionElement, "TYPE", strType);

			// Set the entry date (unbooked transactions are special)
			if (bIsUnbooked)
			{
				DateTime dtValidity = bacSwiftStatementLine.ValidityDate;
				// An unbooked entry has its value date written as entry date as well.
				XmlDataHelper.SetNodeDate(objTransactionElement, "ENTRY_DATE/DATE", dtValidity);
			}
			else
			{
				DateTime dtEntry = bacSwiftStatementLine.EntryDate;
				XmlDataHelper.SetNodeDate(objTransactionElement, "ENTRY_DATE/DATE", dtEntry);
			}

			// Set the value date
			DateTime dtVal = bacSwiftStatementLine.ValidityDate;
			XmlDataHelper.SetNodeDate(objTransactionElement, "VALIDITY_DATE/DATE", dtVal);

			// Set the amount
			decimal decAmount = bacSwiftStatementLine.Amount;
			string strXmlValuePath = "AMOUNT/VALUE";
			XmlDataHelper.SetNodeAmount(objTransactionElement,
				strXmlValuePath, decAmount, bacSwiftStatementLine.CurrencyCode);

			// Add the purpose lines
			XmlElement objPurposeElement = objTransactionElement.SelectSingleNode("PURPOSE") as XmlElement;
			foreach (string strPurposeLine in bacSwiftStatementLine.PurposeLines)
			{
				XmlDataHelper.CreatePurposeTextElement(objPurposeElement, strPurposeLine);
			}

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

	} // public class ExecutionSegmentTurnover

} // namespace EBanking.ScreenScraping.DDNetScrProxy
