/*
 * Turns a chm help request into the location of its help files. MapChmToWebFolder first lets
 * Redirector rewrite the chm name and help id, then chooses a folder name in one of two ways. One
 * is an exception table keyed by chm name, whose entries may contain "@Line", "@Prod" or "@AttrN"
 * placeholders filled from column 2 of the material-number table. The other is column 1 of that
 * table, keyed by material number. The folder name is resolved against the effective base URL, or
 * the local-folder designator is returned when the mode is LocalChm or nothing matched. A small
 * provider class returns settable fixed material numbers.
 */
using System;
using System.Text.RegularExpressions;

using HMG.Core.Diagnostics.LoggingV4;

namespace Lannetra.Common.WebHelp
{
    /// <summary>
    /// Result of a mapping: either the local designator with no project name, or an absolute URL
    /// together with the folder name it was built from.
    /// </summary>
    public class TargetFolderInfo
    {
        #region Public Properties
        /// <summary>
        /// Exact, case-sensitive comparison; MapChmToWebFolder stores the constant itself for local
        /// results.
        /// </summary>
        public bool IsLocalHelp => HelpFilesUrl == WebFolderMapper.LocalFolderDesignator;
        #endregion

        #region Construction
        public TargetFolderInfo(string helpSourceFolderPath, string projectName)
        {
            HelpFilesUrl = helpSourceFolderPath;
            ProjectName = projectName;
        }
        #endregion

        public string HelpFilesUrl { get; }
        public string ProjectName { get; set; }
    }

    public class WebFolderMapper
    {
        #region Public Constants
        public const string LocalFolderDesignator = "$local$";
        #endregion

        #region Private Properties
        private static Logger HmgLogger { get; } = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Static, so the tables are loaded once per process and shared by every mapper instance.
        /// </summary>
        private static MappingTable MatNrToFolderNameMap { get; set; }
        private static MappingTable FolderMappingExceptionsMap { get; set; }
        private static Redirector Redirector {get; set;}
        #endregion

        #region Public Methods
        /// <summary>
        /// Maps a chm file name, a product and a matno to a folder of the web help
        /// </summary>
        /// <param name="chmFileName">ProductProgramHelp_HilfeV14.chm</param>
        /// <param name="helpId">T1234. May be null</param>
        public TargetFolderInfo MapChmToWebFolder(ref string chmFileName, ref string helpId, IProductInfoProvider productInfoProvider)
        {
            if (StaticConfiguration.ApplicationHelpPath == null)
            {
                throw new NullReferenceException("MapChmToWebFolder: ApplicationHelpPath not set");
            }

            // The flag is set only after Initialize returns, so an Initialize that throws is
            // retried on the next call.
            if (!_isInitialized)
            {
                Initialize();
                _isInitialized = true;
            }

            var targetFolderName = LocalFolderDesignator; // target folder name if help should be local chm help
            if (StaticConfiguration.HelpSourceMode != StaticConfiguration.HelpSourceModes.LocalChm)
            {
                // fetch product number and resolve chm file name redirects
                var matNo = productInfoProvider.GetMatNoForHelpCall();
                // The chm name and help id are passed by ref, so a matching redirect changes both
                // the lookups below and the caller's values.
                Redirector.Redirect(ref chmFileName, ref helpId, matNo);
                // The exception lookup lowers the chm name and falls back on '_' segments, so
                // "prod_help_v14.chm" can match an entry for "prod_help.chm" or "prod.chm".
                HmgLogger.Info("Mat No as provided by application is {0}", matNo);

                // resolve target folder name for exception
                if (FolderMappingExceptionsMap.TryGetValueWithFallback(1, chmFileName.ToLower(), '_', 
                    out targetFolderName))
                {
                    HmgLogger.Info("From exception table: Target folder name for chm file {0} is {1}",
                        chmFileName, targetFolderName);

                    // "targetFolderName" may contain wild cards to be replaces with product informations

                    if (targetFolderName.Contains("@"))
                    {
                        HmgLogger.Trace("Resolving attribute in '{0}'", targetFolderName);

                        bool lineAttributesFound = false;

                        // get requested property attribute(s)
                        if (MatNrToFolderNameMap.TryGetValue(2, matNo, out var lineAttributes))
                        {
                            lineAttributesFound = true;
                        } 
                        else
                        {
                            // If the full material number is missing in column 2, the part after
                            // its first colon is tried once; a colon at position 0 skips this
                            // retry.
                            var pos = matNo.IndexOf(':');
                            if (pos > 0)
                            {
                                var matPart = matNo.Substring(pos + 1);
                                lineAttributesFound = MatNrToFolderNameMap.TryGetValue(2, matPart, out lineAttributes);
                                HmgLogger.Trace("MatNo '{0}' not found in MapNoMap, trying '{1}'", matNo, matPart);
                            }
                        }

                        if (lineAttributesFound)
                        {
                            // now replace provided attributes (coded "@x", where x is 1,...
                            targetFolderName = AddAttributes(targetFolderName, lineAttributes);
                        } 
                        else
                        {
                            HmgLogger.Warn("Target folder name for chm file '{0}' from Exception map has @Line specifier, " +
                                "but the product line for MatNo '{1}' is unknown in MatNo Map", chmFileName, matNo);
                        }
                    }
                }
                else
                {
                    targetFolderName = getTargetFolderFromMatNo(matNo);
                }

                // A null from the material-number lookup means local help.
                if (targetFolderName == null)
                {
                    // not found local help
                    targetFolderName = LocalFolderDesignator;
                }
            }

            TargetFolderInfo result;
            // Case-insensitive, so an exception entry written as "$LOCAL$" also selects local
            // help.
            if (targetFolderName.Equals(LocalFolderDesignator, StringComparison.InvariantCultureIgnoreCase))
            {
                result = new TargetFolderInfo(LocalFolderDesignator, null);
            } else
            {
                // The mode is read again here. The folder name is resolved as a relative URI, so
                // it replaces the base URL's last path segment unless the base ends with "/".
                var baseUrl = StaticConfiguration.GetEffectiveBaseUrl();
                HmgLogger.Info("Base url is {0}", baseUrl);

                // Insert target folder name into base url
                result = new TargetFolderInfo(new Uri(new Uri(baseUrl, UriKind.Absolute), targetFolderName).ToString(), 
                                              targetFolderName);
            }

            HmgLogger.Info("TargetFolderInfo: helpFilesUrl is '{0}'", result.HelpFilesUrl);
            return result;

            // -------------------- FUNCTIONS
            string getTargetFolderFromMatNo(string matNo)
            {
                // Strips one colon-separated prefix per retry: "A:B:C" is tried as "A:B:C", then
                // "B:C", then "C". Null is returned if none matches or the number is null or
                // empty.
                string folderName = null;
                if (! string.IsNullOrEmpty(matNo))
                {
                    while(true)
                    {
                        if (MatNrToFolderNameMap.TryGetValue(1, matNo, out folderName))
                        {
                            HmgLogger.Info("From MatNo Table: Target folder name for Mat No {0} is {1}", matNo, folderName);
                            break;
                        }

                        var parts = matNo.Split(new[] { ':' }, 2);
                        if (parts.Length <= 1)
                        {
                            break;
                        }
                        matNo = parts[1];
                        HmgLogger.Info("Not found, use retry using {0} as fallback", matNo);
                    }

                    if (folderName == null)
                    {
                        HmgLogger.Warn("From MatNo Table: Target folder name for Mat No not found, using local help",
                            matNo);
                    }
                }

                return folderName;
            }

            string AddAttributes(string targetFolderName_, string attributes)
            {
                // The attributes are the ';'-separated column-2 value. "@Line" and "@Prod" take
                // the first one, "@AttrN" the N-th counting from 1, and an out-of-range index
                // gives an empty string. With "L1;X;Y", "web/@Line/@Attr3" becomes "web/L1/Y".
                var attrs = attributes.Split(new[] { ';' });

                // replace each @x with its corresponding attribute specified in
                // "exception abbr. map string
                targetFolderName_ = Regex.Replace(targetFolderName_, @"(@Line|@Prod|@Attr(\d+))", (match) =>
                {
                    // Starts out of range, so a match that sets no valid index is replaced by an
                    // empty string; digits that fail to parse leave 0, which becomes -1.
                    var index = int.MaxValue;
                    var s = match.Groups[1].Value;
                    if (s == "@Line" || s == "@Prod")
                    {
                        index = 0;
                    }
                    else if (match.Groups[2].Success)
                    {
                        int.TryParse(match.Groups[2].Value, out index);
                        index--; // attributes start with index 1, C# arrays start with zero
                    }
                    return index >= 0 && index < attrs.Length ? attrs[index] : string.Empty;
                });

                return targetFolderName_;
            }
        }
        #endregion

        #region Private Methods
        private void Initialize()
        {
            // Only the exception table lower-cases its keys, so material numbers are matched
            // case-sensitively.
            MatNrToFolderNameMap = new MappingTable(MatNumberMapFileName, false, false, false);
            FolderMappingExceptionsMap = new MappingTable(ExceptionMapFileName, true, false, false);
            Redirector = new Redirector(RedirectionsMapFileName);
        }
        #endregion

        #region Private data
        private const string ExceptionMapFileName = "HelpExceptionsMap.txt";
        private const string MatNumberMapFileName = "HelpMatNumberMap.txt";
        private const string RedirectionsMapFileName = "HelpRedirectionsMap.V2.txt";
        private static bool _isInitialized = false;
        #endregion
    }

    #region class ReplacementProductInfoParameters
    // Intended for unit tests
    internal static class ReplacementProductInfoParameters
    {
        /// <summary>
        /// Static and settable, so tests can change what every dummy provider instance reports.
        /// </summary>
        public static string ProductMatNoOverride { get; set; } = "00000";
        public static string AppMatNoOverride { get; set; } = "00000";
    }
    #endregion

    #region class DummyProducInfoProvider
    internal class DummyProductInfoProvider : IProductInfoProvider
    {
        public string GetMatNoForHelpCall()
        {
            return ReplacementProductInfoParameters.AppMatNoOverride;
        }

        public string GetSmartLinkText()
        {
            // product=00172&version=0.0&application=00170&components=PS00795
            var appMatNo = ReplacementProductInfoParameters.AppMatNoOverride;
            var matNo = ReplacementProductInfoParameters.ProductMatNoOverride;
            // Builds a query-style string with the product and application numbers, version 0.0
            // and an empty component list.
            return $"product={matNo}&version=0.0&application={appMatNo}&components=";
        }
    }
    #endregion
}
