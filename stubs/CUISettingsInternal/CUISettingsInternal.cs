// Stand-in for the native half of LxUISettings20: the host's native UI layer (CUISettingsInternal,
// CFont and the functions ManagedUISettings calls), compiled into the partial class. It answers the
// values set in HKCU Software\Tallatix\UI\Color, \Measure and \Font, one value per native id (e.g.
// "1001"): colours as DWORD COLORREF 0x00BBGGRR, measures as DWORD, fonts as a string such as
// "Arial, 10pt, style=Bold". An id without a value is "not set".
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace Tallatix.UI
{
    public unsafe partial class ManagedUISettings
    {
        internal enum eLxColor { }
        internal enum eLxFont { }
        internal enum eLxMeasure { }

        internal struct CUISettingsInternal { }
        internal struct CFont { }
        internal struct CFontInternal { public void* hFont; }

        internal const string RegistryKeyName = @"Software\Tallatix\UI";

        private static readonly CUISettingsInternal* impl = (CUISettingsInternal*)Marshal.AllocHGlobal(sizeof(CUISettingsInternal));
        private static readonly Dictionary<int, IntPtr> fonts = new Dictionary<int, IntPtr>();
        private static readonly List<Font> fontObjects = new List<Font>();

        private static CUISettingsInternal* CUISettings_get_Impl() => impl;

        private static object ReadSetting(string kind, int id)
        {
            using (var key = Registry.CurrentUser.OpenSubKey(RegistryKeyName + @"\" + kind))
                return key?.GetValue(id.ToString());
        }

        private static uint CUISettingsInternal_GetColor(CUISettingsInternal* settings, eLxColor color)
            => CUISettingsInternal_GetColorOrDefault(settings, color, 0);

        private static uint CUISettingsInternal_GetColorOrDefault(CUISettingsInternal* settings, eLxColor color, uint defaultValue)
            => ReadSetting("Color", (int)color) is int value ? (uint)value : defaultValue;

        private static int CUISettingsInternal_GetMeasure(CUISettingsInternal* settings, eLxMeasure measure)
            => ReadSetting("Measure", (int)measure) as int? ?? 0;

        private static CFont* CUISettingsInternal_GetFont(CUISettingsInternal* settings, eLxFont font)
        {
            lock (fonts)
            {
                if (!fonts.TryGetValue((int)font, out IntPtr cfont))
                {
                    if (!(ReadSetting("Font", (int)font) is string description))
                        return null;
                    // The native layer keeps its fonts alive; so does this list.
                    var f = (Font)new FontConverter().ConvertFromInvariantString(description);
                    fontObjects.Add(f);
                    cfont = Marshal.AllocHGlobal(sizeof(CFontInternal));
                    ((CFontInternal*)cfont)->hFont = (void*)f.ToHfont();
                    fonts[(int)font] = cfont;
                }
                return (CFont*)cfont;
            }
        }
    }
}
