/*
 * Turns an XML banking request into a worker object for one kind of bank order. The static
 * factories read the root element name, the TYPE attribute and the TRANSACTION_KEY text, and
 * return the matching subclass, or null when nothing matches. Each instance keeps its own copy of
 * the request and an XmlResult document that subclasses fill. Subclasses build the outgoing
 * BACSegment in CreateBacSegment with FindSenderBacAccount and CreateEmptyBacSegment, as the
 * balance subclass does, and write the bank's answer into XmlResult in ProcessResultMessage. The
 * other protected helpers read request or bank parameter values and fall back to defaults when
 * data is missing.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml;
using DDBAC.Net;

namespace EBanking.ScreenScraping.DDNetScrProxy
{
	public abstract class ExecutionSegment : IDisposable
	{

		/// <summary>
		/// Result of GetStandingOrderState, taken from the request's STATE text.
		/// </summary>
		public enum StandingOrderState
		{
			sostatNone,
			sostatCreate,
			sostatEdit,
			sostatRemove
		};

		/// <summary>
		/// Filled once by the static constructor and shared by all instances; keys are integer
		/// codes, values are display texts.
		/// </summary>
		protected static Dictionary<int, string> _mapTxnCode2TxnType;

		private XmlDocument m_xmlRequest;
		private XmlDocument m_xmlResult;
		private bool m_bTanUsed;

		/// <summary>
		/// A null request throws ArgumentNullException; the result starts as a RESPONSE element
		/// with an empty TYPE until a subclass replaces it.
		/// </summary>
		public ExecutionSegment(XmlDocument xmlRequest) {
			m_xmlRequest = null;
			m_xmlResult = null;
			m_bTanUsed = false;
			if (xmlRequest == null)
				throw new ArgumentNullException("xmlRequest");
			// XmlDocument.Clone makes a deep copy, so later changes to the caller's document do
			// not reach this segment.
			m_xmlRequest = (XmlDocument) xmlRequest.Clone();
			m_xmlResult = new XmlDocument();
			m_xmlResult.LoadXml("<RESPONSE TYPE=''/>");
			GC.KeepAlive(this);
		}

		public XmlDocument XmlResult {
			get { return m_xmlResult; }
		}

		public bool TanUsed {
			get { return m_bTanUsed; }
			set { m_bTanUsed = value; }
		}

		/// <summary>
		/// Copies the request's TAN element text into the contact's TAN field; a null contact or a
		/// missing or empty TAN leaves the contact untouched, and TanUsed is not changed here.
		/// </summary>
		public void AppendClassicTan(BACContact bacContact) {
			if (bacContact != null) {
				string sTAN = XmlDataHelper.GetNodeText(m_xmlRequest.DocumentElement, "TAN", "");
				if (!String.IsNullOrEmpty(sTAN)) {
					bacContact.SetField("TAN", sTAN);
				}
			}
			GC.KeepAlive(this);
		}

		public abstract string GetResponseTypeAttr();

		public abstract BACSegment CreateBacSegment(BACContact bacContact);
		public abstract void ProcessResultMessage(BACMessage bacMessage);

		/// <summary>
		/// Returns null for a null request, an unknown root element, an unknown TYPE or an unlisted
		/// TRANSACTION_KEY.
		/// </summary>
		public static ExecutionSegment BuildSegmentBank(XmlDocument xmlRequest) {

			ExecutionSegment eSeg = null;
			
			if (xmlRequest != null) {
				if (xmlRequest.DocumentElement.Name == "TRANSACTION") {
					String sType = XmlDataHelper.GetNodeText(xmlRequest.DocumentElement, "@TYPE", "");
					if (sType == "BALANCE") {
						eSeg = new ExecutionSegmentBalance(xmlRequest);
					}
					else if (sType == "TRANSACTION_LIST") {
						eSeg = new ExecutionSegmentTurnover(xmlRequest);
					}
					else if (sType == "STANDING_ORDERS") {
						if (XmlDataHelper.GetNodeText(xmlRequest.DocumentElement, "@SUBTYPE", "") == "SEPA") {
							return new ExecutionSegmentSepaStandingOrderList(xmlRequest);
						}
						else {
							return new ExecutionSegmentNatStandingOrderList(xmlRequest);
						}
					}
					else {
						// Any other TYPE, including none, is dispatched by the TRANSACTION_KEY
						// text; each key list picks one request family.
						String sTxnKeyValue = XmlDataHelper.GetNodeText(xmlRequest.DocumentElement, "TRANSACTION_KEY", "");
						if (sTxnKeyValue == "51" || sTxnKeyValue == "53" || sTxnKeyValue == "54" || sTxnKeyValue == "67" || sTxnKeyValue == "69") {
							// A TIME_PHASED attribute of exactly "1" selects the time-phased
							// variant; any other value or no attribute selects the plain one.
							if (XmlDataHelper.GetNodeText(xmlRequest.DocumentElement, "@TIME_PHASED", "") == "1") {
								eSeg = new ExecutionSegmentTimePhasedNatRemittance(xmlRequest);
							} else {
								eSeg = new ExecutionSegmentNatRemittance(xmlRequest);
							}
						}
						else if (sTxnKeyValue == "13" || sTxnKeyValue == "16" || sTxnKeyValue == "153" || sTxnKeyValue == "154" || sTxnKeyValue == "169") {
							if (XmlDataHelper.GetNodeText(xmlRequest.DocumentElement, "@TIME_PHASED", "") == "1") {
								return new ExecutionSegmentTimePhasedSepaRemittance(xmlRequest);
							} else {
								return new ExecutionSegmentSepaRemittance(xmlRequest);
							}
						}
					}
				}
				else if (xmlRequest.DocumentElement.Name == "STANDING_ORDER") {
					// Only the key text "1052" yields the SEPA standing order; any other key,
					// including none, yields the national one.
					if (XmlDataHelper.GetNodeText(xmlRequest.DocumentElement, "TRANSACTION_KEY", "") == "1052") {
						return new ExecutionSegmentSepaStandingOrder(xmlRequest);
					} else {
						return new ExecutionSegmentNatStandingOrder(xmlRequest);
					}
				}
			}

			return eSeg;
		}

		/// <summary>
		/// Falls back to the plain balance or turnover segment when the contact, its bank data, or
		/// the named entry in that bank data is missing. Any other TYPE or root element gives null.
		/// </summary>
		public static ExecutionSegment BuildSegmentCreditCard(BACContact bacContact, XmlDocument xmlRequest) {

			ExecutionSegment eSeg = null;
			
			if (xmlRequest != null && xmlRequest.DocumentElement.Name == "TRANSACTION") {
				String sType = XmlDataHelper.GetNodeText(xmlRequest.DocumentElement, "@TYPE", "");
				if (sType == "BALANCE") {
					if (bacContact == null || bacContact.BankData == null || bacContact.BankData.FindBest("DIKKSS") == null) {
						eSeg = new ExecutionSegmentBalance(xmlRequest);
					} else {
						eSeg = new ExecutionSegmentBalanceCreditCard(xmlRequest);
					}
				}
				else if (sType == "TRANSACTION_LIST") {
					if (bacContact == null || bacContact.BankData == null || bacContact.BankData.FindBest("DIKKUS") == null) {
						eSeg = new ExecutionSegmentTurnover(xmlRequest, true);
					} else {
						eSeg = new ExecutionSegmentTurnoverCreditCard(xmlRequest);
					}
				}
			}

			return eSeg;
		}

		/// <summary>
		/// Runs once before first use of the class; every key is distinct, so none of the Add calls
		/// throws.
		/// </summary>
		static ExecutionSegment() {
			_mapTxnCode2TxnType = new Dictionary<int, string>();
			_mapTxnCode2TxnType.Add(4, "Lastschrift");
			_mapTxnCode2TxnType.Add(5, "Lastschrift");
			_mapTxnCode2TxnType.Add(8, "Dauerauftrag Belastung");
			_mapTxnCode2TxnType.Add(13, "EU-Standardüberweisung");
			_mapTxnCode2TxnType.Add(15, "Auslandsüberweisung ohne Meldeteil");
			_mapTxnCode2TxnType.Add(18, "Überweisungsauftrag");
			_mapTxnCode2TxnType.Add(19, "Überweisungsauftrag");
			_mapTxnCode2TxnType.Add(20, "Überweisungsauftrag");
			_mapTxnCode2TxnType.Add(51, "Überweisungsgutschrift");
			_mapTxnCode2TxnType.Add(52, "Dauerauftragsgutschrift");
			_mapTxnCode2TxnType.Add(53, "Lohn-, Gehalts-, Rentengutschrift");
			_mapTxnCode2TxnType.Add(54, "Vermögenswirksame Leistungen");
			_mapTxnCode2TxnType.Add(56, "Überweisungen öffentlicher Kassen");
			_mapTxnCode2TxnType.Add(63, "EU-Standardüberweisung Gutschr.");
			_mapTxnCode2TxnType.Add(65, "Auslandsüberw. ohne Meldeteil Gutschr.");
			_mapTxnCode2TxnType.Add(71, "Lastschrift Einreichung");
			_mapTxnCode2TxnType.Add(105, "SEPA-Lastschrift");
			_mapTxnCode2TxnType.Add(116, "SEPA-Überweisung");
			_mapTxnCode2TxnType.Add(166, "SEPA-Überweisung Gutschrift");
			_mapTxnCode2TxnType.Add(171, "SEPA-Lastschrift Einreichung");
			_mapTxnCode2TxnType.Add(191, "SEPA-Sammelüberweisung");
			_mapTxnCode2TxnType.Add(192, "SEPA-Sammellastschrift Einreichung");
			_mapTxnCode2TxnType.Add(194, "SEPA-Sammelüberweisung Gutschrift");
			_mapTxnCode2TxnType.Add(195, "SEPA-Sammellastschrift");
			_mapTxnCode2TxnType.Add(206, "Auslandsüberweisung");
		}

		protected XmlDocument XmlRequest {
			get { return m_xmlRequest; }
		}

		/// <summary>
		/// sXPath names the request node holding ACCOUNT and ADDRESS. Returns null only when
		/// bacContact is null; otherwise it throws ApplicationException if no account matches.
		/// </summary>
		protected BACAccount FindSenderBacAccount(BACContact bacContact, string sXPath) {

			BACAccount bacAccount = null;
			
			if (bacContact != null) {
				string sAccountIban = XmlDataHelper.GetNodeText(m_xmlRequest.DocumentElement, sXPath + "/ACCOUNT/IBAN", "");
				string sAccountBIC = XmlDataHelper.GetNodeText(m_xmlRequest.DocumentElement, sXPath + "/ACCOUNT/BIC", "");
				string sAccountNumber = XmlDataHelper.GetNodeText(m_xmlRequest.DocumentElement, sXPath + "/ACCOUNT/ACCOUNTID", "");
				string sAccountSubNumber = XmlDataHelper.GetNodeText(m_xmlRequest.DocumentElement, sXPath + "/ACCOUNT/ACCOUNTID/@SUBID", "");
				// The currency defaults to "EUR" when the request has no CURRENCY attribute.
				string sCurrency = XmlDataHelper.GetNodeText(m_xmlRequest.DocumentElement, sXPath + "/ACCOUNT/ACCOUNTID/@CURRENCY", "EUR");
				string sBankNumber = XmlDataHelper.GetNodeText(m_xmlRequest.DocumentElement, sXPath + "/ACCOUNT/FI", "");
				string sName1 = XmlDataHelper.GetNodeText(m_xmlRequest.DocumentElement, sXPath + "/ADDRESS/NAME[1]", "");
				string sName2 = XmlDataHelper.GetNodeText(m_xmlRequest.DocumentElement, sXPath + "/ADDRESS/NAME[2]", "");

				BankCodeMapper bankCodeMapper = null;
				// The mapper is disposed in the finally block even when matching throws.
				try {
					bankCodeMapper = new BankCodeMapper(sBankNumber);

					if (bankCodeMapper.IsCreditCard()) {
						foreach (BACAccount bacenum in bacContact.Accounts) {
							// Each run of non-digits in the stored number becomes \S+, so a stored
							// "4111****1234" gives the pattern "4111\S+1234", which matches a
							// request number of "4111222233331234". IsMatch is unanchored, so the
							// match may lie anywhere in the request number.
							String sRegExCC = Regex.Replace(bacenum.AccountNumber, @"\D+", @"\S+");
							if (Regex.IsMatch(sAccountNumber, sRegExCC)) {
								bacAccount = bacenum;
								break;
							}
						}
						if (bacAccount == null && sAccountNumber.Length > 4) {
							foreach (BACAccount bacenum in bacContact.Accounts) {
								// Second pass for request numbers longer than four characters: a
								// run of four or more zeros followed by at least four digits
								// becomes \S+, so a stored "4111000000001234" gives "4111\S+1234".
								string sRegExCC = Regex.Replace(bacenum.AccountNumber, @"0{4,}(?=\d{4,})", @"\S+");
								if (Regex.IsMatch(sAccountNumber, sRegExCC)) {
									bacAccount = bacenum;
									break;
								}
							}
						}
					}
					else if (bankCodeMapper.IsLoyaltyProgram()) {
						foreach (BACAccount bacenum in bacContact.Accounts) {
							string sSearchString;
							// The request number is cut to its first 30 characters, and the first
							// account whose number starts with it, by ordinal comparison, is
							// taken.
							if (sAccountNumber.Length > 30)
								sSearchString = sAccountNumber.Remove(30);
							else
								sSearchString = sAccountNumber;
							if (bacenum.AccountNumber.StartsWith(sSearchString, StringComparison.Ordinal)) {
								bacAccount = bacenum;
								break;
							}
						}
					} else {
						// All other banks match on IBAN, BIC, account number, sub-number, bank
						// code and currency together.
						bacAccount = bacContact.Accounts.FindAccount(sAccountIban, sAccountBIC, sAccountNumber, sAccountSubNumber, sBankNumber, sCurrency);
					}
				}
				finally {
					if (bankCodeMapper != null)
						bankCodeMapper.Dispose();
				}

				if (bacAccount == null)
					throw new ApplicationException(ResourceDataHelper.GetString("ERROR_EXECSEGMENT_FIND_SENDERACCOUNT"));

				// When the request gives a first name line, both name fields of the found account
				// are overwritten, so NameZwei becomes empty if the second line is missing.
				if (! String.IsNullOrEmpty(sName1)) {
					bacAccount.NameEins = sName1;
					bacAccount.NameZwei = sName2;
				}
			}

			GC.KeepAlive(this);
			return bacAccount;
		}
		
		/// <summary>
		/// Returns null for a null account or when the account has no bank parameter segment of
		/// sType.
		/// </summary>
		protected BACSegment CreateEmptyBacSegment(BACAccount bacAccount, string sType) {

			BACSegment bacSegment = null;
			
			if (bacAccount != null) {
				BACSegment bacSegmentHispa = bacAccount.FindOptimalBPDSegment(sType, false);
				if (bacSegmentHispa != null) {
					// Keeps the first five characters of the parameter segment's type and sets the
					// second to 'K', keeping its version: a type of "HISALS" gives "HKSAL".
					// ToCharArray(0, 5) throws for types shorter than five characters.
					char[] chars = bacSegmentHispa.Type.ToCharArray(0, 5);
					chars[1] = 'K';
					bacSegment = new BACSegment(new string(chars), bacSegmentHispa.Version);
				}
			}

			GC.KeepAlive(this);
			return bacSegment;
		}

		protected string MessageStatusToString(BACMessageStatus eMessageStatus) {

			const string sSUCCESS = "SUCCESS";
			
			string sStatus = sSUCCESS;
			// ok maps to SUCCESS, warning to WARNING, error to ERROR; any other value keeps the
			// SUCCESS default.
			switch (eMessageStatus) {
				case BACMessageStatus.ok:
					sStatus = sSUCCESS;
					break;
				case BACMessageStatus.warning:
					sStatus = "WARNING";
					break;
				case BACMessageStatus.error:
					sStatus = "ERROR";
					break;
			}

			return sStatus;
		}

		protected StandingOrderState GetStandingOrderState(string sXPath) {

			StandingOrderState eState;
			
			string sState = XmlDataHelper.GetNodeText(m_xmlRequest.DocumentElement, sXPath + "/STATE", "");
			// Comparison is exact and case-sensitive; a missing STATE or any other text gives
			// sostatNone.
			if (sState == "new") {
				eState = StandingOrderState.sostatCreate;
			} else if (sState == "edit") {
				eState = StandingOrderState.sostatEdit;
			} else if (sState == "delete") {
				eState = StandingOrderState.sostatRemove;
			} else {
				eState = StandingOrderState.sostatNone;
			}

			GC.KeepAlive(this);
			return eState;
		}

		/// <summary>
		/// Returns 0 when the account is null, no parameter segment of sType exists, or that
		/// segment has no "Parameter" group; otherwise returns its MinVorlaufzeit integer.
		/// </summary>
		protected virtual int GetMinVorlaufDays(BACAccount bacAccount, string sType) {
		
			int nVorlaufDays = 0;
		
			if (bacAccount != null) {
				BACSegment bacsegment = bacAccount.FindOptimalBPDSegment(sType, false);
				if (bacsegment != null) {
					int i = bacsegment.FindDEGPos("Parameter", 1);
					if (i >= 0) {
						nVorlaufDays = bacsegment.GetGDInteger(i, "MinVorlaufzeit", 1);
					}
				}
			}

			GC.KeepAlive(this);
			return nVorlaufDays;
		}

		/// <summary>
		/// Same lookup as GetMinVorlaufDays, but reads MaxVorlaufzeit; it also returns 0 in the
		/// same cases.
		/// </summary>
		protected virtual int GetMaxVorlaufDays(BACAccount bacAccount, string sType) {
		
			int nVorlaufDays = 0;
		
			if (bacAccount != null) {
				BACSegment bacsegment = bacAccount.FindOptimalBPDSegment(sType, false);
				if (bacsegment != null) {
					int i = bacsegment.FindDEGPos("Parameter", 1);
					if (i >= 0) {
						nVorlaufDays = bacsegment.GetGDInteger(i, "MaxVorlaufzeit", 1);
					}
				}
			}

			GC.KeepAlive(this);
			return nVorlaufDays;
		}

		#region IDisposable Members

		/// <summary>
		/// The base holds nothing to release; subclasses override this and call back into it.
		/// </summary>
		protected virtual void Dispose(bool disposing) {
		}

		/// <summary>
		/// Runs the disposing path and then tells the runtime it need not finalize this object.
		/// </summary>
		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
			GC.KeepAlive(this);
		}
		#endregion
	}
}
