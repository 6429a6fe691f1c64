using Microsoft.Win32;
using System;
using System.Management;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Lannetra.Components.GlobalHelper.SystemInfo
{
    public class TerminalServer
    {
        /// <summary>
        /// Win32_ServerFeature ID 18 is checked to see whether the terminal services role is
        /// installed.
        /// </summary>
        private const uint terminalServicesFeatureId = 18;

        /// <summary>
        /// Checks if the application runs within a Windows terminal service on
        /// a server which is not in the server console mode. 
        /// 
        /// false if the application runs on a client
        /// false if the application runs on the server in the server console
        /// true if the application runs on a client within a terminal session
        /// true if the application runs on a server but not in the server console context
        ///
        /// </summary>
        public static bool IsTerminalServicesSession
        {
            get
            {
                // At product server which is not in the console context there is
                // nothing to show and also no way to interact the user with the 
                // user interface. Within this context the application should exit.
                return IsRemoteDesktopSession() && IsTerminalServicesInstalled();
            }
        }

        /// <summary>
        /// Checks if the application runs within a Windows terminal service on
        /// the product client
        /// </summary>
        public static bool IsRemoteDesktopSession()
        {
            // If Windows does not already report a remote session, the process's session is
            // compared with the console (glass) session. A session other than the console counts
            // as remote.
            bool result = SystemInformation.TerminalServerSession;

            if (!result)
            {
                try
                {
                    var pid = (uint)System.Diagnostics.Process.GetCurrentProcess().Id;
                    using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\Terminal Server\"))
                    {
                        if (key != null && ProcessIdToSessionId(pid, out uint sessionId))
                        {
                            var glassSessionId = key.GetValue("GlassSessionId");
                            // GlassSessionId is read as an int. If the value is missing, the cast
                            // throws and the result stays false.
                            result = sessionId != (int)glassSessionId;
                        }
                    }
                }
                catch (Exception)
                {
                }
            }

            return result;
        }

        public static async Task<bool> IsTerminalServicesInstalledAsync()
        {
            return await Task.Factory.StartNew<bool>(IsTerminalServicesInstalled);
        }

        public static bool IsTerminalServicesInstalled()
        {
            try
            {
                System.Management.ManagementScope scope =
                    new System.Management.ManagementScope("\\\\.\\ROOT\\CIMV2");
                var query =
                    new System.Management.ObjectQuery(
                        string.Format("select * from Win32_ServerFeature WHERE ID = {0}",
                        terminalServicesFeatureId));

                using (System.Management.ManagementObjectSearcher searcher =
                    new System.Management.ManagementObjectSearcher(scope, query))
                using (var features = searcher.Get())
                {
                    // This returns true only when a matching feature exists. On client editions the
                    // WMI class is absent, the query throws, and the result is false.
                    return features.Count > 0;
                }
            }
            catch (System.Management.ManagementException)
            {
            }
            catch (System.Exception)
            {
            }

            return false;
        }

        [System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "ProcessIdToSessionId")]
        private static extern bool ProcessIdToSessionId(uint dwProcessId, out uint pSessionId);
    }
}
