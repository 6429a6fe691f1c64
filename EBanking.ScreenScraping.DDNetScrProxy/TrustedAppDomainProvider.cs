using System;
using System.IO;
using System.Reflection;
using System.Security;
using System.Security.Policy;
using System.Security.Permissions;

using DDBAC.Net;

namespace EBanking.ScreenScraping.DDNetScrProxy
{
    /// <summary>
    /// All instances share one trusted domain. The first constructor creates it and the last
    /// Dispose unloads it, so every instance must be disposed; a second Dispose does nothing.
    /// </summary>
    public class TrustedAppDomainProvider : IDisposable
    {
        /// <summary>
        /// Static, so every derived proxy creates its library objects in the same domain.
        /// </summary>
        protected static AppDomain _appDomain = null;
        private static int _iRefCount = 0;
        private bool _bDisposed = false;

        public TrustedAppDomainProvider()
        {
            if (_iRefCount == 0)
            {
                CreateTrustedAppDomain();
            }
            // Counted after creation, so a failure in CreateTrustedAppDomain leaves the count at
            // zero.
            ++_iRefCount;
        }

        void UnloadTrustedAppDomain()
        {
            // Reaching zero unloads the domain; any proxy still holding objects from it would then
            // fail on its next call.
            --_iRefCount;

            if (_iRefCount == 0)
            {
                AppDomain.Unload(_appDomain);
                _appDomain = null;
            }
        }

        protected void CreateTrustedAppDomain()
        {
            AppDomainSetup aSetup = new AppDomainSetup();
            // The new domain probes for assemblies in this assembly's folder, so the banking
            // library must be deployed beside it.
            aSetup.ApplicationBase = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);

            // An unrestricted permission set gives code in the domain full trust; no separate
            // full-trust strong-name list is needed, hence the empty array.
            PermissionSet aPermSet = new PermissionSet(PermissionState.Unrestricted);
            Evidence aEvidence = null;

            // Trusted assemblies defined by the Strong Name
            StrongName[] aFullTrustAssemblies = new StrongName[0];

            _appDomain = AppDomain.CreateDomain("Trusted ScreenScraping Proxy Domain", aEvidence, aSetup, aPermSet, aFullTrustAssemblies);
        }

        /// <summary>
        /// Only the disposing path releases the domain reference; finalisation alone never
        /// decrements the count.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                UnloadTrustedAppDomain();
            }
        }

        #region IDisposable Members

        public void Dispose()
        {
            // A second call does nothing, so each instance releases the domain once.
            if (_bDisposed)
            {
                return;
            }
            _bDisposed = true;
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
