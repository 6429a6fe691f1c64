/*
 * Static helpers that read the machine's environment. One group decides whether the machine counts
 * as an internal environment, from the build number, a domain-name hash or installed program
 * folders. Another reads a product's installation type and data path from the HKLM registry, using
 * an install-type value first and then the product's engine name. Server and client are told apart
 * by whether the data path is a UNC path. Detection failures mostly end in false or Unknown
 * instead of an exception.
 */
using System;
using System.IO;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;

namespace Lannetra.Components.GlobalHelper.SystemInfo
{
    /// <summary>
    /// Desk Flyer environment specific stuff, which is used in the projects
    /// </summary>
    public static class ApplicationEnvironment
    {
        public static bool IsLannetraEnvironment()
        {
            // True if any one of the three checks holds.
            return !IsProductionVersion() || IsLannetraDomain() || IsOpenNebula();
        }

        public static bool IsLannetraDomain()
        {
            try
            {
                var domain = IPGlobalProperties.GetIPGlobalProperties()?.DomainName;
                if (domain == null)
                {
                    return false;
                }
                // The domain name is compared only through its uppercase hex MD5 digest, ignoring
                // case.
                var lannetraMD5 = GetMD5(domain);
                var expectedMD5 = "B18CA4CE59CFE116821A785D7FDFFCB5";
                return string.Equals(lannetraMD5, expectedMD5, StringComparison.OrdinalIgnoreCase);
            }
            catch
            {
                return false;
            }
        }

        public static bool IsProductionVersion()
        {
            try
            {
                // A build component of 0 marks a production version, e.g. 2.5.0.x counts as
                // production and 2.5.3.x does not; if the version cannot be read, the assembly
                // counts as production.
                return Assembly.GetExecutingAssembly().GetName().Version.Build == 0;
            }
            catch
            {
                return true;
            }
        }

        public static bool IsOpenNebula()
        {
            return Directory.Exists(@"C:\Program Files (x86)\OpenNebula") || Directory.Exists(@"C:\Program Files\OpenNebula");
        }

        /// <returns><see cref="InstallationType.Unknown"/> if not or invalid installation</returns>
        public static InstallationType GetInstallationType(string productRegistryName)
        {
            if (string.IsNullOrEmpty(productRegistryName))
            {
                return InstallationType.Unknown;
            }

            // A numeric install-type value takes precedence over the product's engine name; a
            // missing or non-int value falls through to the engine name.
            object type = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Tallatix\Installiert\PostgreSQLMonitor", "Lx_InstallType", null);
            if (type is int)
            {
                switch ((int)type)
                {
                    case 1: return FindServerOrClientWithDataPath(productRegistryName);
                    case 2: return InstallationType.Client;
                    case 3: return InstallationType.SinglePlace;
                    default: return InstallationType.Unknown;
                }
            }

            switch (Registry.GetValue(GetRegistryPath(productRegistryName), "EngineName", null) as string)
            {
                case "LXDBEZ":
                    return InstallationType.SinglePlace;
                case "LXDBSRV":
                    return FindServerOrClientWithDataPath(productRegistryName);
                default:
                    return InstallationType.Unknown;
            }
        }

        private static InstallationType FindServerOrClientWithDataPath(string productName)
        {
            // A missing data path gives Unknown, a path such as \\srv\share gives Client, and a
            // local path gives Server.
            var isNetworkPath = GetDataPath(productName)?.StartsWith(@"\\");
            if (isNetworkPath == null)
            {
                return InstallationType.Unknown;
            }

            return isNetworkPath.Value ? InstallationType.Client : InstallationType.Server;
        }

        public static string Database { get; set; } = "unknown";

        public static string GetDataPath(string productRegistryName)
        {
            if (string.IsNullOrEmpty(productRegistryName))
            {
                throw new ArgumentNullException(nameof(productRegistryName));
            }

            // Reads the Daten value under the product's Verzeichnisse subkey; the result is null
            // when the key or value is missing or is not a string.
            return Registry.GetValue(Path.Combine(GetRegistryPath(productRegistryName), "Verzeichnisse"), "Daten", null) as string;
        }

        private static string GetRegistryPath(string productRegistryName)
        {
            return @"HKEY_LOCAL_MACHINE\SOFTWARE\Tallatix\" + productRegistryName;
        }

        private static string GetMD5(string input)
        {
            using (var md5 = MD5.Create())
            {
                // Hashes the UTF-16LE bytes and writes two uppercase hex digits per byte, 32
                // characters in all.
                var bytes = Encoding.Unicode.GetBytes(input);
                var hashBytes = md5.ComputeHash(bytes);

                var sb = new StringBuilder();
                for (int i = 0; i < hashBytes.Length; i++)
                {
                    sb.Append(hashBytes[i].ToString("X2"));
                }

                return sb.ToString();
            }
        }
    }
}
