/*
 * Picks a fallback target symbol for a project from "~fallbacks/<project>.fallbacks.txt", read as
 * optional from the web repository. Each line has the form "project[:chm];target". The target of
 * the first accepted line is kept as the default. The first line whose chm part equals
 * chmFileName, ignoring case, overrides that default and ends the scan. Scanning also stops at a
 * line starting with "$" or at a line that names a different project.
 */
using System;
using System.Text.RegularExpressions;
using HMG.Core.Diagnostics.LoggingV4;

namespace Lannetra.Common.WebHelp
{
    internal class FallbackFinder
    {
        private static Logger HmgLogger { get; } = LogManager.GetCurrentClassLogger();

        public bool FindFallback(HelpFolderInfo helpFolder, string chmFileName, string helpId, out string targetSymbol)
        {
            HmgLogger.Warn("Trying to find fallback information for topf '{0}', chm File '{1}'", helpFolder.MainProjectName, chmFileName);

            var webRepository =  StaticConfiguration.GetEffectiveBaseUrl();
            var fallbacksFileName = helpFolder.MainProjectName + ".fallbacks.txt";
            // The absolute URI string is passed on unchanged, and DownloadableFile lets it replace
            // the base URL. Its registry override name is "Local" plus "Proj.fallbacks" for
            // project "Proj".
            var fallbacksFileUri = new Uri(System.IO.Path.Combine(webRepository, "~fallbacks", fallbacksFileName), UriKind.RelativeOrAbsolute);

            string fallbackPendingSymbol = null;
            string fallbackSymbol = null;

            var lines = new HelpConfigurationFile(isFileMandatory: false).ReadAllLines(fallbacksFileUri.ToString());
            foreach (var pline in lines)
            {
                var line = pline.TrimStart();
                if (string.IsNullOrWhiteSpace(line) || line.StartsWith("//"))
                {
                    continue;
                }
                // A "$" line ends the fallback section; whatever follows it is not read.
                if (line.StartsWith("$"))
                {
                    break;
                }

                // "Proj:Sub.chm;IDH_FB" gives tpf "Proj", chm "Sub.chm", tgt "IDH_FB".
                // "Proj;IDH_X" leaves chm empty, so that line can only serve as the default.
                var rx = new Regex(@"(?<tpf>.+?)(:(?<chm>.+?))?;(?<tgt>.+)");
                var match = rx.Match(line);
                if (!match.Success)
                {
                    HmgLogger.Error("Malformed line in fallback configuration: '{0}'", line);
                    continue;
                }
                var lineProject = match.Groups["tpf"].Value.Trim();
                var lineChm = match.Groups["chm"].Value.Trim();
                var lineTarget = match.Groups["tgt"].Value.Trim();

                // A line for another project stops the scan but keeps any default already taken
                // from earlier lines.
                if (!helpFolder.MainProjectName.Equals(lineProject, StringComparison.OrdinalIgnoreCase))
                {
                    HmgLogger.Error("Name of topf in fallback configuration file '{0}' does not match config file name '{1}'", lineProject, fallbacksFileName);
                    break; // fallback File for wrong topf?! Error Processing should have found this!
                }
                // Only the first accepted line sets the default; later lines leave it alone.
                fallbackPendingSymbol = fallbackPendingSymbol ?? lineTarget;
                if (lineChm.Equals(chmFileName, StringComparison.OrdinalIgnoreCase))
                {
                    HmgLogger.Error("Fallback exception for topf '{0}', chm '{1}' found: '{2}'", fallbackPendingSymbol, lineChm, lineTarget);
                    fallbackSymbol = lineTarget;
                    break;
                }
            }
            targetSymbol = fallbackSymbol;
            // The chm-specific target wins. Otherwise the default is used, and false is returned
            // only when no line was accepted.
            if (fallbackSymbol == null)
            {
                targetSymbol = fallbackPendingSymbol;
                if (targetSymbol == null)
                {
                    HmgLogger.Error("No fallback found for topf '{0}'", helpFolder.MainProjectName); 
                    return false;
                }
                HmgLogger.Info("Fallback for topf '{0}' found: '{1}'", helpFolder.MainProjectName, targetSymbol);
            }
            return targetSymbol != null;
        }
    }
}
