/*
 * Shared helpers: normalizing numeric help IDs, reading and writing values under the WebHelp
 * registry key, and normalizing URLs to https with a trailing slash.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text.RegularExpressions;
using System;
using Microsoft.Win32;

namespace Lannetra.Common.WebHelp
{
    public static class StringHelpers
    {
        /// <summary>
        /// Accepts up to 10 decimal digits, or "0x" with up to 8 hex digits, and returns the value
        /// in decimal. For example, "0x1F" gives "31". A 10-digit value above 4294967295 is no
        /// numeric string.
        /// </summary>
        public static bool NormalizeIfNumericString(string s, out string normalizedNumeric)
        {
            int fromBase;
            string pattern;
            if (s.StartsWith("0x", StringComparison.CurrentCultureIgnoreCase))
            {
                fromBase = 16;
                pattern  = @"^\s*0x[\da-f]{1,8}\s*$";
            }
            else
            {
                fromBase = 10;
                pattern = @"^\s*\d{1,10}\s*$";
            }
            // ulong.Parse keeps 10-digit decimals within uint range. Hex needs no such check,
            // because 8 hex digits always fit. For example, "007" becomes "7".
            if (Regex.IsMatch(s, pattern, RegexOptions.IgnoreCase) && (fromBase == 16 || ulong.Parse(s) <= uint.MaxValue))
            {
                normalizedNumeric = Convert.ToUInt32(s, fromBase).ToString();
                return true;
            }
            // On failure the input is returned unchanged together with false.
            normalizedNumeric = s;
            return false;
        }

        public static string NormalizeNumericString(this string s, HMG.Core.Diagnostics.LoggingV4.Logger hmgLogger)
        {
            // "$TOC$" is passed through untouched, because EmulateHtmlHelpCommand uses it as the
            // contents marker.
            if (s == "$TOC$")
            {
                return s;
            }
            if (!NormalizeIfNumericString(s, out string normalizedNumeric))
            {
                hmgLogger.Warn("\"{0}\" is no valid numeric help ID", s);
                // Invalid IDs become "0", an ID that MapHtable never stores a symbol for.
                return "0";
            }
            return normalizedNumeric;
        }
    }

    public static class Helpers
    {
        public static bool InUnitTestMode
        {
            get;
            internal set; // called by unit test
        } 

        [ExcludeFromCodeCoverage]
        public static object GetRegValue(string valueName)
        {
            if (InUnitTestMode)
            {
                // Returns a bool rather than null, so callers that test for a string treat the
                // value as absent.
                return false;
            }
            var rootKeyName = "Software\\Tallatix\\UI\\WebHelp";
            // When the HKCU key exists, its answer is final: a value missing there returns null,
            // and HKLM is not consulted.
            var key = Registry.CurrentUser.OpenSubKey(rootKeyName);
            if (key != null)
            {
                try
                {
                    return key.GetValue(valueName);
                }
                finally
                {
                    key.Close();
                }
            }
            key = Registry.LocalMachine.OpenSubKey(rootKeyName);
            if (key != null)
            {
                try
                {
                    return key.GetValue(valueName);
                }
                finally
                {
                    key.Close();
                }
            }
            return null;
        }

        [ExcludeFromCodeCoverage]
        public static bool SetRegValue(string valueName, object value)
        {
            if (InUnitTestMode)
            {
                return true;
            }
            try
            {
                var rootKeyName = @"Software\Tallatix\UI\WebHelp";
                // Writes only under HKCU. Any exception is swallowed, and false is returned.
                var key = Registry.CurrentUser.CreateSubKey(rootKeyName);
                if (key != null)
                {
                    try
                    {
                        key.SetValue(valueName, value);
                        return true;
                    }
                    finally
                    {
                        key.Close();
                    }
                }
            }
            catch
            {
            }
            return false;
        }

        public static Uri NormalizeUri(Uri uri)
        {
            return new Uri(NormalizeUrlString(uri.ToString()));
        }

        public static string NormalizeUrlString(string url)

        {
            // "http:" becomes "https:", and a trailing "/" is added, so relative paths append to
            // the base URL instead of replacing its last segment.
            if(url.StartsWith("http:"))
            {
                url = "https:" + url.Substring(5);
            }
            if(!url.EndsWith("/"))
            {
                url += "/";
            }
            return url;
        }
    }
}
