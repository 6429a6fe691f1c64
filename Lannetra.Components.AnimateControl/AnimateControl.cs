using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Lannetra.Components.AnimateControl
{
    /// <summary>
    /// Abstraktion für die Windows AnimateWindow-API
    /// </summary>
    public static class AnimateControl
    {
        #region Windows-API-Konstanten
        /// <summary>
        /// Every "Out" member includes this bit; members without it show the control.
        /// </summary>
        private const int AW_HIDE = 0x10000; //Hides the window. This flag is ignored when used with AW_ACTIVATE. 
        private const int AW_ACTIVATE = 0x20000; //Activates the window. Do not use this value with AW_HIDE.
        private const int AW_HOR_POSITIVE = 1; //Animates the window from left to right. This flag can be used with roll or slide animation.
        private const int AW_HOR_NEGATIVE = 2; //Animates the window from right to left. This flag can be used with roll or slide animation.
        private const int AW_VER_POSITIVE = 4; //Animates the window from top to bottom. This flag can be used with roll or slide animation.
        private const int AW_VER_NEGATIVE = 8; //Animates the window from bottom to top. This flag can be used with roll or slide animation.
        private const int AW_SLIDE = 0x40000; //Uses slide animation. By default, roll animation is used.
        /// <summary>
        /// FadeIn and FadeOut rely on this flag, so they only take effect when the control is a
        /// top-level window such as a form.
        /// </summary>
        private const int AW_BLEND = 0x80000; //Uses a fade effect. This flag can be used only if hwnd is a top-level window.
        /// <summary>
        /// The same bit gives ExpandFromCenter alone and CollapseToCenter when combined with
        /// AW_HIDE.
        /// </summary>
        private const int AW_CENTER = 16; //Makes the window appear to collapse inward if AW_HIDE is used or expand outward if the AW_HIDE is not used.
        #endregion

        /// <summary>
        /// The int result is ignored, so a failed animation is not reported to the caller.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern int AnimateWindow(IntPtr hwnd, int dwTime, int dwFlags);

        [DllImport("user32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool SystemParametersInfo(uint uiAction, uint uiParam, [MarshalAs(UnmanagedType.Bool)] out bool pvParam, uint fWinIni);

        /// <summary>
        /// Liefert, ob UI-Effekte im System aktiviert sind
        /// </summary>
        private static bool AreAnimationsEnabled()
        {
            const uint SPI_GETUIEFFECTS = 0x1022;
            bool uiEffects = false;

            // SPI_GETUIEFFECTS reports the master switch for UI effects; when the user has turned
            // effects off, Animate does nothing at all.
            bool ok = SystemParametersInfo(SPI_GETUIEFFECTS, 0, out uiEffects, 0);
            if (!ok)
            {
                // A failed query throws instead of assuming a default, so Animate propagates this
                // exception to every caller.
                throw new Exception("AnimateWindowClass.AreAnimationsEnabled() failed (SystemParametersInfo returned false).");
            }
            return uiEffects;
        }

        /// <summary>
        /// Animiert eine Windows Forms Control
        /// </summary>
        /// <param name="AnimatedControl">Das zu animierende Control</param>
        /// <param name="AnimationTime">Die Animationsdauer in Millisekunden</param>
        /// <param name="animationType">Wie animiert wird</param>
        public static void Animate(this Control AnimatedControl, int AnimationTime, AnimationType animationType)
        {
            // Zero is raised to one millisecond rather than rejected, so a caller may pass 0 to
            // mean "as fast as possible"; only negative values throw.
            if (AnimationTime == 0)
            {
                AnimationTime = 1;
            }
            else if (AnimationTime < 0)
            {
                throw new ArgumentOutOfRangeException("AnimationTime", "The AnimationTime parameter can only have positive values.");
            }
               
            // Reading Handle forces creation of the native window if it does not exist yet, so the
            // call must run on the thread that owns the control.
            if (AnimatedControl != null && AreAnimationsEnabled()) //Animation ungewünscht, Bedienungshilfen
            {
                // Returns at once if visual effects are off or the control is null, so the
                // control's visibility is left unchanged in those cases rather than shown or
                // hidden without animation.
                AnimateWindow(AnimatedControl.Handle, AnimationTime, (int)animationType);
            };
        }

        /// <summary>
        /// Each value is a ready-made AnimateWindow flag set and is cast straight to int, so new
        /// members must combine flags by the same rules as the API. Adding flags with + only works
        /// because each constant is a distinct single bit; for example, SlideOutToLeft = 0x10000 +
        /// 0x40000 + 0x2 = 0x50002.
        /// </summary>
        public enum AnimationType
        {
            /// <summary>
            /// Nur ein Anzeigen, ohne eine Animation
            /// </summary>
            Activate = AW_ACTIVATE,
            /// <summary>
            /// Von links nach rechts anzeigen
            /// </summary>
            RollInFromLeft = AW_HOR_POSITIVE,
            /// <summary>
            /// Von rechts nach links anzeigen
            /// </summary>
            RollInFromRight = AW_HOR_NEGATIVE,
            /// <summary>
            /// Leinwandartig von links nach rechts anzeigen
            /// </summary>
            SlideInFromLeft = AW_SLIDE + AW_HOR_POSITIVE,
            /// <summary>
            /// Leinwandartig von rechts nach links anzeigen
            /// </summary>
            SlideInFromRight = AW_SLIDE + AW_HOR_NEGATIVE,
            /// <summary>
            /// Von oben nach unten anzeigen
            /// </summary>
            RollInFromTop = AW_VER_POSITIVE,
            /// <summary>
            /// Von unten nach oben anzeigen
            /// </summary>
            RollInFromBottom = AW_VER_NEGATIVE,
            /// <summary>
            /// Leinwandartig von oben nach unten anzeigen
            /// </summary>
            SlideInFromTop = AW_SLIDE + AW_VER_POSITIVE,
            /// <summary>
            /// Leinwandartig von unten nach oben anzeigen
            /// </summary>
            SlideInFromBottom = AW_SLIDE + AW_VER_NEGATIVE,
            /// <summary>
            /// Einblenden
            /// </summary>
            FadeIn = AW_BLEND,
            /// <summary>
            /// Vom Zentrum aus nach außen in beide Richtungen wachsend anzeigen
            /// </summary>
            ExpandFromCenter = AW_CENTER,
            /// <summary>
            /// Von links nach rechts ausblenden
            /// </summary>
            RollOutToRight = AW_HIDE + AW_HOR_POSITIVE,
            /// <summary>
            /// Von rechts nach links ausblenden
            /// </summary>
            RollOutToLeft = AW_HIDE + AW_HOR_NEGATIVE,
            /// <summary>
            /// Leinwandartig von links nach rechts ausblenden
            /// </summary>
            SlideOutToRight = AW_HIDE + AW_SLIDE + AW_HOR_POSITIVE,
            /// <summary>
            /// Leinwandartig von rechts nach links ausblenden
            /// </summary>
            SlideOutToLeft = AW_HIDE + AW_SLIDE + AW_HOR_NEGATIVE,
            /// <summary>
            /// Von oben nach unten ausblenden
            /// </summary>
            RollOutToBottom = AW_HIDE + AW_VER_POSITIVE,
            /// <summary>
            /// Von unten nach oben ausblenden
            /// </summary>
            RollOutToTop = AW_HIDE + AW_VER_NEGATIVE,
            /// <summary>
            /// Leinwandartig von oben nach unten ausblenden
            /// </summary>
            SlideOutToBottom = AW_HIDE + AW_SLIDE + AW_VER_POSITIVE,
            /// <summary>
            /// Leinwandartig von unten nach oben ausblenden
            /// </summary>
            SlideOutToTop = AW_HIDE + AW_SLIDE + AW_VER_NEGATIVE,
            /// <summary>
            /// Ausblenden
            /// </summary>
            FadeOut = AW_HIDE + AW_BLEND,
            /// <summary>
            /// Vom äußeren zum Zentrum in beide Richtungen schrumpfend ausblenden
            /// </summary>
            CollapseToCenter = AW_HIDE + AW_CENTER,
        }
    }

}
