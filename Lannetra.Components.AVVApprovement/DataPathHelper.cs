/*
 * Looks up a product's data folder in a machine-wide registry value. GetDataPath builds the key
 * from the product name and returns the value's text, or null when the key or value is absent.
 */
using Microsoft.Win32;

namespace Lannetra.Components.AVVApprovement
{
    public static class DataPathHelper
    {
        public static string GetDataPath(string productName)
        {
            return GetPath(productName, "Daten");
        }

        private static string GetPath(string productName, string valueName)
        {
            var path = Registry.GetValue(createPathRegKey(productName), valueName, null);

            // Values that are not strings, such as DWORD numbers, are turned into text by
            // ToString.
            return path?.ToString();
        }

        /// <summary>
        /// Key is HKLM\SOFTWARE\Tallatix\&lt;productName&gt;\Verzeichnisse; the value "Daten" holds
        /// the data folder.
        /// </summary>
        private static string createPathRegKey(string productName)
        {
            return "HKEY_LOCAL_MACHINE\\SOFTWARE\\Tallatix\\"
                        + productName + "\\Verzeichnisse";
        }
    }
}
