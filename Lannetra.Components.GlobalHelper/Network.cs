/*
 * Enables TLS 1.2 for ServicePointManager connections: by default it is added to the protocols
 * already enabled, and with reset it replaces all of them.
 */
using System.Net;

namespace Lannetra.Components.GlobalHelper
{
    public class Network
    {
        public static void SetSecurityProtocol(bool reset = false)
        {
            var desiredProtocols = SecurityProtocolType.Tls12;
            if (reset)
            { 
                ServicePointManager.SecurityProtocol = desiredProtocols;
                return;
            }
            ServicePointManager.SecurityProtocol |= desiredProtocols;
        }
    }
}
