/*
 * Plain data carrier with public auto-properties and no logic; bools default to false and strings
 * to null until a caller sets them, so readers must handle unset values. Dates and versions, such
 * as NextRequestDate and XamlVersion, are held as strings.
 */
namespace Lannetra.Components.GlobalInterfaces.Update2X
{
    public class UpdateAvailableInfo
    {
        public bool JevAvailable { get; set; }
        public bool ZuAvailable { get; set; }
        public string ReplaceText { get; set; }
        public string NextRequestDate { get; set; }
        public string HeaderTitle { get; set; }
        public string ProductName { get; set; }
        public string UrlBuyUpdate { get; set; }
        public string XamlVersion { get; set; }
        public bool UpdateXaml { get; set; }
        public string XamlUpdatePath { get; set; }

        public bool JevExpired { get; set; }

        public bool CostumerIdRequestEnabled { get; set; }
        public string CostumerIDRequestInfoText { get; set; }
        public string SerialType { get; set; }
        public string FeedbackUrl { get; set; }
    }
}
