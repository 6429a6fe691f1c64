using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("WebHelpUnitTest")]
namespace Lannetra.Common.WebHelp
{
    /// <summary>
    /// Reader of configuration files for WebHelp, like Map.h and AliasChm.h
    /// Can be provided with a caching mechanism:
    /// For files:
    ///    - "~fallbacks/{TopfName}.fallbacks.txt"
    ///    - "HelpRedirectionsMap.V2.txt"
    /// </summary>
    internal class HelpConfigurationFile
    {
        private readonly bool _isFileMandatory;
        private bool _cacheLines;
        /// <summary>
        /// Static and keyed by path, so all instances share it until PurgeCaches clears it.
        /// </summary>
        private static readonly Dictionary<string, List<string>> _caches = new Dictionary<string, List<string>>();

        /// <summary>
        /// Various WebHelp configuration files are stored under well known relative path inside Web repository,
        /// optionally cached line by line
        /// </summary>
        /// <param name="isFileMandatory">if a configuration file must be present on Web server.
        /// With registry entries ~HKCU\Software\Tallatix\UI\WebHelp, ~HKLM\Software\Tallatix\UI\WebHelp
        /// the config files may be redirected to local file system</param>
        /// <param name="cacheLines">cache lines read, from the same path, for optional re-read</param>
        public HelpConfigurationFile(bool isFileMandatory, bool cacheLines = false)
        {
            _isFileMandatory = isFileMandatory;
            _cacheLines = cacheLines;
        }

        internal static void PurgeCaches()
        {
            _caches.Clear();
        }

        /// <summary>
        /// Yields trimmed lines with everything from the first "//" removed. Lines left empty are
        /// dropped.
        /// </summary>
        public IEnumerable<string> ReadAllLines(string url)
        {
            if (_cacheLines)
            {
                // An empty list counts as not cached. The file is read again until a complete read
                // has stored at least one line.
                CreateCache(url);
                var cachedLines = GetCachedLines(url);
                if (cachedLines != null)
                {
                    foreach (var cachedLine in cachedLines)
                    {
                        yield return cachedLine;
                    }
                    yield break;
                }
            }
            var downloadableFile = new DownloadableFile(_isFileMandatory);
            var readLines = new List<string>();
            foreach (var pline in downloadableFile.ReadAllLines(url))
            {
                var trimmed = pline.Trim();
                var commentStart = trimmed.IndexOf("//");
                if (commentStart >= 0)
                {
                    trimmed = trimmed.Substring(0, commentStart);
                }
                if (!String.IsNullOrEmpty(trimmed))
                {
                    if (_cacheLines)
                    {
                        readLines.Add(trimmed);
                    }
                    yield return trimmed;
                }
            }
            // The lines are stored only when enumeration runs to the end. A consumer that stops
            // early leaves the entry empty.
            if (_cacheLines)
            {
                _caches[url] = readLines;
            }
        }

        private void CreateCache(string url)
        {
            if (_caches.ContainsKey(url))
            {
                return;
            }
            _caches[url] = new List<string>();
        }

        private IEnumerable<string> GetCachedLines(string url)
        {
            var ok = _caches.TryGetValue(url, out var lines);
            if (ok && lines.Any())
            {
                return lines;
            }
            return null;
        }
    }
}
