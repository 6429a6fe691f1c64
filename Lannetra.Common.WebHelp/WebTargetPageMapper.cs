using System;
using HMG.Core.Diagnostics.LoggingV4;
using static Lannetra.Common.WebHelp.HelpCaller;

namespace Lannetra.Common.WebHelp
{
    /// <summary>
    /// Maps a help call to the URL of a web help page: the folder from WebFolderMapper, the page
    /// from the folder's Map.h and AliasChm.h, else a "$Extend" URL, the folder's fallback or the
    /// last resort URL.
    /// </summary>
    internal class WebTargetPageMapper
    {
        private static Logger HmgLogger { get; } = LogManager.GetCurrentClassLogger();

        public static IProductInfoProvider ProductInfoProvider { get; set; }

        public (string targetPageUrl, HelpTargetLocation helpTargetLocation, HelpTargetLocationType locationType) GetTargetPageByHtmlFileName(string chmFileName, string htmlFileName)
        {
            var folder = new WebFolderMapper().MapChmToWebFolder(ref chmFileName, ref htmlFileName, ProductInfoProvider);
            if (folder.IsLocalHelp)
            {
                return (folder.HelpFilesUrl, HelpTargetLocation.Local, HelpTargetLocationType.Undefined);
            }
            return (GetPageUrl(folder, htmlFileName), HelpTargetLocation.Web, HelpTargetLocationType.Regular);
        }

        public (string targetPageUrl, HelpTargetLocation helpTargetLocation, HelpTargetLocationType locationType) GetTargetPageByHelpIndex(string chmFileName, string helpId)
        {
            var folder = new WebFolderMapper().MapChmToWebFolder(ref chmFileName, ref helpId, ProductInfoProvider);
            if (folder.IsLocalHelp)
            {
                return (folder.HelpFilesUrl, HelpTargetLocation.Local, HelpTargetLocationType.Undefined);
            }
            if (helpId == "$TOC$")
            {
                return (GetPageUrl(folder, StaticConfiguration.DefaultPageName), HelpTargetLocation.Web, HelpTargetLocationType.Regular);
            }

            var helpFolder = HelpFolderProvider.GetHelpFolderInfo(folder.ProjectName);
            if (helpFolder.MapHTable.HelpIdToExtensionMap.TryGetValue(helpId, out var extension))
            {
                var extensionUrl = new ExtensionHandler().GetUrlFromExtension(extension);
                if (extensionUrl != null)
                {
                    return (extensionUrl, HelpTargetLocation.Web, HelpTargetLocationType.Extension);
                }
            }

            if (helpFolder.MapHTable.HelpIdToSymbolMap.TryGetValue(helpId, out var symbol)
                && helpFolder.AliasHTable.SymbolToTargetPageMap.TryGetValue(symbol, out var page))
            {
                return (GetPageUrl(folder, page), HelpTargetLocation.Web, HelpTargetLocationType.Regular);
            }
            HmgLogger.Warn("No page for help id '{0}' in topf '{1}'", helpId, folder.ProjectName);

            if (new FallbackFinder().FindFallback(helpFolder, chmFileName, helpId, out var fallbackSymbol)
                && helpFolder.AliasHTable.SymbolToTargetPageMap.TryGetValue(fallbackSymbol, out page))
            {
                return (GetPageUrl(folder, page), HelpTargetLocation.Web, HelpTargetLocationType.Fallback);
            }

            HmgLogger.Error("No fallback page for help id '{0}', using last resort url", helpId);
            return (StaticConfiguration.FallbackLastResortUrl, HelpTargetLocation.Web, HelpTargetLocationType.LastResort);
        }

        private static string GetPageUrl(TargetFolderInfo folder, string page)
        {
            return new Uri(Helpers.NormalizeUri(new Uri(folder.HelpFilesUrl)), page).ToString();
        }
    }
}
