/*
 * Holds process-wide help settings in static members. The three base URLs and the URL suffix are
 * read from the registry through Helpers on every access, falling back to values the application
 * assigned. The help source mode is also computed on each read, so a SHIFT+CONTROL key chord or a
 * registry value can override the mode the application set. GetEffectiveBaseUrl combines both to
 * return the URL of the active web source.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Security;
using HMG.Core.Diagnostics.LoggingV4;

namespace Lannetra.Common.WebHelp
{
    public static class StaticConfiguration
    {
        #region Public Properties
        public static TimeSpan RepetitiveCallIgnoreTime { get; set; } = TimeSpan.FromSeconds(3);
        public static string DefaultPageName => "Default.htm";
        public static string ApplicationHelpPath { get; set; }

		public enum HelpSourceModes { WebProduction, WebStage, LocalChm, Local = LocalChm, LocalFileServer }

        // this may be the last url the help system may try, if everything else has failed.
        // the application should be able to cope with this string. This will be defined by the
        // application becuase the redirection service may be inactive
        public static string FallbackLastResortUrl => fallbackLastResortUrl;

        /// <summary>
        /// A registry string takes precedence over the assigned value, and the setter changes only
        /// the fallback. The result passes through Helpers.NormalizeUrlString.
        /// </summary>
        public static string WebProductionUrl
        {
            get => Helpers.NormalizeUrlString(
                Helpers.GetRegValue("WebProductionUrl") as string ?? _webProductionUrl);
            set => _webProductionUrl = value;
        }

        public static string WebStageUrl
        {
            get => Helpers.NormalizeUrlString(
                Helpers.GetRegValue("WebStageUrl") as string ?? _webStageUrl);
            set => _webStageUrl = value;
        }

        public static string LocalFileServerUrl
        {
            get => Helpers.NormalizeUrlString(
                Helpers.GetRegValue("LocalFileServerUrl") as string ?? _localFileServerUrl);
            set => _localFileServerUrl = value;
        }

        /// <summary>
        /// Without a registry value, the default suffix with its "#product#" placeholder is
        /// returned, not normalized.
        /// </summary>
        public static string BaseUrlSuffix => Helpers.GetRegValue("BaseUrlSuffix") as string ?? defaultUrlSuffix;

        public static IProductInfoProvider ProductInfoProvider
        {
            get => _productInfoProvider;
            set
            {
                // Assigning null installs a dummy provider, so the getter never returns null.
                if (value == null)
                {
                    value = new DummyProductInfoProvider();
                }

                _productInfoProvider = value;
            }
        }

        public static bool IsRunningInUnitTest
        {
            // Forwards to Helpers, so the flag is shared with that class.
            get => Helpers.InUnitTestMode;
            set => Helpers.InUnitTestMode = value;
        }

        public static string GetEffectiveBaseUrl()
        {
            // HelpSourceMode is read once, as each read may query the registry and keyboard again.
            var helpSourceMode = HelpSourceMode;
            // LocalChm, also reached through its alias Local, has no base URL, so callers must
            // check the mode first.
            if (helpSourceMode == HelpSourceModes.LocalChm)
            {
                throw new InvalidOperationException("Cannot return base URL for local help source mode");
            }

            switch (helpSourceMode)
            {
                case HelpSourceModes.WebProduction: return WebProductionUrl;
                case HelpSourceModes.WebStage: return WebStageUrl;
                case HelpSourceModes.LocalFileServer: return LocalFileServerUrl;
                default: throw new ArgumentOutOfRangeException(nameof(helpSourceMode), helpSourceMode, null);
            }
        }

        /// <summary>
        /// The getter returns the effective mode rather than the stored one, so reading back a
        /// value just set can give a different result.
        /// </summary>
        public static HelpSourceModes HelpSourceMode
        {
            get => GetHelpSourceModeOverride();
            set => _helpSourceModeRaw = value;
        }

        public static long MinChmFileSizeForInstalled => 4096L;

        #endregion

        #region Private Properties
        private static Logger HmgLogger { get; } = LogManager.GetCurrentClassLogger();
        #endregion

        #region Private Methodes
        [ExcludeFromCodeCoverage]
        public static HelpSourceModes GetHelpSourceModeOverride()
        {
            // log only first access
            void LogOnce(Action logAction)
            {
                if (!_alreadyLogged)
                {
                    logAction();
                    _alreadyLogged = true;
                }
            }

            try
            {
                var applicationHelpSourceMode = _helpSourceModeRaw;

                // The keyboard override applies only when the registry value is the integer 1, and
                // both keys must be held at the moment of the call.
                if(Helpers.GetRegValue("KeyboardSwitchToLocal") is int forceLocalValue &&
                    forceLocalValue == 1)
                {
                    // The high-order bit of the GetKeyState result is set while the key is down.
                    var shift = (NativeMethods.GetKeyState(NativeMethods.VirtualKeyStates.VK_SHIFT)  & 0x8000) != 0;
                    var ctrl = (NativeMethods.GetKeyState(NativeMethods.VirtualKeyStates.VK_CONTROL) & 0x8000) != 0;

                    if (shift && ctrl)
                    {
                        // ReSharper disable once AccessToModifiedClosure
                        LogOnce(() => HmgLogger.Info("Help source mode {0} overridden to \"Local CHMs\" by SHIFT+CONTROL keys pressed", applicationHelpSourceMode));
                        _alreadyLogged = true;
                        return HelpSourceModes.LocalChm;
                    }
                }

                // The registry string must match an enum name exactly, since this Enum.TryParse
                // overload is case-sensitive; "Local" parses to LocalChm. A value that does not
                // parse falls through to the application's mode.
                if (Helpers.GetRegValue("WebHelpSource") is string regHelpSourceMode)
                {
                    // In case of an invalid value, use the one passed by the application
                    if (Enum.TryParse(regHelpSourceMode, out HelpSourceModes registryOverride))
                    {
                        // ReSharper disable once AccessToModifiedClosure
                        LogOnce(() => HmgLogger.Info($"Help source mode override to {registryOverride} by registry value"));
                        return registryOverride;
                    }
                }

                LogOnce(() => HmgLogger.Info("helpSource mode is {0}", applicationHelpSourceMode));
                return applicationHelpSourceMode;
            }
            finally
            {
                // Set in finally, so even a call that throws counts as the first, logged access.
                _alreadyLogged = true;
            }
        }
        #endregion

        #region Private data
        private static string _webProductionUrl = "https://help.example/content/1";
        private static string _webStageUrl = "https://stage.help.example/content/1";
        private static string _localFileServerUrl = "file://fileserver.example/helpfiles_cdn/stage/1";
        private const string defaultWebHelpProdBaseUrl = "https://help.example/content/1";
        private const string defaultWebHelpStageBaseUrl = "https://stage.help.example/content/1";
        private const string defaultLocalFileServerBaseUrl = "file://fileserver.example/helpfiles_cdn/stage/1";
        private const string fallbackLastResortUrl = "https://support.example/";
        /// <summary>
        /// The mode as assigned by the application; it is read only through
        /// GetHelpSourceModeOverride.
        /// </summary>
        private static HelpSourceModes _helpSourceModeRaw;
        private static bool _alreadyLogged;
        private static IProductInfoProvider _productInfoProvider = new DummyProductInfoProvider();
        private const string defaultUrlSuffix = @"~prodFolders/#product#";

        #endregion
    }
}
