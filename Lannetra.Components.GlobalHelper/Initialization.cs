using Lannetra.Components.GlobalHelper.SystemInfo;

namespace Lannetra.Components.GlobalHelper
{
    /// <summary>
    /// Use this class to initialize the application "somewhere" in a central class.
    /// </summary>
    public class Initialization
    {
        /// <summary>
        /// This flag is not locked, so two threads initializing at the same time may both run the
        /// setup. Running it twice only ORs the same flag in again.
        /// </summary>
        private static bool IsInitialized { get; set; } = false;

        /// <summary>
        /// Initialize 
        /// </summary>
        public static void Initialize()
        {
            if (!IsInitialized)
            {
                Network.SetSecurityProtocol();
                IsInitialized = true;
            }
        }
    }
}
