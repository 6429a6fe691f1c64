/*
 * Loads a project's AliasChm.h as a mandatory file and turns each "symbol = value" line into one
 * entry of a symbol-to-page dictionary. The whole table is read once, in the constructor. Lines
 * that don't match the pattern are logged and skipped. A symbol that appears twice is logged, and
 * its later value replaces the earlier one.
 */
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using HMG.Core.Diagnostics.LoggingV4;

namespace Lannetra.Common.WebHelp
{
    internal class AliasHtable
    {
        internal Dictionary<string, string> SymbolToTargetPageMap { get; set; }
        /// <summary>
        /// The optional "proj :" prefix is matched but never read. The lazy sym group stops at the
        /// first "=", so "Main : IDH_X = page.htm" gives sym "IDH_X" and val "page.htm".
        /// </summary>
        private readonly Regex _rxLine = new Regex(@"^\s*((?<proj>.+)\s*:\s*)?(?<sym>.+?)\s*=\s*(?<val>.+)\s*$");

        private static Logger HmgLogger { get; } = LogManager.GetCurrentClassLogger();

        public AliasHtable(string projectName)
        {
            SymbolToTargetPageMap = new Dictionary<string, string>();
            ReadTable(projectName, "AliasChm.h");
        }

        private void ReadTable(string mainProjectName, string fileName)
        {
            // Becomes true only once at least one non-empty line comes back, so a file that holds
            // only blank or "//" lines still gets the error logged below.
            var readOk = false;
            var projectPath = Path.Combine(mainProjectName, fileName);

            HmgLogger.Trace("Reading AliasChm.h file {0}", projectPath);
            // The file is fetched lazily as the loop enumerates, so a failed mandatory download
            // throws from inside this foreach.
            var lines = new HelpConfigurationFile(isFileMandatory: true).ReadAllLines(projectPath);
            foreach (var line in lines)
            {
                readOk = true;
                var matchesLine = _rxLine.Match(line);
                if (!matchesLine.Success)
                {
                    HmgLogger.Error("Malformatted line in {0}:\n{1} ", fileName, line);
                    continue;
                }

                var symbol = matchesLine.Groups["sym"].Value;
                var value = matchesLine.Groups["val"].Value;

                if (SymbolToTargetPageMap.ContainsKey(symbol))
                {
                    HmgLogger.Warn("SymbolToTargetPageMap: Symbol already in table: " + symbol);
                }
                SymbolToTargetPageMap[symbol] = value;
            }
            if (!readOk)
            {
                HmgLogger.Error("No AliasChm.h files read");
            }
        }
    }
}
