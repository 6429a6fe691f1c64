/*
 * Wraps the DDBAC web scraping library as a remotable module that takes and returns XML strings. A
 * caller reads a bank's access parameters and supported segment types with GetBankInformation,
 * then signs on with SignOnDialog, which keeps dialog, security and contact in fields for the
 * session. ExecuteDialog runs requests on that session, and SignOffDialog or Dispose ends it. The
 * dialog calls report expected failures as a status element, while other exceptions are rethrown
 * as ApplicationException. TAN prompts from the library reach the QueryForTan event through a
 * per-module data provider, and ActionStarted reports each segment type before it is sent.
 */
using System;
using System.Collections.Specialized;
using System.Xml;
using DDBAC.Net;
using DDBAC.Web.Scraper;


namespace EBanking.ScreenScraping.DDNetScrProxy
{
	/// <summary>
	/// Each instance holds at most one session in m_iDialog, m_iBacSecurity and m_bacContact.
	/// SignOnDialog fills these fields and DelSessionMembers clears them, so ExecuteDialog works
	/// only between a successful sign-on and the next sign-on or sign-off.
	/// </summary>
	public sealed class BacNetModule : MarshalByRefObject, IDDNetScrEvents, 
		                                               IDisposable
	{
		/// <summary>
		/// Raised with "HKIDN" before connecting, with the request segment's type before each
		/// Execute, and with "HKEND" on sign-off.
		/// </summary>
		public event ActionStartedEvent ActionStarted;
		/// <summary>
		/// Reached through m_dialogDataProvider's TanQuery while ExecuteDialog runs; the first
		/// handler's return value is passed back as the answer, and null is passed back when
		/// nothing is subscribed.
		/// </summary>
		public event QueryForTanEvent QueryForTan;
		
		private IDialog m_iDialog;
		private IBACSecurity m_iBacSecurity;
		private BACContact m_bacContact;
		/// <summary>
		/// Set on every sign-on from the bank code, and used by ExecuteDialog to pick the segment
		/// builder; it stays bank until the first sign-on.
		/// </summary>
		private DialogAccountType m_accountType;
		private DDNetDialogDataProvider m_dialogDataProvider;
		/// <summary>
		/// Set to true before each Execute and possibly overwritten by the provider's IsTanUsed
		/// event during the call, then handed to the segment; so true stays the answer unless the
		/// provider reports otherwise.
		/// </summary>
		private bool m_bIsTanUsed;
		/// <summary>
		/// Segment types that GetBankInformation lists for a plain bank code; IsBankTransaction
		/// matches them exactly and case-sensitively, so a type missing here is silently dropped
		/// from the SEGMENTS list.
		/// </summary>
		private static string[] _arrBankTransaction = 
		{ 
			"HIBPA", "HITANS", 
			"HISALS", "HIKAZS", "HIUEBS", "HISUBS", "HITUES", 
			"HIDABS", "HIDAES", "HIDANS", "HIDALS", 
            "HIAOMS",
            "HICCSS", "HICCMS", "HICSES",
            "HICDBS", "HICDES", "HICDNS", "HICDLS",
		} ;
		/// <summary>
		/// Accepted segment types when the bank code maps to a credit card; DIKKSS and DIKKUS also
		/// trigger pseudo segments in AddBankTransactionSegments.
		/// </summary>
		private static string[] _arrCCardTransaction = { "HIBPA", "HISALS", "HIKAZS", "DIKKSS", "DIKKUS" } ;
		private static string[] _arrLoyaltyProgTransaction = { "HIBPA", "HISALS", "HIKAZS" } ;
		/// <summary>
		/// Static, so a single lock covers all instances in the process; it guards the swap of the
		/// process-wide BACBanking.DialogDataProvider in ExecuteDialog.
		/// </summary>
		private static readonly object _providerLock = new object();
		
		public enum DialogAccountType
		{
			acctypeBank = 0,
			acctypeCreditCard = 1,
			acctypeLoyaltyProg = 2
		}

		/// <summary>
		/// The data provider is created once per module and subscribed here, so TAN queries and
		/// TAN-used reports from every later ExecuteDialog come back to this instance.
		/// </summary>
		public BacNetModule()
		{
			m_iDialog = null;
			m_iBacSecurity = null;
			m_bacContact = null;
			m_accountType = DialogAccountType.acctypeBank;
			m_dialogDataProvider = new DDNetDialogDataProvider();
			m_bIsTanUsed = false  ;
			m_dialogDataProvider.TanQuery += new QueryForTanEvent( this.FireQueryForTan );
			m_dialogDataProvider.IsTanUsed += new IsTanUsedEvent( IsTanUsedHandler );
			
			// This is important !!!
			GC.KeepAlive(this);
		}
		
		/// <summary>
		/// A zero initial lease time keeps the remoting lease from expiring, so the object lives
		/// until it is disconnected or the process ends. The check is needed because lease
		/// properties can only be changed while the lease is still in the Initial state.
		/// </summary>
		public override object InitializeLifetimeService()
		{
			System.Runtime.Remoting.Lifetime.ILease lease =
				(System.Runtime.Remoting.Lifetime.ILease)base.InitializeLifetimeService();
			if( lease.CurrentState == System.Runtime.Remoting.Lifetime.LeaseState.Initial )
			{
				lease.InitialLeaseTime = TimeSpan.Zero   ;
			}
			
			// This is important !!!
			GC.KeepAlive(this);
			
			return lease;
		}


		#region IBacBanking interface Members

		/// <summary>
		/// Passes the option straight to BACConfig; any failure comes back as an
		/// ApplicationException carrying only message, help link and source.
		/// </summary>
		public void SetBankingOptions(string sName, string sValue)
		{
			try
			{
				BACConfig.SetOption(sName, sValue);
			}
			catch(Exception ex)
			{
				this.WrapIntoAppExceptionThrow(ex);
			}
		}

		public string GetBankingOptions(string sName)
		{
			string sResult = "";

			try
			{
				sResult = BACConfig.GetOption(sName);
			}
			catch(Exception ex)
			{
				this.WrapIntoAppExceptionThrow(ex);
			}
			return sResult;
		}

		/// <summary>
		/// Returns the scraper ID for a bank code, or an empty string when the mapped code has no
		/// bank info or no web scraping connection. Credit card and loyalty program codes derive
		/// their ID from the bank's default scraper ID.
		/// </summary>
		public string GetWebScraperForBLZ(string sBankCode)
		{
			BankCodeMapper bcodeMapper = null;
			string sResult = "";


			try
			{

				// The mapper is built from the same code it then maps, and it is disposed in the
				// finally block even when the lookup throws.
				bcodeMapper = new BankCodeMapper(sBankCode);
				
				BACBankInfo bankInfo = BACBankInfo.FindByBlz(bcodeMapper.MapBankCode(sBankCode));
				if(bankInfo != null)
				{
				
					BACWebscrapingConnection webscrapingConn = bankInfo.WebscrapingConnection;
					if(webscrapingConn != null)
					{
						string sDefWebScraper = webscrapingConn.SecurityMediaDetailID;
						// For a credit card the default ID gets a CreditCards level, e.g.
						// "X.WebScraping.Y" becomes "X.WebScraping.CreditCards.Y"; an ID without
						// "WebScraping." comes back unchanged.
						if(bcodeMapper.IsCreditCard() == true) // modified for CreditCards
							sResult = sDefWebScraper.Replace("WebScraping.", "WebScraping.CreditCards.");
						else if(bcodeMapper.IsLoyaltyProgram() == true)
						{
							// A loyalty program appends the bank name, e.g. default ID "A.B" with
							// bank name "N" gives "A.B.N".
							sResult = string.Concat(sDefWebScraper, ".", bankInfo.Bankname);
						}
						else
						{
							sResult = sDefWebScraper;
						}
					}

				}

			}
			catch(Exception ex)
			{
				this.WrapIntoAppExceptionThrow(ex);
			}
			finally
			{
				if(bcodeMapper != null)
					bcodeMapper.Dispose();
			}

			// This is important !!!
			GC.KeepAlive(this);

			return sResult;
		}


		/// <summary>
		/// Builds BANK_INFORMATION with a NAME attribute, a PARAMETERS element and a SEGMENTS
		/// element. bResult is only ever set to true, and only when a scraper exists, so the caller
		/// must set it to false beforehand. An unknown bank code gives an empty BANK_INFORMATION
		/// element.
		/// </summary>
		public string GetBankInformation(string sBankCode, ref bool bResult)
		{
			BankCodeMapper bcodeMapper = null;
			XmlDocument xmlDoc=new XmlDocument();
			xmlDoc.LoadXml("<BANK_INFORMATION/>");

			try
			{

				bcodeMapper = new BankCodeMapper(sBankCode);
				
				BACBankInfo bankInfo = BACBankInfo.FindByBlz(bcodeMapper.MapBankCode(sBankCode));
				if(bankInfo != null)
				{
					XmlElement xmlElem = null;
					string sNameAttr = "NAME";

					string sBankName = bankInfo.Bankname;
					// NAME is written as soon as bank info is found, so a bank without a web
					// scraping connection or scraper still gets a result holding only its name.
					xmlDoc.DocumentElement.SetAttribute(sNameAttr, bcodeMapper.MapBankName(sBankName));
					
					BACWebscrapingConnection webscrapingConn = bankInfo.WebscrapingConnection;
					if (webscrapingConn != null)
					{
						string	sMediaDetailId = webscrapingConn.SecurityMediaDetailID;
						if(!string.IsNullOrEmpty(sMediaDetailId))
						{
							IDialog dialog = BACScrapers.GetWebScraper(sMediaDetailId);
							if (dialog != null)
							{
								bResult = true;
								
								xmlElem = xmlDoc.CreateElement("PARAMETERS");
								
								AddBankParameterPIN(dialog, xmlElem);
								if(bcodeMapper.IsCreditCard() == true)
									AddBankParameterCreditCard(bcodeMapper, xmlElem);
								if(this.IsParamUserIDSplitted(webscrapingConn) == true)
								{
									AddBankParameterUserIDSplit(webscrapingConn, 1, xmlElem);
									AddBankParameterUserIDSplit(webscrapingConn, 2, xmlElem);
									AddBankParameterUserIDSplit(webscrapingConn, 3, xmlElem);
								}
								else
								{
									AddBankParameterUserID(webscrapingConn, xmlElem);
								}
								AddBankParameterPIN2(dialog, xmlElem);
								AddBankParameterCustomerID(webscrapingConn, xmlElem);
								
								xmlDoc.DocumentElement.AppendChild(xmlElem);
								
								
								xmlElem = xmlDoc.CreateElement("SEGMENTS");
								// Segments are filtered by the account kind of this bank code, not
								// by m_accountType, so this call does not depend on a sign-on.
								AddBankTransactionSegments(dialog, bcodeMapper, xmlElem);    
								
								xmlDoc.DocumentElement.AppendChild(xmlElem);
							}
						}
					}  
				}
			}
			catch(Exception ex)
			{
				this.WrapIntoAppExceptionThrow(ex);
			}
			finally
			{
				if(bcodeMapper != null)
					bcodeMapper.Dispose();
			}
			
			string sResult = xmlDoc.InnerXml;

			// This is important !!!
			GC.KeepAlive(this);

			return sResult;
		}

		/// <summary>
		/// Signs on with the access data of the account info (FI, PIN and PARAMETERn, the n-th
		/// parameter that GetBankInformation lists) and keeps dialog, security and contact for
		/// ExecuteDialog. The result lists the accounts of the login as ACCOUNT nodes, named as
		/// requests name the sender account, followed by the status.
		/// </summary>
		public string SignOnDialog(IntPtr iParentWnd, string sXmlAccountInfo)
		{
			BankCodeMapper bcodeMapper = null;
			XmlDocument xmlResult = new XmlDocument();
			xmlResult.LoadXml("<SignOn/>");

			try
			{
				// A sign-on replaces the session before.
				DelSessionMembers();

				XmlDocument xmlAccountInfo = new XmlDocument();
				xmlAccountInfo.LoadXml(sXmlAccountInfo);
				string sBankCode = XmlDataHelper.GetNodeText(xmlAccountInfo.DocumentElement, "//ACCOUNT_INFO/FI", "");

				bcodeMapper = new BankCodeMapper(sBankCode);
				if(bcodeMapper.IsCreditCard() == true)
					m_accountType = DialogAccountType.acctypeCreditCard;
				else if(bcodeMapper.IsLoyaltyProgram() == true)
					m_accountType = DialogAccountType.acctypeLoyaltyProg;
				else
					m_accountType = DialogAccountType.acctypeBank;

				BACBankInfo bankInfo = BACBankInfo.FindByBlz(bcodeMapper.MapBankCode(sBankCode));
				BACWebscrapingConnection webscrapingConn = null;
				if(bankInfo != null)
					webscrapingConn = bankInfo.WebscrapingConnection;
				// GetWebScraperForBLZ turns its own failures into ApplicationException, which the
				// first catch below turns into an error status instead of letting it propagate.
				string sWebScraper = GetWebScraperForBLZ(sBankCode);
				IDialog iDialog = null;
				if(!string.IsNullOrEmpty(sWebScraper))
					iDialog = BACScrapers.GetWebScraper(sWebScraper);
				// Thrown as ApplicationException on purpose, so the catch below clears the session
				// and returns an error status.
				if((webscrapingConn == null) || (iDialog == null))
					throw new ApplicationException(ResourceDataHelper.GetString("ERROR_EXECUTE_NO_SIGNON"));

				// The parameters follow the PIN in GetBankInformation's order; the card number of a
				// credit card is the account number of the requests and is not needed here.
				int iParam = 2;
				if((bcodeMapper.IsCreditCard() == true) && (bcodeMapper.GetAccessParam() != null))
					iParam++;
				// Read before the split check, so with split user IDs this holds the UserID1
				// value; it also becomes the PayPal API user name below.
				string sUserID = GetAccountInfoParameter(xmlAccountInfo, iParam);
				if(this.IsParamUserIDSplitted(webscrapingConn) == true)
				{
					for(int iNum = 1; iNum <= 3; iNum++)
					{
						// A split part that the connection lacks does not use up a position, so
						// the next part is read from the same PARAMETERn.
						if(SetContactParameterUserIDSplit(webscrapingConn, iNum, GetAccountInfoParameter(xmlAccountInfo, iParam)) == true)
							iParam++;
					}
				}
				else if(SetContactParameterUserID(webscrapingConn, sUserID) == true)
				{
					iParam++;
				}
				foreach(ParameterInfo pInfo in iDialog.Parameters)
				{
					// Each scraper PIN2 parameter takes up one position; its value is not read
					// here.
					if(pInfo.ID == "PIN2")
						iParam++;
				}
				string sCustomerID = GetAccountInfoParameter(xmlAccountInfo, iParam);
				SetContactParameterCustomerID(webscrapingConn, sCustomerID);

				string sPIN = ExtractPIN(xmlAccountInfo, sBankCode);
				// The PayPal provider is set on BACBanking for the whole process and is still set
				// after this call; the PIN serves as API password and the CustomerID value as
				// signature.
				if(bcodeMapper.IsPaypal() == true)
				{
					// PayPal is reached through its API with the credentials of the account info.
					PayPalContactDataProvider payPalProvider = new PayPalContactDataProvider();
					payPalProvider.PayPalApiUserName = sUserID;
					payPalProvider.PayPalApiPassword = sPIN;
					payPalProvider.PayPalApiSignature = sCustomerID;
					BACBanking.ContactDataProvider = payPalProvider;
				}

				m_bacContact = webscrapingConn.CreateContact();
				m_bacContact["PIN"] = sPIN;
				// Security comes from the contact's UI authentication with the caller's window,
				// and the scraper is stored only after it succeeds.
				m_iBacSecurity = m_bacContact.AuthenticateUI(iParentWnd);
				m_iDialog = iDialog;

				this.FireActionStarted("HKIDN");
				BACMessage bacMessage = m_iDialog.Connect(m_bacContact, m_iBacSecurity);
				string sSeverity = MessageStatusToString(bacMessage.ResultSeverity);
				// With an ERROR result the session is cleared, so later ExecuteDialog calls report
				// no sign-on, but the status element is still written below.
				if(sSeverity == "ERROR")
				{
					DelSessionMembers();
				}
				else
				{
					foreach(BACAccount bacAccount in m_bacContact.Accounts)
					{
						// The template's EUR currency is only a default and is overwritten with
						// the account's currency on the next line.
						XmlElement xmlElemAccount = XmlDataHelper.CreateElementFromTemplate(xmlResult.DocumentElement, 
							"<ACCOUNT><ACCOUNTID CURRENCY='EUR'/><FI/><IBAN/><BIC/></ACCOUNT>");
						XmlDataHelper.SetNodeText(xmlElemAccount, "ACCOUNTID", bacAccount.AccountNumber);
						XmlDataHelper.SetNodeText(xmlElemAccount, "ACCOUNTID/@CURRENCY", bacAccount.Currency);
						// The code signed on with, so that requests for a credit card or loyalty
						// account are mapped again.
						XmlDataHelper.SetNodeText(xmlElemAccount, "FI", sBankCode);
						XmlDataHelper.SetNodeText(xmlElemAccount, "IBAN", bacAccount.IBAN);
						XmlDataHelper.SetNodeText(xmlElemAccount, "BIC", bacAccount.BIC);
					}
				}
				XmlDataHelper.CreateStatusElement(xmlResult.DocumentElement, bacMessage.ResultCode, 
					                              sSeverity, bacMessage.ResultDisplayString);
			}
			catch(ApplicationException applEx)
			{
				DelSessionMembers();
				XmlDataHelper.CreateStatusElementError(xmlResult.DocumentElement, 
					                                   applEx.Message);
			}
			catch(Exception ex)
			{
				this.WrapIntoAppExceptionThrow(ex);
			}
			finally
			{
				if(bcodeMapper != null)
					bcodeMapper.Dispose();
			}

			string sRetVal = xmlResult.InnerXml;

			// This is important !!!
			GC.KeepAlive(this);

			return sRetVal;
		}

		/// <summary>
		/// Returns "" when PARAMETERn is missing; the invariant culture keeps the element name as,
		/// for example, PARAMETER2.
		/// </summary>
		private static string GetAccountInfoParameter(XmlDocument xmlAccountInfo, int iNum)
		{
			return XmlDataHelper.GetNodeText(xmlAccountInfo.DocumentElement, 
				                             "//ACCOUNT_INFO/PARAMETER" + iNum.ToString(System.Globalization.CultureInfo.InvariantCulture), "");
		}

		/// <summary>
		/// Always clears the session, and the status is success only if Disconnect does not throw.
		/// It can be called without a session, in which case it only raises the HKEND event.
		/// </summary>
		public string SignOffDialog()
		{
            XmlDocument xmlResult = new XmlDocument();
			xmlResult.LoadXml("<SignOff/>");

			try
			{
				this.FireActionStarted( "HKEND" ) ;

				try
				{
					if(m_iDialog != null)
						m_iDialog.Disconnect();
				}
				finally
				{
					// The inner finally clears the session even if Disconnect throws; that
					// exception then reaches the outer catches.
					DelSessionMembers();
				}

				string sInfoSignoffSucc = ResourceDataHelper.GetString("INFO_SIGNOFF_SUCCESSFUL");
					
				XmlDataHelper.CreateStatusElementSuccess(xmlResult.DocumentElement, 
					                                     sInfoSignoffSucc);
			}
			catch(ApplicationException applEx)
			{
				XmlDataHelper.CreateStatusElementError(xmlResult.DocumentElement, 
					                                   applEx.Message);
			}
			catch(Exception ex)
			{
				this.WrapIntoAppExceptionThrow(ex);
			}
			
			string sRetVal = xmlResult.InnerXml;

			// This is important !!!
			GC.KeepAlive(this);

			return sRetVal;
		}
		/// <summary>
		/// Runs one request on the signed-on session. On success the result is the segment's own
		/// XML; otherwise it is a RESPONSE element with an error status.
		/// </summary>
		public string ExecuteDialog(string sXmlRequest)
		{
			// define result
			XmlDocument xmlResult=new XmlDocument();
			xmlResult.LoadXml("<RESPONSE TYPE=''/>");
			
			XmlDocument xmlRequest = new XmlDocument();
			// The request is parsed outside the try block, so malformed request XML reaches the
			// caller as an XmlException and is not turned into a status.
			xmlRequest.LoadXml(sXmlRequest);
			
			ExecutionSegment execSegment = null;
			
			try
			{
				// create segment 
				switch(m_accountType)
				{
					case DialogAccountType.acctypeBank:
					// Loyalty program accounts use the bank segment builder; only credit cards
					// need the contact, which is null when there is no session.
					case DialogAccountType.acctypeLoyaltyProg:
						execSegment = ExecutionSegment.BuildSegmentBank(xmlRequest);
						break;

					case DialogAccountType.acctypeCreditCard:
						execSegment = ExecutionSegment.BuildSegmentCreditCard(m_bacContact, xmlRequest);
						break;
				}
				
				// With no segment the TYPE attribute stays empty in the error response.
				if(execSegment == null)
				{
					string sError = "ERROR_EXECUTE_EVALUATE_REQUEST";
					XmlDataHelper.CreateStatusElementError(xmlResult.DocumentElement,    
						                                   ResourceDataHelper.GetString(sError));
				}
				else
				{
					// set response type
					string sTypeAttr = "TYPE";
					xmlResult.DocumentElement.SetAttribute(sTypeAttr, execSegment.GetResponseTypeAttr());
					
					// Dialog and security are set together in SignOnDialog and cleared together in
					// DelSessionMembers, so a missing one means no session.
					if((m_iDialog != null) && (m_iBacSecurity != null))
					{
						// bac contact
						BACContact bacContact = m_bacContact;
						if(bacContact != null)
						{
                            //execute segment
						    BACSegment bacSegment = execSegment.CreateBacSegment(bacContact);
						    if(bacSegment == null)
						    {
                                string sError = "ERROR_EXECUTE_CREATEBACSEGMENT_FAILED";
						        XmlDataHelper.CreateStatusElementError(xmlResult.DocumentElement, 
						                                               ResourceDataHelper.GetString(sError));
						    }
						    else
						    {
								// Reset to true before every request, so a value left over from an
								// earlier request is never reported.
								m_bIsTanUsed = true		;
						        FireActionStarted(bacSegment.Type);
								execSegment.AppendClassicTan(bacContact);
                                
								// The library's data provider is process-wide, so it is swapped in
								// only for this Execute call and always restored in the finally
								// block, even if Execute throws. That way, TAN prompts during this
								// request reach this module's QueryForTan subscribers; the lock keeps
								// other modules from swapping theirs in meanwhile.
								BACMessage bacMessage = null;
								lock(_providerLock)
								{
									BACDialogDataProvider prevProvider = BACBanking.DialogDataProvider;
									BACBanking.DialogDataProvider = m_dialogDataProvider;
									try
									{
										bacMessage = m_iDialog.Execute(bacSegment);
									}
									finally
									{
										BACBanking.DialogDataProvider = prevProvider;
									}
								}
								execSegment.TanUsed = m_bIsTanUsed ;
								execSegment.ProcessResultMessage(bacMessage);
								// Replaces the whole response, including the TYPE attribute set
								// above, with the segment's result XML.
								xmlResult.LoadXml(execSegment.XmlResult.OuterXml);
                            }
                        }
						else
						{
							string sError = "ERROR_EXECUTE_NO_SIGNON";
							XmlDataHelper.CreateStatusElementError(xmlResult.DocumentElement, 
								                                   ResourceDataHelper.GetString(sError));
						}
					}
					else
					{
						string sError = "ERROR_EXECUTE_NO_SIGNON";
						XmlDataHelper.CreateStatusElementError(xmlResult.DocumentElement, 
							                                   ResourceDataHelper.GetString(sError));
					}
				}
			}
			catch(ApplicationException applEx)
			{
				XmlDataHelper.CreateStatusElementError(xmlResult.DocumentElement, 
					                                   applEx.Message);
			}
			catch(Exception ex)
			{
				this.WrapIntoAppExceptionThrow(ex);
			}
			
			string sRetVal = xmlResult.InnerXml;

			// This is important !!!
			GC.KeepAlive(this);
			
			return sRetVal;
		}
		#endregion
		
		public void FireActionStarted(string sSegmentType)
		{
			// Copying the delegate first means an unsubscribe on another thread cannot turn it
			// null between the check and the call.
			ActionStartedEvent handler = ActionStarted;
			if(handler != null)
				handler(sSegmentType);
		}

		public string FireQueryForTan( string sBacContact,
			                           string sBacChallengeResponseData, 
			                           string sBacTwoStepProcedureData,
			                           string sBacSegment)
		{
			QueryForTanEvent handler = QueryForTan;
			if(handler == null)
				return null;

			return handler( sBacContact, 
				            sBacChallengeResponseData,
				            sBacTwoStepProcedureData,
				            sBacSegment );
		}
		/// <summary>
		/// Subscribed to the provider's IsTanUsed event; the value it stores is read after Execute
		/// returns.
		/// </summary>
		public void IsTanUsedHandler(bool bIsUsed)
		{
			m_bIsTanUsed = bIsUsed ;
		}
		/// <summary>
		/// Always throws, so callers' statements after it never run. Only message, help link and
		/// source are copied, and the original exception is not attached as the inner exception.
		/// </summary>
		protected void WrapIntoAppExceptionThrow(Exception objEx)
		{
			ApplicationException appEx = new ApplicationException(objEx.Message);
			appEx.HelpLink = objEx.HelpLink;
			appEx.Source = objEx.Source;
			throw appEx;
		}
		/// <summary>
		/// Builds a StringCollection from the static list on every call and returns true only for
		/// an exact, case-sensitive match.
		/// </summary>
		protected bool IsBankTransaction(string sSegmentType)
		{
			StringCollection arr = new StringCollection();
			arr.AddRange(_arrBankTransaction);
			if( arr.Contains(sSegmentType) )
			{
				// This is important !!!
				GC.KeepAlive(this);
			
				return true;
			}
			else
			{
				return false;
			}
		}

		protected bool IsCCardTransaction(string sSegmentType)
		{
			StringCollection arr = new StringCollection();
			arr.AddRange( _arrCCardTransaction );
			if( arr.Contains(sSegmentType) )
			{
				// This is important !!!
				GC.KeepAlive(this);

				return true;
			}
			else
			{
				return false;
			}
		}

		protected bool IsLoyaltyProgramTransaction(string sSegmentType)
		{
			StringCollection arr = new StringCollection();
			arr.AddRange( _arrLoyaltyProgTransaction );

			if( arr.Contains( sSegmentType ) )
			{
				// This is important !!!
				GC.KeepAlive(this);

				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Writes TYPE, CRYPT and OPTIONAL as the access parameter's own values in invariant
		/// culture, unlike the contact parameter overload, which uses fixed values.
		/// </summary>
		protected XmlNode AddParameterElem(AccessParameterData accessParam, 
			                                      XmlElement xmlElemParent)
		{
			// create xml element
			string sParamElemName = "PARAMETER";
			XmlElement xmlElemParameter = xmlElemParent.OwnerDocument.CreateElement(sParamElemName);
			
			// define
			string sDescAttr = "DESC";
			string sTypeAttr = "TYPE";
			string sLenMinAttr = "LENMIN";
			string sLenMaxAttr = "LENMAX";
			string sCryptAttr = "CRYPT";
			string sOptionalAttr = "OPTIONAL";
			
			xmlElemParameter.SetAttribute(sDescAttr, accessParam.Desc);
			xmlElemParameter.SetAttribute(sTypeAttr, 
				                          accessParam.Type.ToString(System.Globalization.CultureInfo.InvariantCulture));
			xmlElemParameter.SetAttribute(sLenMinAttr, 
				                          accessParam.LenMin.ToString(System.Globalization.CultureInfo.InvariantCulture));
			xmlElemParameter.SetAttribute(sLenMaxAttr, 
				                          accessParam.LenMax.ToString(System.Globalization.CultureInfo.InvariantCulture));
			xmlElemParameter.SetAttribute(sCryptAttr, 
				                          accessParam.Crypt.ToString(System.Globalization.CultureInfo.InvariantCulture));
			xmlElemParameter.SetAttribute(sOptionalAttr, 
				                          accessParam.Optional.ToString(System.Globalization.CultureInfo.InvariantCulture));
				                          
            XmlNode retVal = xmlElemParent.AppendChild(xmlElemParameter);

			// This is important !!!
			GC.KeepAlive(this);

			return retVal;
		}

		/// <summary>
		/// TYPE and CRYPT are always "0"; OPTIONAL is the inverse of IsMandatory, so a mandatory
		/// parameter gets "0" and an optional one gets "1".
		/// </summary>
		protected XmlNode AddParameterElem(BACContactParameter bacContactParam, 
			                                      XmlElement xmlElemParent)
		{
			// create xml element
			string sParamElemName = "PARAMETER";
			XmlElement xmlElemParameter = xmlElemParent.OwnerDocument.CreateElement(sParamElemName);
			
			// define
			string sDescAttr = "DESC";
			string sTypeAttr = "TYPE";
			string sLenMinAttr = "LENMIN";
			string sLenMaxAttr = "LENMAX";
			string sCryptAttr = "CRYPT";
			string sOptionalAttr = "OPTIONAL";
			
			xmlElemParameter.SetAttribute(sDescAttr, bacContactParam.Label);
			xmlElemParameter.SetAttribute(sTypeAttr, "0");
			xmlElemParameter.SetAttribute(sLenMinAttr, 
				                          bacContactParam.MinLength.ToString(System.Globalization.CultureInfo.InvariantCulture));
			xmlElemParameter.SetAttribute(sLenMaxAttr, 
				                          bacContactParam.MaxLength.ToString(System.Globalization.CultureInfo.InvariantCulture));
			xmlElemParameter.SetAttribute(sCryptAttr, 
				                          "0");
			string sOptional;
			if(bacContactParam.IsMandatory)
				sOptional = "0";
			else
				sOptional = "1";
			xmlElemParameter.SetAttribute(sOptionalAttr, sOptional);
				                          
            XmlNode retVal = xmlElemParent.AppendChild(xmlElemParameter);

			// This is important !!!
			GC.KeepAlive(this);

			return retVal;
		}
		
		protected XmlNode AddParameterElem(ParameterInfo paramInfo, 
			                                      XmlElement xmlElemParent)
		{
			// Scraper parameters (PIN, PIN2) are listed like contact parameters; CRYPT marks a
			// secret one.
			XmlElement xmlElemParameter = (XmlElement)AddParameterElem((BACContactParameter)paramInfo, xmlElemParent);
			// Overwrites the CRYPT "0" set by the contact parameter overload, so a secret scraper
			// parameter such as a PIN is listed with CRYPT "1".
			xmlElemParameter.SetAttribute("CRYPT", paramInfo.IsSecret ? "1" : "0");

			return xmlElemParameter;
		}
		
		/// <summary>
		/// Splits the segment text at '+'. VERSION is the third ':' field of the first part, and
		/// PARAMETER is the rest after the first '+' without trailing quotes. Example:
		/// "ABC:1:2:3+4+5'" gives VERSION "2" and PARAMETER "4+5"; text without '+' keeps PARAMETER
		/// "0".
		/// </summary>
		protected XmlNode AddSegmentElem(TransactionInfo transInfo, 
			                             XmlElement xmlElemParent)
		{
			// create xml element
			string sParamElemName = "SEGMENT";
			XmlElement xmlElemSegment = xmlElemParent.OwnerDocument.CreateElement(sParamElemName);
			
			// set attributes
			xmlElemSegment.SetAttribute("TYPE", transInfo.Type);

			string sVersion = "0";
			string sParameter = "0";
			string [] arrSegParam = transInfo.Segment.Split('+'); 
			if(arrSegParam.Length >= 1)
			{
				string sSegment = arrSegParam[0];
				
				if(!string.IsNullOrEmpty(sSegment))
				{
					string [] arrSeg = sSegment.Split(':');
					if(arrSeg.Length >= 3)
						sVersion = arrSeg[2];
				}
				
				if(arrSegParam.Length >= 2)
				{
					// The extra 1 skips the '+' that follows the first part.
					int iPos = sSegment.Length + 1;
					sParameter = transInfo.Segment.Substring(iPos);
					sParameter = sParameter.TrimEnd('\'');
				}
			}
			
			xmlElemSegment.SetAttribute("VERSION", sVersion);
			xmlElemSegment.SetAttribute("PARAMETER", sParameter);
                        
            XmlNode retVal = xmlElemParent.AppendChild(xmlElemSegment);

			// This is important !!!
			GC.KeepAlive(this);

			return retVal;
		}

		/// <summary>
		/// Lists a segment type the scraper does not report, with fixed VERSION "0" and PARAMETER
		/// "1+1+0".
		/// </summary>
		protected XmlNode AddPseudoSegmentElem(string sType, 
			                                   XmlElement xmlElemParent)
		{
			// create xml element
			string sParamElemName = "SEGMENT";
			XmlElement xmlElemSegment = xmlElemParent.OwnerDocument.CreateElement(sParamElemName);
			
			// set attributes
			xmlElemSegment.SetAttribute("TYPE", sType);
			
			string sVersion = "0";
			string sParameter = "1+1+0";
			
			xmlElemSegment.SetAttribute("VERSION", sVersion);
			xmlElemSegment.SetAttribute("PARAMETER", sParameter);
                        
            XmlNode retVal = xmlElemParent.AppendChild(xmlElemSegment);

			// This is important !!!
			GC.KeepAlive(this);

			return retVal;
		}

		/// <summary>
		/// Returns true if any of UserID1, UserID2 or UserID3 exists, even if only one of them
		/// does.
		/// </summary>
		protected bool IsParamUserIDSplitted(BACBankConnection bacBankConnection)
		{
			int nResult = 0;
			foreach( BACContactParameter bacContactParam in bacBankConnection.Parameters )
			{
				if( bacContactParam.ID == "UserID1" )
				{
					nResult++;
				}
				else if( bacContactParam.ID == "UserID2" )
				{
					nResult++;
				}
				else if( bacContactParam.ID == "UserID3" )
				{
					nResult++;
				}
			}
			
			// This is important !!!
			GC.KeepAlive(this);

			return ( nResult > 0 );
		}
		
		/// <summary>
		/// Only the first PIN parameter is listed; the result tells whether one was found.
		/// </summary>
		protected bool AddBankParameterPIN(IDialog iDialog,
			                               XmlElement xmlElemParams)
		{
			bool bRetVal = false;
		
			foreach(ParameterInfo pInfo in iDialog.Parameters)
			{
				if	( pInfo.ID == "PIN" )
				{
					bRetVal = true;
					AddParameterElem(pInfo, xmlElemParams);
					break;
				}
			}
			
			return bRetVal;
		}

		protected bool AddBankParameterPIN2(IDialog iDialog,
			                                XmlElement xmlElemParams)
		{
			bool bRetVal = false;
		
			foreach(ParameterInfo pInfo in iDialog.Parameters)
			{
				if	( pInfo.ID == "PIN2" )
				{
					bRetVal = true;
					AddParameterElem(pInfo, xmlElemParams);
					break;
				}
			}
			
			return bRetVal;
		}
		
		protected bool AddBankParameterUserID(BACBankConnection bacBankConnection,
			                                  XmlElement xmlElemParams)
		{
			bool bRetVal = false;
		
			foreach(BACContactParameter bacContactParam in bacBankConnection.Parameters)
			{
				if( bacContactParam.ID == "UserID" )
				{
					bRetVal = true;
					AddParameterElem(bacContactParam, xmlElemParams);
					break;
				}
			}
			
			return bRetVal;
		}
		
		protected bool AddBankParameterUserIDSplit(BACBankConnection bacBankConnection,
			                                       int iNum,
			                                       XmlElement xmlElemParams)
		{
			bool bRetVal = false;
		
			string sIDTest = "UserID" + iNum.ToString(System.Globalization.CultureInfo.InvariantCulture);
			foreach(BACContactParameter bacContactParam in bacBankConnection.Parameters)
			{
				if( bacContactParam.ID == sIDTest )
				{
					bRetVal = true;
					AddParameterElem(bacContactParam, xmlElemParams);
					break;
				}
			}
			
			return bRetVal;
		}
		
		protected bool AddBankParameterCustomerID(BACBankConnection bacBankConnection,
			                                      XmlElement xmlElemParams)
		{
			bool bRetVal = false;
		
			foreach(BACContactParameter bacContactParam in bacBankConnection.Parameters)
			{
				if( bacContactParam.ID == "CustomerID" )
				{
					bRetVal = true;
					AddParameterElem(bacContactParam, xmlElemParams);
					break;
				}
			}
			
			return bRetVal;
		}
		
		protected bool AddBankParameterCreditCard(BankCodeMapper bcodeMapper,
			                                      XmlElement xmlElemParams)
		{
			bool bRetVal = false;
		
			AccessParameterData accessParamData = bcodeMapper.GetAccessParam();
			if( accessParamData != null )
			{
				bRetVal = true;
				AddParameterElem(accessParamData, xmlElemParams);
			}
			
			return bRetVal;
		}

		/// <summary>
		/// Lists only the scraper transactions allowed for the account kind and records which ones
		/// occurred so that pseudo segments can be added. The result is true if at least one real
		/// segment was listed; pseudo segments do not count.
		/// </summary>
		protected bool AddBankTransactionSegments(IDialog iDialog, 
			                                      BankCodeMapper bcodeMapper,
			                                      XmlElement xmlElemSegments)
		{
			bool bRetVal = false; // has banking segments
			bool bNext = true;
			bool bSaldSeg = false;
			bool bKazSeg = false;
			bool bSepaUebSeg = false;
			bool bKUmsSeg = false;
			bool bKSaldSeg = false;
			bool bAomSeg = false;
			
			foreach(TransactionInfo transInfo in iDialog.Transactions )
			{
				// Bank versus CreditCard
				if( bcodeMapper.IsCreditCard() == true )
				{
					if( IsCCardTransaction(transInfo.Type) == false )
						continue;
				}
                else if( bcodeMapper.IsLoyaltyProgram() == true )
                {
                    if( IsLoyaltyProgramTransaction(transInfo.Type) == false )
                        continue;
                }
				else if(IsBankTransaction(transInfo.Type) == false)
				{
					continue;
				}

				bRetVal = true;
				AddSegmentElem(transInfo, xmlElemSegments);
				
				// Handle dependencies
				// Saldo
				if(transInfo.Type == "HISALS")
				{
					bSaldSeg = true;
				}
				else if( transInfo.Type == "HIKAZS")
				{
					bKazSeg = true;
				}
				else if( transInfo.Type == "DIKKSS" ) 
				{
					bKSaldSeg = true;
				}
				else if( transInfo.Type == "DIKKUS" ) 
				{
					bKUmsSeg = true;
				}
				else if( transInfo.Type == "HICCSS" ) 
				{
					bSepaUebSeg = true;
				}
				else if( transInfo.Type == "HIAOMS" ) 
				{
					bAomSeg = true;
				}
			}
			
			// bNext is always true, so a pseudo HISALS is added only when DIKKSS is present
			// without HISALS; in the same way DIKKUS adds HIKAZS, and HICCSS adds HIAOMS.
			if( (bSaldSeg == false) && (bKSaldSeg == bNext) )
			{
				AddPseudoSegmentElem("HISALS", xmlElemSegments);
			}
			if( (bKazSeg == false) && (bKUmsSeg == bNext) )
			{
				AddPseudoSegmentElem("HIKAZS", xmlElemSegments);
			}
            if( (bAomSeg == false) && (bSepaUebSeg == bNext) )
            {
                AddPseudoSegmentElem("HIAOMS", xmlElemSegments);
            }

			return bRetVal;
		}
		
		/// <summary>
		/// Any status other than warning or error, including unknown values, is reported as
		/// "SUCCESS".
		/// </summary>
		protected string MessageStatusToString( BACMessageStatus eMessageStatus )
		{
			string sRetVal = "SUCCESS";
			switch( eMessageStatus  )
			{
				case BACMessageStatus.bacmessagestatusWarning:
					sRetVal = "WARNING";
					break;
				case BACMessageStatus.bacmessagestatusError:
					sRetVal = "ERROR"  ;
					break;
			}

			return sRetVal;
		}
		
		/// <summary>
		/// Writes the value into the connection's UserID parameter, which CreateContact later
		/// reads; false means no such parameter exists and nothing was set.
		/// </summary>
		protected bool SetContactParameterUserID(BACBankConnection bacBankConnection, 
			                                     string sValue)
		{
			bool bRetVal = false;
			foreach(BACContactParameter bacContactParam in bacBankConnection.Parameters)
			{
				if( bacContactParam.ID == "UserID" )
				{
					bRetVal = true;
					
					bacContactParam.Value = sValue;		// set 
					break;
				}
			}

			// This is important !!!
			GC.KeepAlive(this);

			return bRetVal;
		}
		
		/// <summary>
		/// The same as SetContactParameterUserID for UserID1 to UserID3; SignOnDialog uses the
		/// result to decide whether a PARAMETERn position was used up.
		/// </summary>
		protected bool SetContactParameterUserIDSplit(BACBankConnection bacBankConnection, 
			                                          int iNum, 
			                                          string sValue)
		{
			bool bRetVal = false;
		
			string sIDTest = "UserID" + iNum.ToString(System.Globalization.CultureInfo.InvariantCulture);
			foreach(BACContactParameter bacContactParam in bacBankConnection.Parameters)
			{
				if( bacContactParam.ID == sIDTest )
				{
					bRetVal = true;
					
					bacContactParam.Value = sValue;		// set 
					break;
				}
			}

			// This is important !!!
			GC.KeepAlive(this);

			return bRetVal;
		}
		
		protected bool SetContactParameterCustomerID(BACBankConnection bacBankConnection, 
			                                         string sValue)
		{
			bool bRetVal = false;
		
			foreach(BACContactParameter bacContactParam in bacBankConnection.Parameters)
			{
				if( bacContactParam.ID == "CustomerID" )
				{
					bRetVal = true;
					
					bacContactParam.Value = sValue;		// set 
					break;
				}
			}

			// This is important !!!
			GC.KeepAlive(this);

			return bRetVal;
		}

		/// <summary>
		/// Returns the PIN element text, or "" when it is missing. For one bank code with a
		/// non-empty PARAMETER2 both values are joined, e.g. PIN "a" and PARAMETER2 "b" give
		/// ";a;b;".
		/// </summary>
		protected string ExtractPIN(XmlDocument xmlAccountInfo, string sBankCode)
		{
			//ACCOUNT_INFO/PIN
			string sResult = "";
			sResult = XmlDataHelper.GetNodeText(xmlAccountInfo.DocumentElement, 
				                                "//ACCOUNT_INFO/PIN", 
				                                "" );
			
			// Compared with the code exactly as given in FI, before any mapping.
			if(string.Equals(sBankCode, "50220500"))
			{
				string sPIN2 = XmlDataHelper.GetNodeText(xmlAccountInfo, 
					                                     "//ACCOUNT_INFO/PARAMETER2",
					                                     "");
				if(!string.IsNullOrEmpty(sPIN2))
				{
					string c_sSema = ";";
					sResult = c_sSema + sResult + c_sSema + sPIN2 + c_sSema;
				}
			}

			// This is important !!!
			GC.KeepAlive(this);

			return sResult;
		}

		/// <summary>
		/// Disposes dialog, security and contact in that order when they implement IDisposable, and
		/// sets each field to null in any case, which is what ExecuteDialog checks for a session.
		/// </summary>
		private void DelSessionMembers()
		{
			if(m_iDialog != null)
			{
				IDisposable disp = m_iDialog as IDisposable;
				if(disp != null)
					disp.Dispose();
				m_iDialog = null;
			}

			if(m_iBacSecurity != null)
			{
				IDisposable disp = m_iBacSecurity as IDisposable;
				if(disp != null)
					disp.Dispose();
				m_iBacSecurity = null;
			}
			if(m_bacContact != null)
			{
				IDisposable disp = m_bacContact as IDisposable;
				if(disp != null)
					disp.Dispose();
				m_bacContact = null;
			}
		}

		/// <summary>
		/// Called if Object is not used anymore.
		/// </summary>
		public void Dispose()
		{
			// Clean up mainly external resources here
			this.Dispose(true);
			System.GC.SuppressFinalize(this);
			
			// This is important !!!
			GC.KeepAlive(this);
		}
		
		/// <summary>
		/// Signs off only when called from Dispose; with false it does nothing.
		/// </summary>
		protected void Dispose(bool bDisposing)
		{
			if( bDisposing )
			{
				this.DisposeSession();
			}
		}
		
		private void DisposeSession()
		{
			// Raises HKEND and may throw a wrapped ApplicationException, so Dispose can fail when
			// the sign-off fails in an unexpected way.
			this.SignOffDialog();
		}
	}
}
