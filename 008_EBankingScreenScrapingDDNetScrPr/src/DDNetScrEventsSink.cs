using System;

using EBanking.ScreenScraping.DDNetScrProxy;

namespace EBanking.ScreenScraping.DDNetScrProxy
{
    /// <summary>
    /// Marshalled by reference so callbacks from the trusted domain run in this domain, where the
    /// native pointer is valid.
    /// </summary>
    public unsafe sealed class DDNetScrEventsSink : MarshalByRefObject
    {
        /// <summary>
        /// Not owned here; the native proxy must outlive this sink.
        /// </summary>
        private CDDNetScreenScrapingProxy* m_pNativeScrProxy;

        public DDNetScrEventsSink(CDDNetScreenScrapingProxy* pNativeScrProxy)
        {
            this.m_pNativeScrProxy = pNativeScrProxy;
        }
    }
}
