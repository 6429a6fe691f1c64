using System;
using System.Runtime.InteropServices;

namespace Lannetra.Components.GlobalHelper.NativeMethods
{
    /// <summary>
    /// Authenticode check of a file's embedded signature with wintrust's WinVerifyTrust.
    /// </summary>
    internal static class WinTrust
    {
        private static readonly Guid WINTRUST_ACTION_GENERIC_VERIFY_V2 = new Guid("00AAC56B-CD44-11d0-8CC2-00C04FC295EE");
        private const uint WTD_UI_NONE = 2;
        private const uint WTD_CHOICE_FILE = 1;

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private class WINTRUST_FILE_INFO
        {
            public int cbStruct = Marshal.SizeOf(typeof(WINTRUST_FILE_INFO));
            public string pcwszFilePath;
            public IntPtr hFile;
            public IntPtr pgKnownSubject;
        }

        [StructLayout(LayoutKind.Sequential)]
        private class WINTRUST_DATA
        {
            public int cbStruct = Marshal.SizeOf(typeof(WINTRUST_DATA));
            public IntPtr pPolicyCallbackData;
            public IntPtr pSIPClientData;
            public uint dwUIChoice = WTD_UI_NONE;
            public uint fdwRevocationChecks;
            public uint dwUnionChoice = WTD_CHOICE_FILE;
            public IntPtr pFile;
            public uint dwStateAction;
            public IntPtr hWVTStateData;
            public IntPtr pwszURLReference;
            public uint dwProvFlags;
            public uint dwUIContext;
        }

        [DllImport("wintrust.dll")]
        private static extern int WinVerifyTrust(IntPtr hwnd, ref Guid pgActionID, WINTRUST_DATA pWVTData);

        /// <summary>
        /// True if the file's embedded signature is valid and its chain is trusted.
        /// </summary>
        public static bool VerifyEmbeddedSignature(string fileName)
        {
            var fileInfo = new WINTRUST_FILE_INFO { pcwszFilePath = fileName };
            IntPtr pFile = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(WINTRUST_FILE_INFO)));
            try
            {
                Marshal.StructureToPtr(fileInfo, pFile, false);
                var action = WINTRUST_ACTION_GENERIC_VERIFY_V2;
                return WinVerifyTrust(IntPtr.Zero, ref action, new WINTRUST_DATA { pFile = pFile }) == 0;
            }
            finally
            {
                Marshal.DestroyStructure(pFile, typeof(WINTRUST_FILE_INFO));
                Marshal.FreeHGlobal(pFile);
            }
        }
    }
}
