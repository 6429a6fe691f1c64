/*
 * Reads named application values through the LXContextHelpManager COM class, and turns COM
 * failures and empty answers into null. IsProVersion is true only for the exact value "1".
 */
using System;
using System.Runtime.InteropServices;
using LxContextHelpManagerLib;

namespace Lannetra.Components.AVVApprovement
{
    public static class ContextHelp
    {
        public static bool IsProVersion()
        {
            return GetValue("ProVersion") == "1";
        }

        public static string GetProductName()
        {
            // Empty strings become null, so callers can chain ?? fallbacks.
            var productName = GetValue("ApplicationRegName");
            if (!string.IsNullOrEmpty(productName))
            {
                return productName;
            }
            return null;
        }

        public static string GetUsername()
        {
            var userName = GetValue("ActiveUserName");
            if (!string.IsNullOrEmpty(userName))
            {
                return userName;
            }
            return null;
        }

        /// <summary>
        /// A COMException from creating the object or from the lookup yields null instead of
        /// propagating.
        /// </summary>
        public static string GetValue(string key)
        {
            try
            {
                // The class is created anew each call, so no registration state is held here.
                var cm = new LXContextHelpManager();
                
                return cm.GetApplicationValue(key);
            }
            catch (System.Runtime.InteropServices.COMException)
            {
            }

            return null;
        }
    }
}
