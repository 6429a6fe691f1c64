namespace Lannetra.Components.GlobalInterfaces.Update2X
{
    /// <summary>
    /// Holds the state of a single update request, from the request itself through to the page that
    /// shows its result. Text, HeadLine, HeaderTitle and NewsTitle fill the visible page. The two
    /// Requested flags, DownloadAvailable and DownloadLink decide which offers and buttons appear;
    /// when DownloadLink is empty the documented fallback is DefaultPackageUrl. NextRequest is the
    /// value to persist so the next check happens on time. NewSerialNumber is only meaningful
    /// straight after a serial is entered and should be reset to null afterwards, so a later
    /// request does not reuse it. Every member is a plain settable property with no validation.
    /// </summary>
    public class UpdateInfo
    {
        /// <summary>
        /// Head line of the request text.
        /// </summary>
        public string HeadLine { get; set; }
        /// <summary>
        /// The request text.
        /// </summary>
        public string Text { get; set; }
        /// <summary>
        /// The header title.
        /// </summary>
        public string HeaderTitle { get; set; }
        /// <summary>
        /// The title of the news section in the html page.
        /// </summary>
        public string NewsTitle { get; set; }
        /// <summary>
        /// True if update to jev was requested, false if not.
        /// </summary>
        public bool RequestedJevDataAvailable { get; set; }
        /// <summary>
        /// True if UpdateToZu is true.
        /// </summary>
        public bool RequestedZuDataAvailable { get; set; }
        /// <summary>
        /// True if a download is available aka the "Herunterladen" button shows.
        /// </summary>
        public bool DownloadAvailable { get; set; }
        /// <summary>
        /// The download link for the button. If none is set DefaultPackageUrl will be used.
        /// </summary>
        public string DownloadLink { get; set; }
        /// <summary>
        /// The actual request in string format.
        /// </summary>
        public string RequestUri { get; set; }

        /// <summary>
        /// Used to determine if the actual entry was found or not.
        /// </summary>
        public bool EntryFound { get; set; }
        /// <summary>
        /// Type of request.
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// If user enters a new serial number in the enter serial dialog we need this property to give access to that number for the auto updater. So we can grant jev version instantly. Set to null when not needed.
        /// </summary>
        public string NewSerialNumber { get; set; }
        /// <summary>
        /// String representation of options xml.
        /// </summary>
        public string OptionsXml { get; set; }
        /// <summary>
        /// Next request date. Used to persist.
        /// </summary>
        public string NextRequest { get; set; }
        /// <summary>
        /// The product name derived from the options xml or no 3 version for backwards compatibility.
        /// </summary>
        public string ProductName { get; set; }
        /// <summary>
        /// XamlParts version number.
        /// </summary>
        public string XamlVersion { get; set; }
        /// <summary>
        /// True if XamlUpdate should be called for this request, false not.
        /// </summary>
        public bool UpdateXaml { get; set; }
        /// <summary>
        /// Path to local XamlPart folder.
        /// </summary>
        public string XamlUpdatePath { get; set; }

        /// <summary>
        /// Additional condition for section news to scramble for a valid download link. Optional.
        /// </summary>
        public string AdditionalNewsCondition { get; set; }

        /// <summary>
        /// Serial type of the actual serial in the request.
        /// </summary>
        public string SerialType { get; set; }
        /// <summary>
        /// Additional news dialog if platform changes.
        /// </summary>
        public string FeedbackUrl { get; set; }
        /// <summary>
        /// Kind of downwload.
        /// </summary>
        public string DownloadType { get; set; }
    }
}
