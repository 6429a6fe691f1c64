/*
 * Reports the Windows product name, version, server flag, service pack and edition from
 * Environment.OSVersion and the HKLM CurrentVersion registry values. The version is the highest of
 * the one from Environment.OSVersion and two read from the registry. The product name comes from
 * the major and minor version, and for 10.0 from the build number, falling back to the registry's
 * ProductName. Registry reads return an empty string on any failure, so callers parse the results
 * with TryParse. Nothing is cached: every property access reads the registry again.
 */
using Microsoft.Win32;
using System;
using System.Linq;

namespace Lannetra.Components.GlobalHelper.SystemInfo
{
    public class OS
    {
        /// <summary>
        /// Windows Product Name like 'Windows 10' or 'Windows 7' and so on.
        /// If the OS is a <see cref="IsServer"/>, then it contains 'Server' in name like 'Windows Server 2016 / 2019' or 'Windows Server 2012 R2'
        /// </summary>
        public static string RealProductName => GetRealProductName();

        /// <summary>
        /// Windows Version Number without Build Versions like 6.3 for Windows 8.1 or 6.1 for Windows 7
        /// </summary>
        public static string RealVersion => GetRealVersion()?.ToString(2) ?? "Unknown";

        /// <summary>
        /// This is a Windows Server Operating System that tis <see cref="RealProductName"/> contains 'Server'
        /// </summary>
        public static bool IsServer => Registry.InstallationType?.IndexOf("Server", StringComparison.OrdinalIgnoreCase) >= 0;

        /// <summary>
        /// The Service Pack Version of this OS, otherwise it is null or empty
        /// </summary>
        public static string ServicePack
        {
            get
            {
                // Falls back to the registry's CSDVersion value when OSVersion reports no service
                // pack.
                if (string.IsNullOrEmpty(Environment.OSVersion.ServicePack))
                {
                    return Registry.ServicePack;
                }

                return Environment.OSVersion.ServicePack;
            }
        }

        /// <summary>
        /// True if <see cref="RealProductName"/> is equal or higher than Windows 10
        /// </summary>
        public static bool IsWin10OrHigher => Version.TryParse(RealVersion, out var ver) && ver.Major == 10 && ver.Minor == 0;

        /// <summary>
        /// True if <see cref="RealProductName"/> is equal or higher than Windows 11
        /// </summary>
        public static bool IsWin11OrHigher => IsWin10OrHigher && int.TryParse(Registry.CurrentBuild, out int currentBuild) && currentBuild >= 22000;

        /// <summary>
        /// Is like 'Windows Server 2016 / 2019 Standard - 64 Bit' or 'Windows Server 2012 R2 Datacenter - 64 Bit'
        /// </summary>
        public static string GetFullRealProductName()
        {
            // Example: an EditionID of "ServerStandard" becomes " Standard", giving "Windows
            // Server 2019 Standard - 64 Bit". An empty edition trims down to "", so no stray space
            // appears.
            var edition = Registry.EditionID?.Replace("Server", "");
            edition = (" " + edition).TrimEnd();
            var bit = Environment.Is64BitOperatingSystem ? "64 Bit" : "32 Bit";
            return $"{RealProductName}{edition} - {bit}";
        }

        /// <summary>
        /// Windows Product Name like 'Windows 10' or 'Windows 7' and so on. 
        /// If the OS is a <see cref="IsServer"/>, then it contains 'Server' in name like 'Windows Server 2016 / 2019' or 'Windows Server 2012 R2'
        /// </summary>
        private static string GetRealProductName()
        {
            // "Unknown" fails to parse and falls through to the registry ProductName.
            if (Version.TryParse(RealVersion, out var ver))
            {
                switch (ver.Major)
                {
                    case 5:
                        switch (ver.Minor)
                        {
                            case 0: return "Windows 2000";
                            case 1: return "Windows XP";
                            case 2: return IsServer ? "Windows Server 2003 / 2003 R2" : "Windows XP 64";
                        }
                        break;
                    case 6:
                        switch (ver.Minor)
                        {
                            case 0: return IsServer ? "Windows Server 2008" : "Windows Vista";
                            case 1: return IsServer ? "Windows Server 2008 R2" : "Windows 7";
                            case 2: return IsServer ? "Windows Server 2012" : "Windows 8";
                            case 3: return IsServer ? "Windows Server 2012 R2" : "Windows 8.1";
                        }
                        break;
                    case 10:
                        switch (ver.Minor)
                        {
                            case 0:
                                if (int.TryParse(Registry.CurrentBuild, out var OsVersionBuild))
                                {
                                    if (IsServer)
                                    {
                                        switch (OsVersionBuild)
                                        {
                                            case 14393: return "Windows Server 2016";
                                            case 17763: return "Windows Server 2019";
                                            case 18363: return "Windows Server v1909";
                                            case 19041: return "Windows Server v2004";
                                            case 19042: return "Windows Server v20H2";
                                            case 20348: return "Windows Server 2022";
                                            case 26100: return "Windows Server 2025";
                                            // Builds not listed: anything above 26100 is 2025,
                                            // anything up to 20348 is "2016 / 2019", and anything
                                            // in between is 2022; e.g. 17134 gives "2016 / 2019"
                                            // and 22000 gives 2022.
                                            default: if (OsVersionBuild > 26100) return "Windows Server 2025";
                                                else return OsVersionBuild <= 20348 ? "Windows Server 2016 / 2019" : "Windows Server 2022";
                                        }
                                    }
                                    else
                                    {
                                        // Client builds from 22000 on are named Windows 11.
                                        return OsVersionBuild < 22000 ? "Windows 10" : "Windows 11";
                                    }
                                }
                                else
                                {
                                    return IsServer ? "Windows Server 2016 / 2019" : "Windows 10";
                                }
                        }
                        break;
                }
            }
            // Also reached for major and minor pairs not in the table, e.g. 6.4, or for 5.x values
            // without a match.
            return string.IsNullOrEmpty(Registry.ProductName) ? "Unknown" : Registry.ProductName;
        }

        private static Version GetRealVersion()
        {
            // Taking the maximum lets a registry version win when Environment.OSVersion reports a
            // lower one, e.g. 6.2 against 10.0.
            var WinVersion = Environment.OSVersion.Version;
            Version.TryParse(Registry.CurrentVersion, out var CurrentVersion);
            // Values that cannot be parsed leave null and are filtered out by GetMaxVersion.
            Version.TryParse(Registry.CurrentVersionNumber, out var CurrentVersionNumber);

            return GetMaxVersion(WinVersion, CurrentVersion, CurrentVersionNumber);
        }

        private static Version GetMaxVersion(params Version[] versions)
        {
            // Compares with Version ordering, e.g. 6.2.9200.0, 6.3 and 10.0 give 10.0; if all
            // inputs are null, Max of the empty sequence returns null.
            return versions.Where(v => v != null).Max();
        }

        public static class Registry
        {
            public static string ProductName => HKLM_GetString(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "ProductName");

            public static string ServicePack => HKLM_GetString(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "CSDVersion");

            public static string CurrentVersion => HKLM_GetString(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "CurrentVersion");

            public static string CurrentMajorVersionNumber => HKLM_GetString(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "CurrentMajorVersionNumber");

            public static string CurrentMinorVersionNumber => HKLM_GetString(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "CurrentMinorVersionNumber");

            public static string CurrentBuild => HKLM_GetString(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "CurrentBuild");

            public static string CurrentBuildNumber => HKLM_GetString(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "CurrentBuildNumber");

            /// <summary>
            /// Joins the major and minor DWORD values into a string such as "10.0"; it is empty
            /// when the major value is missing.
            /// </summary>
            public static string CurrentVersionNumber => string.IsNullOrEmpty(CurrentMajorVersionNumber) ? string.Empty : $"{CurrentMajorVersionNumber}.{CurrentMinorVersionNumber}";

            public static string InstallationType => HKLM_GetString(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "InstallationType");

            public static string EditionID => HKLM_GetString(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "EditionID");

            public static string ReleaseId => HKLM_GetString(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "ReleaseId");

            public static string DisplayVersion => HKLM_GetString(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "DisplayVersion");

            private static string HKLM_GetString(string keyPath, string valueName)
            {
                try
                {
                    // Picks the view from the OS bitness, so a 32-bit process on 64-bit Windows
                    // still reads the 64-bit hive.
                    var win32Or64 = (Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32);
                    using (var localKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, win32Or64))
                    using (var key = localKey.OpenSubKey(keyPath, false))
                    {
                        // A missing key makes key null, and the resulting exception is caught
                        // below; a missing value also ends as an empty string.
                        return key.GetValue(valueName)?.ToString() ?? string.Empty;
                    }
                }
                catch
                {
                    return string.Empty;
                }
            }
        }
    }
}
