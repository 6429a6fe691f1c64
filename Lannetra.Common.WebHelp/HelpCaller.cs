/*
 * COM-visible entry point that resolves a chm file plus a topic ID or page name to a web help page
 * and opens it. ShowHelp drops a call that repeats the previous chm and target within the
 * configured interval. It then splits any "::page" suffix off the chm path, records the chm folder
 * as the application help path, and asks WebTargetPageMapper for the URL. Web results are passed
 * to ShowHelpWebPageAction, which by default starts the URL through the shell. Local or unknown
 * results are reported back as Local, so the caller shows the help itself. HtmlHelpEmulation maps
 * HtmlHelp command numbers onto ShowHelp.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using HMG.Core.Diagnostics.LoggingV4;

namespace Lannetra.Common.WebHelp
{
    [Guid("718A9AE1-F7CB-4D47-B2BF-30354B2C4890")]
    [ComVisible(true)]
    public class HelpCaller
    {
        /// <summary>
        /// Negative command codes that EmulateHtmlHelpCommand accepts alongside the plain HtmlHelp
        /// command numbers.
        /// </summary>
        public enum FormsHelpNavigator
        {
            Topic = -2147483647,
            TableOfContents = -2147483646,
            Index = -2147483645,
            Find = -2147483644,
            AssociateIndex = -2147483643,
            KeywordIndex = -2147483642,
            TopicId = -2147483641,
        }

        [Guid( "121F2565-9107-4D7E-9D8A-D6D7F0BE55F5")]
        [ComVisible(true)]
        public enum HelpTargetLocation
        {
            Unknown = 0,
            Web,
            Local,
        }

        public enum HelpTargetLocationType
        {
            Undefined = 0,
            Regular,
            Fallback,
            LastResort,
            Extension,
        }

        /// <summary>
        /// Created on first access to Instance, with no locking, and shared by every
        /// HelpCallerFactory.
        /// </summary>
        private static HelpCaller _instance;


        /// <summary>
        /// "Main.chm::/html/p.htm&gt;win" gives chm "Main.chm" and htm "/html/p.htm". A path
        /// without "::" doesn't match at all.
        /// </summary>
        private static readonly Regex _rx = new Regex(@"^(?<chm>.*)(?:\:\:(?<htm>[^>]*)).*$");
        private DateTime _lastHelpCallTime;
        private string _lastHelpFile;
        private string _lastTarget;
        /// <summary>
        /// Set only at the end of a successful ShowHelp, so a call detected as repetitive returns
        /// the result of the last call that completed.
        /// </summary>
        private HelpTargetLocation _lastHelpCallResult;
        private static int _sourceSettingGeneration;

        public Action<string> ShowHelpWebPageAction { get; set; } = OpenPageInBrowser;


        private static Logger HmgLogger { get; } = LogManager.GetCurrentClassLogger();

        public static HelpCaller Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new HelpCaller();
                }
                return _instance;
            }
        }

        public static int SourceSettingGeneration
        {
            get => _sourceSettingGeneration;
            set
            {
                // Also passed on to MappingTable, so both classes see the same generation value.
                MappingTable.SourceSettingGeneration = value;
                _sourceSettingGeneration = value;
            }
        }

        public HelpTargetLocation ShowHelp(string chmFilePath, string target, bool isTargetHelpPage)
        {
            return ShowHelp(chmFilePath, target, isTargetHelpPage, out _);
        }

        public HelpTargetLocation ShowHelp(string chmFilePath, string target, bool isTargetHelpPage, out HelpTargetLocationType targetLocationType)
        {
            targetLocationType = HelpTargetLocationType.Undefined;

            try
            {
                // Runs on the raw arguments, before the chm path is split or the target is
                // normalized.
                if (IsHelpCallRepetitive(chmFilePath, target))
                {
                    HmgLogger.Info("Repetitive help call of the same content within the interval" +
                        string.Format(" StaticConfiguration.RepetitiveCallIgnoreTime - ignoring call, returning '{0}'",  _lastHelpCallResult));
                    return _lastHelpCallResult;
                }
                StripHtmlUrlFromChmName(ref chmFilePath, ref isTargetHelpPage, ref target);

                var chmDir = Path.GetDirectoryName(chmFilePath);
                // A path with a folder makes that folder the help path and keeps only the file
                // name. A bare name uses the calling assembly's folder instead.
                if (!string.IsNullOrEmpty(chmDir))
                {
                    StaticConfiguration.ApplicationHelpPath = chmDir;
                    chmFilePath = Path.GetFileName(chmFilePath);
                }
                else
                {
                    StaticConfiguration.ApplicationHelpPath = Path.GetDirectoryName(Assembly.GetCallingAssembly().Location);
                }

                var mapper = new WebTargetPageMapper();
                WebTargetPageMapper.ProductInfoProvider = StaticConfiguration.ProductInfoProvider;

                HmgLogger.Info("");
                HmgLogger.Info(new string('=', 80));
                HmgLogger.Info("");
                var name = Assembly.GetExecutingAssembly().GetName();
                HmgLogger.Info("{0}.dll Version {1}", name.Name, name.Version);
                HmgLogger.Info("Help Call for chm file '{0}', target {1}", chmFilePath, target);
                HmgLogger.Info("Target is {0}", isTargetHelpPage ? "help page (.htm)" : "Topic Id");

                (string targetPageUrl, HelpTargetLocation helpTargetLocation, HelpTargetLocationType locationType) result;
                if (isTargetHelpPage)
                {
                    result = mapper.GetTargetPageByHtmlFileName(chmFilePath, target);
                }
                else
                {
                    // Topic IDs are normalized first: "0x1F" becomes "31", "$TOC$" passes through
                    // unchanged, and non-numeric text becomes "0".
                    result = mapper.GetTargetPageByHelpIndex(chmFilePath, target.NormalizeNumericString(HmgLogger));
                }
                targetLocationType = result.locationType;

                HmgLogger.Info("Resulting page url is {0}, target location is {1}", result.targetPageUrl, result.helpTargetLocation);
                // Only Web results are opened here; Local and Unknown are left to the caller.
                if (result.helpTargetLocation != HelpTargetLocation.Local && result.helpTargetLocation != HelpTargetLocation.Unknown)
                {
                    ShowHelpWebPageAction.Invoke(DebugRedirectTopf(result.targetPageUrl));
                }

                // Unknown is reported to the caller as Local.
                if (result.helpTargetLocation == HelpTargetLocation.Unknown)
                {
                    result.helpTargetLocation = HelpTargetLocation.Local;
                }
                _lastHelpCallResult = result.helpTargetLocation;
                return result.helpTargetLocation;
            }
            catch (Exception e)
            {
                // Any exception, including one from ShowHelpWebPageAction, yields Local, so the
                // caller can still show the help locally.
                HmgLogger.Error(e, "Unhandled exception");
                return HelpTargetLocation.Local;
            }
        }

        /// <summary>
        /// For debugging a topf in stage mode, replace the url (but not the targetPageUrl) based on the registry entries
        /// "DebugRedirectTopf" and "DebugRedirectTargetPath":
        /// if the folder of the help page equals DebugRedirectTopf, ShowHelpWebPageAction is called with
        /// the help page file name combined with DebugRedirectTargetPath.
        /// </summary>
        private string DebugRedirectTopf(string pageUrl)
        {
            if (StaticConfiguration.GetHelpSourceModeOverride() != StaticConfiguration.HelpSourceModes.WebStage)
            {
                return pageUrl;
            }
            var redirectTopf = Helpers.GetRegValue("DebugRedirectTopf") as string;
            if (redirectTopf == null || string.IsNullOrEmpty(redirectTopf))
            {
                return pageUrl;
            }

            var redirectTargetPath = Helpers.GetRegValue("DebugRedirectTargetPath") as string;
            if (redirectTargetPath == null || string.IsNullOrEmpty(redirectTargetPath))
            {
                return pageUrl;
            }

            // For a URL ending in "Proj/p.htm?x=1" with DebugRedirectTopf "Proj", the last segment
            // gives "p.htm", which is joined to DebugRedirectTargetPath.
            var parts = pageUrl.Split(new[] { '/', '\\', });
            if (parts[parts.Length - 2] != redirectTopf)
            {
                return pageUrl;
            }
            var htmFile = parts.Last().Split(new[] {'?',})[0];
            pageUrl = Path.Combine(redirectTargetPath, htmFile);
        return pageUrl;
        }

        /// <summary>
        /// Moves a "::page" suffix from the chm path into target when target holds a topic ID. With
        /// a page target already given, it only warns. For example, "Main.chm::/h/p.htm" with a
        /// topic target yields chm "Main.chm", target "p.htm" and isTargetHelpPage true.
        /// </summary>
        internal static void StripHtmlUrlFromChmName(ref string chmFilePath, ref bool isTargetHelpPage, ref string target)
        {
            var match = _rx.Match(chmFilePath);
            if (match != null)
            {
                var htm = match.Groups["htm"]?.Value;
                if (!string.IsNullOrEmpty(htm))
                {
                    if (isTargetHelpPage)
                    {
                        HmgLogger.Warn("chm url '{0}' contained reference to htm file, but parameter 'target' ('{1}') did also ", chmFilePath, target);
                    }
                    else
                    {
                        isTargetHelpPage = true;
                        target = Path.GetFileName(htm);
                    }
                }
                var chm = match.Groups["chm"]?.Value;
                if (!string.IsNullOrEmpty(chm))
                {
                    chmFilePath = chm;
                }
            }

            // Leading spaces and slashes are removed, so "/p.htm" becomes "p.htm".
            target = target.TrimStart(new[] { ' ', '/', '\\' });
        }

        /// <summary>
        /// Detection of repetitive HelpCalls with the same arguments.
        /// </summary>
        private bool IsHelpCallRepetitive(string chmFileName, string target)
        {
            var nowTime = DateTime.Now;
            // If the ignore time is 2 s, the same chm and target 1 s later count as repetitive.
            // State is updated on every call, so a chain of identical calls, each inside the
            // interval of the one before, keeps being ignored.
            var isRepetitive = _lastHelpCallTime > (nowTime - StaticConfiguration.RepetitiveCallIgnoreTime) 
                                  && chmFileName == _lastHelpFile
                                  && target == _lastTarget;
            _lastHelpCallTime = nowTime;
            _lastHelpFile = chmFileName;
            _lastTarget = target;
            return isRepetitive;
        }

        private static void OpenPageInBrowser(string url)
        {
            try
            {
                Process.Start(url);
            }
            catch (Exception e)
            {
                HmgLogger.Error(e, "Target file not found ");
                // The exception is rethrown after logging; ShowHelp catches it and returns Local.
                throw;
            }
        }

        /// <summary>
        /// For using WebHelpControl as IHtmlApi replacement for Help32.dll
        /// </summary>
        public int HtmlHelpEmulation(IntPtr hWndCaller, string chmFilePath, int HhCommand, int data)
        {
            var sourceMode = StaticConfiguration.GetHelpSourceModeOverride();
            HelpTargetLocation targetLocation = HelpTargetLocation.Unknown;
            // In LocalChm mode no web lookup happens, and 1 is returned so the caller opens the
            // chm itself. Any other result returns 0.
            if (sourceMode == StaticConfiguration.HelpSourceModes.LocalChm)
            {
                targetLocation = HelpTargetLocation.Local;
            }
            else
            {
                targetLocation = EmulateHtmlHelpCommand(chmFilePath, HhCommand, data, targetLocation);
            }
            return (targetLocation == HelpTargetLocation.Local) ? 1 : 0;
        }

        private HelpTargetLocation EmulateHtmlHelpCommand(string chmFilePath, int HhCommand, int data, HelpTargetLocation targetLocation)
        {
            // Topic commands pass data as the help ID, and a negative value normalizes to "0".
            // Contents-style commands send "$TOC$". Codes 18, 28 and 29 leave Unknown, so the
            // caller gets 0. Any other code throws NotSupportedException, which HtmlHelpEmulation
            // does not catch.
            switch (HhCommand)
            {
                case (int)FormsHelpNavigator.Topic:
                case 0:
                case 14:
                case 15:
                    targetLocation = ShowHelp(chmFilePath, data.ToString(), isTargetHelpPage: false);
                    break;
                case (int)FormsHelpNavigator.TableOfContents:
                case (int)FormsHelpNavigator.Index:
                case (int)FormsHelpNavigator.Find:
                case 1:
                case 2:
                case 3:
                    const string dummyTopic = "$TOC$";
                    targetLocation = ShowHelp(chmFilePath, dummyTopic, isTargetHelpPage: false);
                    break;
                case 18:
                case 28:
                case 29:
                    break;
                default:
                    throw new NotSupportedException(
                        String.Format("Html Help command {0} is not supported by WebHelp HtmlHelp Emulation", HhCommand));
            }
            return targetLocation;
        }
    }
}
