/*
 * Carries events from the banking module in the trusted domain back to the native screen-scraping
 * object. Because the sink derives from MarshalByRefObject, the module holds a remote reference to
 * it and not a copy. Each handler dereferences the stored native pointer and forwards its
 * arguments unchanged.
 */
using System;

using EBanking.ScreenScraping.DDNetScrProxy;

namespace EBanking.ScreenScraping.DDNetScrProxy
{
    public unsafe sealed class DDNetScrEventsSink : MarshalByRefObject
    {
        /// <summary>
        /// Set once by the constructor; the sink does not check it for null before dereferencing.
        /// </summary>
        private CDDNetScreenScrapingProxy* m_pNativeScrProxy;

        public DDNetScrEventsSink(CDDNetScreenScrapingProxy* pNativeScrProxy)
        {
            this.m_pNativeScrProxy = pNativeScrProxy;
        }

        public override object InitializeLifetimeService()
        {
            System.Runtime.Remoting.Lifetime.ILease lease =
                (System.Runtime.Remoting.Lifetime.ILease)base.InitializeLifetimeService();
            // As for the module: a zero initial lease time keeps the sink alive as long as the
            // module in the trusted domain holds its handlers.
            if (lease.CurrentState == System.Runtime.Remoting.Lifetime.LeaseState.Initial)
            {
                lease.InitialLeaseTime = TimeSpan.Zero;
            }
            return lease;
        }

        public void ActionStartedHandler(string sSegmentType)
        {
            m_pNativeScrProxy->FireActionStarted(sSegmentType);
        }

        public string QueryForTanHandler(string sBacContact, string sBacChallengeResponseData, string sBacTwoStepProcedureData, string sBacSegment)
        {
            // The native object's return value, which may be the TAN, travels back across the
            // domain as the module's event result.
            return m_pNativeScrProxy->FireQueryForTan(sBacContact, sBacChallengeResponseData, sBacTwoStepProcedureData, sBacSegment);
        }
    }
}
