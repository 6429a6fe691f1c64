/*
 * Exposes the native UI settings object through a managed API. Each getter obtains the native
 * instance through GetImpl, casts the managed enum to its native counterpart, calls the native
 * accessor and converts the result into a System.Drawing type. No state is kept between calls.
 */
using System;
using System.Drawing;

namespace Tallatix.UI
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public partial class ManagedUISettings
    {
        unsafe private CUISettingsInternal* GetImpl()
        {
            return CUISettings_get_Impl();
        }

        public Color GetColor(LxColor color)
        {
            unsafe
            {
                uint value = CUISettingsInternal_GetColor(GetImpl(), (eLxColor)color);
                // The native value holds red in the low byte, green in the next byte and blue in
                // the third, so 0x00336699 gives R 153, G 102, B 51. The three-argument FromArgb
                // makes the color fully opaque, so any high byte is dropped.
                Color retVal = Color.FromArgb((int)value & 0xff, (int)(value >> 8) & 0xff, (int)(value >> 16) & 0xff);
                // Keeps this object reachable until the native call has returned.
                GC.KeepAlive(this);
                return retVal;
            }
        }

        public Color GetColor(LxColor color, Color defaultColor)
        {
            unsafe
            {
                // Packs the default in the same byte order; shifting by 8 twice equals shifting by
                // 16. The default's alpha is not passed, so a transparent default comes back
                // opaque.
                uint defaultValue = ((uint)(defaultColor.R)) | ((uint)(defaultColor.G) << 8) | ((uint)(defaultColor.B) << 8 << 8);
                uint value = CUISettingsInternal_GetColorOrDefault(GetImpl(), (eLxColor)color,defaultValue);
                Color retVal = Color.FromArgb((int)value & 0xff, (int)(value >> 8) & 0xff, (int)(value >> 16) & 0xff);
                GC.KeepAlive(this);
                return retVal;
            }
        }

        public int GetMeasure(LxMeasure measure)
        {
            unsafe
            {
                int retVal = CUISettingsInternal_GetMeasure(GetImpl(), (eLxMeasure)measure);
                GC.KeepAlive(this);
                return retVal;
            }
        }

        public Font GetFont(LxFont font)
        {
            unsafe
            {
                CFont* retVal = CUISettingsInternal_GetFont(GetImpl(), (eLxFont)font);
                // NULL on failure:
                if (retVal != null)
                {
                    // Builds a new managed Font from the native font handle on every call, so each
                    // caller gets its own Font object.
                    Font f = Font.FromHfont(new IntPtr(((CFontInternal*)retVal)->hFont));
                    GC.KeepAlive(this);
                    return f;
                }
            }
            return null;
        }
    }
}
