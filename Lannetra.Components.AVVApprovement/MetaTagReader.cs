/*
 * Parses an HTML page once and reads contract settings from meta elements that carry a given
 * attribute, such as <meta LxApprovalId="...">. The Id is checked against a small character set,
 * and the contract path is resolved against the page URI. Re-approval messages fall back through
 * one another to built-in German text. The required-from date can be replaced by a per-user
 * registry value.
 */
using System;
using System.Linq;
using HtmlAgilityPack;
using Microsoft.Win32;

namespace Lannetra.Components.AVVApprovement
{
    /// <summary>
    /// Searches all meta tags in a html string for the configured name attributes.
    /// </summary>    
    internal class MetaTagReader
    {
        private const string ApprovalMetaTagName = "LxApprovalId";
        private const string ServiceNameMetaTagName = "LxServiceName";
        private const string ContractPathMetaTagName = "LxDocumentName";
        private const string RequiredFromDateMetaTagName = "LxRequiredFromDate";
        private const string ReApprovalOneStepMetaTagName = "ReApprovalMessageOneStep";
        private const string ReApprovalMultipleStepsMetaTagName = "ReApprovalMessageMultipleSteps";
        public const string DefaultReApprovalMessageText = "Der Auftragsverarbeitungs-Vertrag für diesen Service hat " +
                                                           "sich geändert.\nWir benötigen daher Ihre erneute " +
                                                           "Zustimmung zu dem Vertrag.";

        private HtmlDocument HtmlDoc { get; }
        private Uri BaseUri { get; }

        public MetaTagReader(Uri baseUri, string htmlText)
        {
            BaseUri = baseUri;
            HtmlDoc = new HtmlDocument();
            HtmlDoc.LoadHtml(htmlText);
        }

        /// <summary>
        /// A missing tag gives null without validation. A present value with any other character
        /// throws.
        /// </summary>
        public string GetAvvId()
        {
            var avvId = GetMetaTagValue(ApprovalMetaTagName);

            if (avvId != null)
            {
                ValidateMetaTagValue(avvId);
            }

            return avvId;
        }

        public string GetAvvName()
        {
            return GetMetaTagValue(ServiceNameMetaTagName);
        }

        public string GetContractPath()
        {
            var path = GetMetaTagValue(ContractPathMetaTagName);
            return new Uri(BaseUri, path).AbsoluteUri;
        }

        /// <summary>
        /// The fallback runs from the one-step tag to the multiple-steps tag to
        /// DefaultReApprovalMessageText. The chosen text is HTML-decoded, so "&amp;uuml;" becomes
        /// "ü".
        /// </summary>
        public string GetReApprovalMessageOneStep()
        {
            var messages = GetMetaTagValue(ReApprovalOneStepMetaTagName);
            if (messages == null) // fallback to the multiple steps message
            {
                return GetReApprovalMessageMultipleSteps();
            }
            return System.Web.HttpUtility.HtmlDecode(messages);
        }

        public string GetReApprovalMessageMultipleSteps()
        {
            var messages = GetMetaTagValue(ReApprovalMultipleStepsMetaTagName);
            var message = messages ?? DefaultReApprovalMessageText;
            return System.Web.HttpUtility.HtmlDecode(message);
        }

        /// <summary>
        /// A registry value, when present, replaces the page date even if it fails to parse. A
        /// missing or unparseable date gives DateTime.MinValue, which the approval check never sees
        /// as in the future. Parsing uses the current culture.
        /// </summary>
        public DateTime GetRequiredFromDate()
        {
            var dateString = GetMetaTagValue(RequiredFromDateMetaTagName);

            var requiredFromDateOverride = Registry.GetValue(@"HKEY_CURRENT_USER\SOFTWARE\Tallatix\AVVApprovement", "AvvRequiredFromDateOverride", null)?.ToString();
            if (requiredFromDateOverride != null)
            {
                dateString = requiredFromDateOverride;
            }

            DateTime result;

            if (dateString != null && DateTime.TryParse(dateString, out result))
            {
                return result;
            }
            else
            {
                return DateTime.MinValue;
            }
        }

        private string GetMetaTagValue(string attributeName)
        {
            // Takes the first meta element that has the attribute, whatever its value. SelectNodes
            // returns null when there are no meta elements, and ?. turns that into a null result.
            var metaTag = HtmlDoc.DocumentNode.SelectNodes("//meta")?.FirstOrDefault(tag => tag.Attributes[attributeName] != null);

            return metaTag?.Attributes[attributeName].Value;
        }

        private void ValidateMetaTagValue(string metaTagValue)
        {
            var allowedChars = "-/_$!()";

            // Accepts letters and digits in any script, plus -/_$!(). "Avv/Version3" passes, "Avv
            // Version3" fails on the space, and an empty string passes.
            var valid = metaTagValue.All(c => Char.IsLetterOrDigit(c) || allowedChars.Contains(c));
            if (!valid)
            {
                throw new InvalidOperationException("Unzulässiges Zeichen in meta tag: " + metaTagValue);
            }
        }
    }
}
