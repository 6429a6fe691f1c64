/*
 * Loads a whitespace-separated text file into two lookup tables keyed by each line's first token:
 * column 1 holds the second token and column 2 the third. Loading is lazy and happens on the first
 * lookup. It is repeated whenever the shared static generation counter no longer matches the
 * generation recorded at this instance's last load, so changing that counter makes every instance
 * re-read its file. Lower-casing of keys and values is fixed at construction and applied when
 * loading; key lower-casing is also applied when looking up.
 */
using System;
using System.Collections.Generic;

using HMG.Core.Diagnostics.LoggingV4;

namespace Lannetra.Common.WebHelp
{
    internal class MappingTable
    {
        #region Private Properties
        private static Logger HmgLogger { get; } = LogManager.GetCurrentClassLogger();
        private Dictionary<string, string> Column1Map { get; set; }
        private Dictionary<string, string> Column2Map { get; set; }
        #endregion

        #region Internal Properties
        /// <summary>
        /// Shared by all instances; each instance compares it with its own copy, so any change
        /// triggers a reload on that instance's next lookup.
        /// </summary>
        public static int SourceSettingGeneration { get; set; } = 0;
        #endregion

        #region Private data
        private readonly string _fileName;
        private bool _toLowerKey;
        private bool _toLowerColumn1;
        private bool _toLowerColumn2;
        private int _sourceSettingGeneration;
        #endregion

        #region Construction
        public MappingTable(string fileName, bool toLowerKey, bool toLowerColumn1, bool toLowerColumn2)
        {
            _fileName = fileName;
            _toLowerKey = toLowerKey;
            _toLowerColumn1 = toLowerColumn1;
            _toLowerColumn2 = toLowerColumn2;
        }

        #endregion

        #region Public Methods
        public bool TryGetValue(int column, string key, out string value)
        {
            if (Column1Map == null || SourceSettingGeneration != _sourceSettingGeneration)
            {
                ReadMap();
                _sourceSettingGeneration = SourceSettingGeneration;
            }

            Dictionary<string, string> map;
            switch (column)
            {
                case 1:
                    map = Column1Map;
                    break;
                case 2:
                    map = Column2Map;
                    break;
                default:
                    throw new InvalidOperationException("column");
            }

            // The key is lowered the same way stored keys were during loading. Only lines with
            // three or more tokens fill column 2, so a key found in column 1 may still be missing
            // there.
            var k = _toLowerKey ? key.ToLower() : key;
            return map.TryGetValue(k, out value);
        }

        /// <summary>
        /// Versucht es mehrere Templates aus <c>key</c>zu erzeugen
        /// </summary>
        /// <param name="extensionSeparator">Trennzeichen für Template-Aufbau</param>
        internal bool TryGetValueWithFallback(int column, string key, char extensionSeparator, out string value)
        {
            // Everything from the first ".chm" (any case) onward is dropped. ".chm" is then
            // re-appended on each try while trailing separator-delimited segments are cut one at a
            // time: with '_', "abc_de_f.chm" tries "abc_de_f.chm", "abc_de.chm" and "abc.chm",
            // then returns false.
            var pos = key.IndexOf(".chm", StringComparison.InvariantCultureIgnoreCase);
            if (pos >= 0)
            {
                key = key.Substring(0, pos);
            }

            while (true)
            {
                if (TryGetValue(column, key + ".chm", out value))
                {
                    return true;
                }

                pos = key.LastIndexOf(extensionSeparator);
                if (pos < 0)
                {
                    return false;
                }

                key = key.Substring(0, pos);
            }
        }

        #endregion

        #region Private Methods

        private void ReadMap()
        {
            // Fresh maps replace the old ones before reading, so entries removed from the file
            // disappear after a reload.
            Column1Map = new Dictionary<string, string>();
            Column2Map = new Dictionary<string, string>();
            try
            {
                // ReSharper disable once RedundantAssignment
                var lineNo = 0;
                var cfgFileReader = new HelpConfigurationFile(true, false);
                foreach (var line in cfgFileReader.ReadAllLines(_fileName))
                {
                    lineNo++;
                    var parts = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                    var key = _toLowerKey ? parts[0].ToLower() : parts[0];
                    switch (parts.Length)
                    {
                        case 0:
                        case 1:
                            HmgLogger.Warn("Invalid line format in file '{0}', line '{1}'", _fileName, line);
                            continue;
                        case 2:
                            break;
                        default:
                            // Tokens beyond the third are ignored, and a repeated key overwrites
                            // the values stored for the earlier line.
                            Column2Map[key] = _toLowerColumn2 ? parts[2].ToLower() : parts[2];
                            break;
                    }
                    Column1Map[key] = _toLowerColumn1 ? parts[1].ToLower() : parts[1];
                }
            }
            catch
            {
                // Nulling both maps before rethrowing makes the next TryGetValue attempt a full
                // reload instead of using a half-filled table.
                Column1Map = null;
                Column2Map = null;
                throw;
            }
        }
        #endregion
    }
}
