/*
 * Reads a project's Map.h as a mandatory file and fills two dictionaries keyed by normalized help
 * ID: one symbol per ID, and an optional HelpExtension per ID. Every line must be a #define; any
 * other line throws FormatException and aborts construction. Later lines for the same ID overwrite
 * earlier ones.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using HMG.Core.Diagnostics.LoggingV4;

namespace Lannetra.Common.WebHelp
{
    internal class MapHtable
    {
        public Dictionary<string, string> HelpIdToSymbolMap { get; set; }
        public Dictionary<string, HelpExtension> HelpIdToExtensionMap { get; set; }

        private const string MapHFileName = "Map.h";
        /// <summary>
        /// "#define IDH_X 0x10 Extend Wiki p1 p2" gives sym "IDH_X", hid "0x10", op "Extend", cat
        /// "Wiki", and parms captures "p1 " and "p2".
        /// </summary>
        private Regex _rxLine = new Regex(@"^\s*#define\s+(?<sym>[^\s]+)\s+(?<hid>[^\s]+)(?:\s+(?<op>\w+))?(?:\s+(?<cat>\w+)\s+)?(?:(?<parms>(?:\w+)\s*)*)");


        private static Logger HmgLogger { get; } = LogManager.GetCurrentClassLogger();

        public MapHtable(string projectName)
        {
            HelpIdToSymbolMap = new Dictionary<string, string>();
            HelpIdToExtensionMap = new Dictionary<string, HelpExtension>();
            ReadHTable(projectName);
        }

        private void ReadHTable(string projectName)
        {
            var mapHReadOk = false;

            var projectPath = Path.Combine(projectName, MapHFileName);
            HmgLogger.Trace("{0}: reading file {1}", nameof(ReadHTable), projectPath);

            var lines = new HelpConfigurationFile(isFileMandatory: true).ReadAllLines(projectPath);
            foreach (var line in lines)
            {
                mapHReadOk = true;
                var matchedLine = _rxLine.Match(line);
                if (!matchedLine.Success)
                {
                    // Unlike AliasHtable, one bad line stops the whole read, and the exception
                    // propagates out of HelpFolderInfo's constructor.
                    throw new FormatException("Invalid line format in 'Map.h': '" + line + "'");
                }

                var symbol = matchedLine.Groups["sym"].Value;
                const string dummyValue = "0";
                var value = dummyValue;
                // "0x10" becomes "16". A non-numeric ID such as "IDH_Y" stays "0".
                if (StringHelpers.NormalizeIfNumericString(matchedLine.Groups["hid"].Value, out string normalized))
                {
                    value = normalized;
                }

                // ID "0" gets no symbol entry, but its extension is still stored under "0" below.
                if (value != dummyValue)
                {
                    HelpIdToSymbolMap[value] = symbol;
                }
                ReadExtension(matchedLine, value);

                void ReadExtension(Match match, string helpId)
                {
                    string op = null;
                    if (match.Groups["op"].Success)
                    {
                        op = match.Groups["op"].Value;
                    }
                    else
                    {
                        // A line without an operation defines no extension.
                        return;
                    }

                    string cat = null;
                    if (match.Groups["cat"].Success)
                    {
                        cat = match.Groups["cat"].Value;
                    }
                    else
                    {
                        HmgLogger.Error($"helpId {helpId}: cat is null in line {match.Groups[0].Value}");
                        return;
                    }

                    var parms = new List<string>();
                    if (match.Groups["parms"].Success)
                    {
                        // Each repetition of the parms group is its own capture, and trimming
                        // drops the whitespace that follows each one.
                        parms.AddRange(match.Groups["parms"].Captures.Cast<Capture>().Select(capture => capture.Value.Trim()));
                    }

                    HelpIdToExtensionMap[helpId] = new HelpExtension(op, cat, parms);
                }
            }

            if (!mapHReadOk)
            {
                HmgLogger.Error("No {0} file read", MapHFileName);
            }
        }
    }
}
