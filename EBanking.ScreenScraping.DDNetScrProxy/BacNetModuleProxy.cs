/*
 * Exposes a banking module that runs in the shared trusted application domain to native code, and
 * forwards each public call unchanged to that module. The base constructor takes a reference on
 * the domain before the body runs. The body then wraps the native proxy pointer in an event sink,
 * creates the module inside the domain, and wires the module's ActionStarted and QueryForTan
 * events to the sink, so those events reach the native object. Dispose unhooks both handlers
 * before it gives back the domain reference.
 */
using System;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Security;

using DDBAC.Net;

using EBanking.ScreenScraping.DDNetScrProxy;

namespace EBanking.ScreenScraping.DDNetScrProxy
{
    public sealed class BacNetModuleProxy : TrustedAppDomainProvider
    {
        private BacNetModule m_bacNetModule;
        private DDNetScrEventsSink m_scrEventSink;

        /// <summary>
        /// The sink keeps the native pointer and dereferences it whenever the module raises an
        /// event, so the native object must stay valid until Dispose unhooks the handlers. If any
        /// step throws, the finally block releases this instance's domain reference, because the
        /// caller never gets an object it could dispose.
        /// </summary>
        public unsafe BacNetModuleProxy(CDDNetScreenScrapingProxy* pNativeScrProxy)
        {
            bool bInitOk = false;
            try
            {
                m_scrEventSink = new DDNetScrEventsSink(pNativeScrProxy);

                // Loads this same assembly into the trusted domain and creates the module there by
                // type name, so later calls on m_bacNetModule reach the instance in that domain.
                m_bacNetModule = (BacNetModule)_appDomain.CreateInstanceAndUnwrap(Assembly.GetExecutingAssembly().FullName, typeof(BacNetModule).FullName);

                m_bacNetModule.ActionStarted += new ActionStartedEvent(m_scrEventSink.ActionStartedHandler);
                m_bacNetModule.QueryForTan += new QueryForTanEvent(m_scrEventSink.QueryForTanHandler);

                bInitOk = true;
            }
            finally
            {
                if (bInitOk == false)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Removing a freshly built delegate works because delegates compare equal when their
        /// target and method match.
        /// </summary>
        void UnsubscribeEventHandlers()
        {
            m_bacNetModule.ActionStarted -= new ActionStartedEvent(m_scrEventSink.ActionStartedHandler);
            m_bacNetModule.QueryForTan -= new QueryForTanEvent(m_scrEventSink.QueryForTanHandler);
        }

        public void SetBankingOptions(string sName, string sValue)
        {
            m_bacNetModule.SetBankingOptions(sName, sValue);
        }

        public string GetBankingOptions(string sName)
        {
            return m_bacNetModule.GetBankingOptions(sName);
        }

        public string GetWebScraperForBLZ(string sBankCode)
        {
            return m_bacNetModule.GetWebScraperForBLZ(sBankCode);
        }

        /// <summary>
        /// bResult is set to true when the module finds a scraper dialog for the bank.
        /// </summary>
        public string GetBankInformation(string sBankCode, ref bool bResult)
        {
            return m_bacNetModule.GetBankInformation(sBankCode, ref bResult);
        }

        public string SignOnDialog(IntPtr iParentWnd, string sXmlAccountInfo)
        {
            return m_bacNetModule.SignOnDialog(iParentWnd, sXmlAccountInfo);
        }

        public string SignOffDialog()
        {
            return m_bacNetModule.SignOffDialog();
        }

        public string ExecuteDialog(string sXmlRequest)
        {
            return m_bacNetModule.ExecuteDialog(sXmlRequest);
        }

        #region IDisposable Members

        [HandleProcessCorruptedStateExceptions]
        protected sealed override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Unhooking first stops the module calling into the sink, and the finally block still
            // releases the domain reference if unhooking throws.
            if (disposing)
            {
                try
                {
                    UnsubscribeEventHandlers();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                // On the finalizer path the base does nothing, so the shared reference count is
                // left as it is.
                base.Dispose(false);
            }
        }

        #endregion
    }
}
