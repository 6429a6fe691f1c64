/*
 * Rewrites a help request's chm file name and help id according to a redirection file, which is
 * read once, on the first redirect. Lines starting with "$" are meta lines, where "$set name = a,
 * b" defines a value list. Every other line is expanded by substituting each "$(name)" with each
 * value of its set, then parsed as "chm helpId > newChm newHelpId". The parsed lines fill a
 * dictionary keyed by the lower-cased chm name, an optional "@" material-number part and the help
 * id, and lookups try progressively more general keys. Sets are recorded while lines are read, so
 * a set must be defined above the lines that use it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using HMG.Core.Diagnostics.LoggingV4;
using System.IO;

namespace Lannetra.Common.WebHelp
{
    public class Redirector
    {
        #region Private Properties
        private static Logger HmgLogger { get; } = LogManager.GetCurrentClassLogger();
        #endregion

        #region Construction
        public Redirector(string fileName)
        {
            _filePath = fileName;
            _fileName = Path.GetFileName(_filePath);
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// Both ref arguments change only when a redirect entry matches; the return value tells
        /// whether that happened.
        /// </summary>
        public bool Redirect(ref string chmFileName_, ref string helpId_, string matNo_)
        {
            var result = DoRedirect(ref chmFileName_, ref helpId_, matNo_);
            if (result)
            {
                HmgLogger.Info("was redirected to chm '" + chmFileName_ + "', help id '" + helpId_ + "'");
            } 
            else
            {
                HmgLogger.Trace("No redirection");
            }
            return result;
        }

        /// <summary>
        /// Lines are handled in file order and collected eagerly, so a later "$set" redefinition
        /// only affects lines below it.
        /// </summary>
        public IEnumerable<string> ReadAndExpandLines()
        {
            var lines = new List<string>();
            var cfgFileReader = new HelpConfigurationFile(false, true);
            foreach (var line in cfgFileReader.ReadAllLines(_filePath))
            {
                if (!ProcessMetaLine(line))
                {
                    lines.AddRange(ExpandLine(line));
                }
            }
            return lines;
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// Attempt 0 appends the full material number, attempt 1 only the part after its first
        /// colon, and attempt 2 none. For chm "Help.chm", material number "A:42" and normalized
        /// help id n, the keys are "help.chm@A:42;n", "help.chm@42;n" and "help.chm;n". Only the
        /// chm part is lower-cased.
        /// </summary>
        private string MakeKey(int attempt, string chmFileName, string helpId, string matNo)
        {
            StringHelpers.NormalizeIfNumericString(helpId, out var normalized);
            var key = string.Empty;
            switch (attempt)
            {
                case 0:
                    key = "@" + matNo;
                    break;
                case 1:
                    key = "@?QQ?QQ?"; // impossible US version
                    var parts = matNo.Split(':');
                    if (parts.Length >= 2)
                    {
                        key = "@" + parts[1];
                    }
                    break;
                case 2:
                    key = string.Empty;
                    break;
                default:
                    throw new InvalidOperationException("attemt parapmeter must be 0, 1, or 2");
            }

            return $"{chmFileName.ToLower()}{key};{normalized}";
        }

        private void ReadRedirectFile()
        {
            _redirectDict = new Dictionary<string, (string, string)>();
            foreach (var line in ReadAndExpandLines())
            {
                ProcessRedirectionLine(line);
            }
        }

        private IEnumerable<string> ExpandLine(string line)
        {
            if (!line.Contains("$("))
            {
                yield return line;
                yield break;
            }

            if (_rxReplacement == null)
            {
                _rxReplacement = new Regex(@"(?<setv>\$\((?<set>.+?)\))", RegexOptions.Compiled);
            }
            var m = _rxReplacement.Match(line);
            if (!m.Success)
            {
                yield return line;
                yield break;
            }
            var setv = m.Groups["setv"].Value.Trim();
            var set = m.Groups["set"].Value.Trim();
            // A placeholder naming an undefined set is logged, and the line is returned
            // unexpanded.
            if (!_parameterSets.TryGetValue(set, out var parameterSet))
            {
                HmgLogger.Error("{0}: Set '{1}' in line '{2}' already defined by previous line", _fileName, setv, line);
                yield return line;
                yield break;
            }

            // Each value of the set produces one copy of the line, with every placeholder of that
            // set replaced. Placeholders of other sets are kept by EvaluateMatch and resolved by
            // the recursive call, so a line using P = a, b and Q = x, y yields four lines.
            foreach (var replacement in parameterSet)
            {
                var newLine = _rxReplacement.Replace(line, (mm) => EvaluateMatch(mm, set, replacement));
                foreach (var el in ExpandLine(newLine))
                {
                    yield return el;
                }
            }
        }

        /// <summary>
        /// Limits one replacement pass to placeholders of a single set and returns any other
        /// placeholder text unchanged.
        /// </summary>
        private string EvaluateMatch(Match m, string set, string replacement)
        {
            if (m.Groups["set"].Value == set)
            {
                return replacement;
            }

            return m.Groups["setv"].Value;
        }

        private void ProcessRedirectionLine(string line)
        {
            var parts = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            // A redirect line must split into exactly five whitespace-separated tokens with ">" as
            // the third; any other line is logged and ignored.
            if (parts.Length != 5 || parts[2] != ">")
            {
                HmgLogger.Error("{0}: Invalid syntax: '{1}'", _fileName, line);
                return;
            }

            // a redirect with chm filename == "*" (any) and helpId !="$TOC$" 
            // can only be triggerd by helpId "quickStart". It's a deadlock and may effect any other helpId,
            // So this line seems to be an error. It's not prohibited by grammar but flaged as
            // an error here
            if (parts[0] == "*" && parts[1] != TocIdentifier)
            {
                HmgLogger.Error("{0}, line '{1}'\nRedirect for all chms ('*') only allowed for help id '$TOC$'", _fileName, line);
                return;
            }

            // File lines use attempt 2, so no material-number suffix is added. A rule for one
            // material number must therefore carry it in its chm token, e.g. "help.chm@42 T1 >
            // other.chm T9".
            var key = MakeKey(2, parts[0], parts[1], "");
            if (_redirectDict.TryGetValue(key, out var value))
            {
                // A repeated key with an identical target is accepted silently; one with a
                // different target is logged, and the first definition is kept.
                if (value.Item1 != parts[3] || value.Item2 != parts[4])
                {
                    HmgLogger.Warn("{0}: Redirect in line '{1}' already defined differently by previous line", _fileName, line);
                    return;
                }
            }
            _redirectDict[key] = (parts[3], parts[4]);
        }

        private bool ProcessMetaLine(string line)
        {
            line = line.Trim();
            if (!line.StartsWith("$"))
            {
                return false;
            }

            var m = _rxMeta.Match(line);
            if (!m.Success)
            {
                HmgLogger.Error("{0}: Syntax error in meta line '{1}'", _fileName, line);
                // Returning true even on a syntax error keeps malformed meta lines from being
                // parsed as redirect lines.
                return true;
            }
            var keyw = m.Groups["keyw"].Value;
            var symb = m.Groups["symb"].Value;
            var val = m.Groups["val"].Value;

            // Only the "set" keyword has an effect; any other keyword is consumed and ignored.
            if (string.Equals(keyw, "set", StringComparison.OrdinalIgnoreCase))
            {
                ProcessParameterMetaLine(symb, val);
            }

            return true;
        }

        private void ProcessParameterMetaLine(string symbol, string value)
        {
            // Values are trimmed, so "a, b ,c" gives a, b and c; redefining a symbol replaces its
            // earlier list.
            var set = value.Split(',').Select(s => s.Trim());

            _parameterSets[symbol] = set;
        }

        private bool DoRedirect(ref string chmFileName, ref string helpId, string matNo)
        {
            // The dictionary is built only once per instance, so later edits to the file are not
            // picked up.
            if (_redirectDict == null)
            {
                ReadRedirectFile();
            }

            var normalizedHelpId = helpId;
            if (StringHelpers.NormalizeIfNumericString(normalizedHelpId, out var normalized))
            {
                normalizedHelpId = normalized;
            }

            // try add attempts, stop with first successful redirect lookup
            for (var attempt = 0; attempt <= 2; attempt++)
            {
                // try to find configutration for actual chm, helpId and matno
                if (_redirectDict.TryGetValue(MakeKey(attempt, chmFileName, normalizedHelpId, matNo), out var value))
                {
                    // "$SAME$" as the target chm keeps the caller's chm name. The help id is
                    // always replaced by the normalization output for the target id.
                    if (value.Item1 != "$SAME$")
                    {
                        chmFileName = value.Item1;
                    }

                    StringHelpers.NormalizeIfNumericString(value.Item2, out helpId);
                    return true;
                }

                // if not found. try wildcard '*' for help id
                if (_redirectDict.TryGetValue(MakeKey(attempt, chmFileName, "*", matNo), out value))
                {
                    if (value.Item1 != "$SAME$")
                    {
                        chmFileName = value.Item1;
                    }
                    // Unlike an exact match, a wildcard help-id rule can keep the original help id
                    // by using "$SAME$".
                    if (value.Item2 != "$SAME$")
                    {
                        helpId = value.Item2;
                    }
                    return true;
                }

                // if still not found, try wildcard for chm file name and tocidentifier
                if (normalizedHelpId == TocIdentifier &&
                    _redirectDict.TryGetValue(MakeKey(attempt, "*", normalizedHelpId, matNo), out value))
                {
                    // The "*" chm rule, which ProcessRedirectionLine allows only for "$TOC$",
                    // keeps the chm name and replaces only the help id.
                    StringHelpers.NormalizeIfNumericString(value.Item2, out helpId);
                    return true;
                }
            }
            // not found
            return false;
        }

        #endregion

        #region Private data
        private enum LineTypes { Empty, RegularLine, MetadataLine}
        private readonly string _filePath;
        private readonly string _fileName;
        private const string TocIdentifier = "$TOC$";
        /// <summary>
        /// Null until the first redirect; keys are built as in MakeKey, and each value holds the
        /// target chm and target help id.
        /// </summary>
        private Dictionary<string, (string, string)> _redirectDict;
        private readonly Dictionary<string, IEnumerable<string>> _parameterSets =new Dictionary<string, IEnumerable<string>>();

        private Regex _rxReplacement;
        /// <summary>
        /// Matches "$keyword", optionally followed by a symbol and "= value", where the value is
        /// the rest of the line.
        /// </summary>
        private Regex _rxMeta = new Regex(@"^\s*\$(?<keyw>\w+)(?:\s+(?<symb>\w+)(?:\s*=\s*(?<val>.*))?)?$", RegexOptions.Compiled);
        #endregion

    }
}
