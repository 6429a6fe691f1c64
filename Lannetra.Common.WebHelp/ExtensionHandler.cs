/*
 * Turns a HelpExtension into a concrete URL, using the URL templates in
 * HelpRedirectionsMap.V2.txt. That file is read as optional with line caching, and each line is
 * checked for a "$Extend category = "url"" entry. The first entry whose category matches, ignoring
 * case, is used. Placeholders in braces are then filled in: {smartlink} with the product's
 * smart-link text, and {0} to {9} with the extension's parameters. An unknown placeholder or a
 * missing parameter makes the result null.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using HMG.Core.Diagnostics.LoggingV4;

namespace Lannetra.Common.WebHelp
{
    internal class ExtensionHandler
    {
        private static readonly string _filePath = "HelpRedirectionsMap.V2.txt";
        private static Logger HmgLogger { get; } = LogManager.GetCurrentClassLogger();

        public string GetUrlFromExtension(HelpExtension extension)
        {
            var extensionLines = new HelpConfigurationFile(isFileMandatory: false, cacheLines: true)
                .ReadAllLines(_filePath)
                .Select(line => FindExtensionLine(extension.Category.ToLowerInvariant(), line));
            var extensionLine = extensionLines.FirstOrDefault(url => url != null);
            if (extensionLine != null)
            {
                // The captured url group still carries its surrounding double quotes.
                var url = extensionLine.Trim('"');
                // With Parameters ["a"], the template "p/{0}/x.htm" becomes "p/a/x.htm". "{1}"
                // finds no element, and a two-digit token such as "{10}" falls to default. Both
                // become "\0", which the next check rejects.
                url = Regex.Replace(url, @"\{(\w+)\}", match =>
                {
                    var token = match.Groups[1].Value;
                    switch (token.ToLower())
                    {
                        case "smartlink":
                            return StaticConfiguration.ProductInfoProvider.GetSmartLinkText() ?? String.Empty;
                        case "0":
                        case "1":
                        case "2":
                        case "3":
                        case "4":
                        case "5":
                        case "6":
                        case "7":
                        case "8":
                        case "9":
                            return extension.Parameters.ElementAtOrDefault(Int32.Parse(token)) ?? "\0";
                        default:
                            return "\0";
                    }
                });
                if (url.Contains('\0'))  // "\0" is an (invalid) Escape sequence. We use (and check) it for a missing parameter.
                {
                    HmgLogger.Warn("{0}: Unknown placeholder in the url template or not enough parameters.", _filePath, extensionLine);
                    return null;
                }
                HmgLogger.Info("Extension url pattern {0} resolves to {1}", extensionLine, url);
                return url;
            }
            HmgLogger.Warn("{0}: No URL template found for extension category '{1}'", _filePath, extension.Category);
            return null;
        }

        private string FindExtensionLine(string extensionKeyword, string line)
        {
            // Lines of any other kind are ignored silently, because most lines of this file aren't
            // extension entries.
            if (!line.StartsWith("$Extend"))
            {
                return null;
            }
            // For "$Extend Wiki = "pages/{0}.htm"", cat is "Wiki" and url is the quoted text. The
            // pattern isn't anchored, so \w+ matches "Extend" after the "$".
            var rx = new Regex(@"\w+\s+(?<cat>\w+)\s*(?:=\s*)(?<url>"".*?"")");
            if (!rx.IsMatch(line))
            {
                HmgLogger.Warn("{0}: Invalid line format in line: '{1}'", _filePath, line);
                return null;
            }
            var matches = rx.Match(line);
            var category = matches.Groups["cat"].Value.ToLowerInvariant();
            if (category != extensionKeyword)
            {
                return null;
            }
            // Backslashes become forward slashes, so Windows-style paths in a template act as URL
            // separators.
            var extensionPattern = matches.Groups["url"].Value.Replace("\\", "/");
            HmgLogger.Info("{0}: Found url pattern for category '{2}': '{1}'", _filePath, extensionPattern, category);
            return extensionPattern;
        }
    }
}
