using System;
using System.IO;
using System.Threading;
using System.Net.Http;
using System.Text.RegularExpressions;
using HtmlAgilityPack;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using Lannetra.Components.AVVApprovement.Model;
using Lannetra.Components.AVVApprovement.Views;

namespace Lannetra.Components.AVVApprovement
{    
    /// <summary>
    /// Legacy COM interface; kept separate so existing callers bound to it keep their vtable
    /// layout.
    /// </summary>
    internal interface IAVVApprovement
    {
        void PushUrl(string url);

        /// <returns>TRUE wenn die Vereinbarung bereits angenommen wurde.</returns>
        /// <remarks>Ruft <see cref="SetApproval"/> auf wenn der Benutzer den Haken bei der Annahme setzt.</remarks>
        bool RequestApproval();

        [Obsolete("use GetApprovalState2")]
        bool CheckApproval();        

        void DeleteApproval();

        bool SetApproval();
    }    
    /// <summary>
    /// Default COM interface; order of members defines the vtable, so append new members only at
    /// the end.
    /// </summary>
    internal interface IAVVApprovement2
    {        
        void PushUrl(string url);
        bool RequestApproval();
        [Obsolete("use GetApprovalState2")]
        bool CheckApproval();
        void DeleteApproval();
        bool SetApproval();
        ApprovalStates GetApprovalState();
        ApprovalStates GetApprovalState2();
        void ShowCurrentAvvContract();
    }

    /// <summary>
    /// The Guid and ProgId identify this class to COM clients; changing them breaks registered
    /// consumers.
    /// </summary>
    [ComVisible(true), Guid("42A38432-925B-4D2A-95B4-F6C42583ABA6"), ProgId("Tallatix.Components.AVVApprovement"), ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IAVVApprovement2))]
    public class AVVApprovement : IAVVApprovement, IAVVApprovement2
    {
        /// <summary>
        /// Explicit implementations only forward to the public methods so both interfaces share one
        /// behaviour.
        /// </summary>
        void IAVVApprovement.PushUrl(string url)
        {
            this.PushUrl(url);
        }

        bool IAVVApprovement.RequestApproval()
        {
            return this.RequestApproval();
        }

        bool IAVVApprovement.CheckApproval()
        {
            return this.CheckApproval();
        }

        void IAVVApprovement.DeleteApproval()
        {
            this.DeleteApproval();
        }

        bool IAVVApprovement.SetApproval()
        {
            return this.SetApproval();
        }

        void IAVVApprovement2.PushUrl(string url)
        {
            this.PushUrl(url);
        }

        bool IAVVApprovement2.RequestApproval()
        {
            return this.RequestApproval();
        }

        bool IAVVApprovement2.CheckApproval()
        {
            return this.CheckApproval();
        }

        void IAVVApprovement2.DeleteApproval()
        {
            this.DeleteApproval();
        }

        bool IAVVApprovement2.SetApproval()
        {
            return this.SetApproval();
        }

        ApprovalStates IAVVApprovement2.GetApprovalState()
        {
            return this.GetApprovalState();
        }

        ApprovalStates IAVVApprovement2.GetApprovalState2()
        {
            return this.GetApprovalState2();
        }

        void IAVVApprovement2.ShowCurrentAvvContract()
        {
            this.ShowCurrentAvvContract();
        }

        public string UserName { get; set; }

        private ApprovementPersistence ApprovementPersistence { get; set; }

        const string ApprovementStateFileName = "avv_approvements.xml";

        public string DataPath { get; set; }
        public string ProductName { get; set; }

        /// <summary>
        /// Static, so the cache is shared by all instances and survives across instances within the
        /// process.
        /// </summary>
        private static HtmlPageCache _pageCache = new HtmlPageCache();

        static bool _useUi2Design = true;

        private Uri _uri;

        /// <summary>
        /// Ändert die Service-Version (in der Url).
        /// Wird dies auf true gesetzt, so werden Url so umbeschrieben dass sie "_UI2.html" benutzen ("xyz.html" -> "xyz_UI2.html").
        /// </summary>
        public static bool UseUi2Design
        {
            get { return _useUi2Design; }
            set
            {
                // Cached pages were stored under the old URL form, so switching design clears the
                // cache before the flag changes.
                if (_useUi2Design != value)
                {
                    _pageCache?.Clear();

                    _useUi2Design = value;
                }
            }
        }
        internal Uri Uri
        {
            get { return _uri; }
            // Every assigned URI passes through the registry override before it is stored.
            private set { _uri = OverrideUri(value); }
        }

        public AVVApprovement()
        {
            this.UserName = ContextHelp.GetUsername();
        }

        public AVVApprovement(string url) :
            this()
        {
            this.Init(url);
        }

        /// <summary>
        /// Does not chain to the parameterless constructor, so the username is not read via
        /// ContextHelp here.
        /// </summary>
        public AVVApprovement(string url, string userName)
        {
            this.UserName = userName;
            this.Init(url);
        }

        /// <summary>
        /// Registry value "UrlOverride" either holds "old&gt;new" for a plain text replace, or a
        /// format string with one placeholder receiving the URI.
        /// </summary>
        public Uri OverrideUri(Uri uri)
        {
            using (var avvKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Tallatix\AVVApprovement"))
            {
                if (avvKey == null)
                {
                    return uri;
                }

                var urlOverride = avvKey.GetValue("UrlOverride") as string;
                if (urlOverride != null)
                {
                    // Limit of 2 keeps any further '>' inside the replacement text.
                    var urlParts = urlOverride.Split(new[] { '>' }, 2);
                    if (urlParts.Length > 1)
                    {
                        return new Uri(uri.ToString().Replace(urlParts[0], urlParts[1]));
                    }

                    // Assume string with a single placeholder and apply format:
                    return new Uri(string.Format(urlOverride, uri));
                }
            }
            return uri;
        }

        public void PushUrl(string url)
        {
            Init(url);
        }

        private void Init(string url)
        {
            // URLs already ending in "_UI<digit>.html" are left as they are, so "a_UI2.html" is
            // never turned into "a_UI2_UI2.html".
            if (UseUi2Design && !Regex.IsMatch(url, "_UI\\d\\.html?$", RegexOptions.IgnoreCase))
            {
                // The dot is unescaped, so any character before "htm" or "html" at the end
                // matches; "a.htm" becomes "a_UI2.html".
                url = Regex.Replace(url, @".html?$", "_UI2.html");
            }

            // Forces HTTPS for every URL, including ones given as plain HTTP.
            url = url.Replace("http://", "https://");

            Uri = new Uri(url);
            // The page and contract of a former URI are read again from the new one.
            _downloadedHtmlText = null;

            // Persistence depends on DataPath and ProductName, so those must be set before Init or
            // PushUrl to take effect.
            this.ApprovementPersistence = GetApprovementPersistence();
        }

        string _downloadedHtmlText;
        /// <summary>
        /// Reading this property triggers the download on first access.
        /// </summary>
        internal string DownloadedHtmlText
        {
            get
            {
                DownloadPage();
                return _downloadedHtmlText;
            }
            private set { _downloadedHtmlText = value; }
        }

        Contract _contract;

        /// <summary>
        /// Like DownloadedHtmlText, reading this triggers the download; it holds the contract
        /// parsed from the page.
        /// </summary>
        private Contract Contract
        {
            get
            {
                DownloadPage();
                return _contract;
            }
            set { _contract = value; }
        }

        public string ReApprovalMessageOneStep { get; private set; }
        public string ReApprovalMessageMultipleSteps { get; private set; }

        private void DownloadPage()
        {
            try
            {
                // Once downloaded, the page and contract stay fixed until PushUrl sets a new URI.
                if (_downloadedHtmlText != null)
                {
                    return;
                }

                var url = this.Uri.ToString();

                var pageText = _pageCache.GetCachedPage(url);

                if (pageText == null)
                {
                    // Download, UTF-8 decoding and base tag rewrite happen once per URL; later
                    // instances reuse the cached text for up to a day.
                    var bytes = DownloadFromServerWithTimeout(url);
                    pageText = System.Text.Encoding.UTF8.GetString(bytes);
                    pageText = SetBaseTag(url, pageText);
                    _pageCache.CachePage(url, pageText);
                }

                DownloadedHtmlText = pageText;

                // Relative contract paths are resolved against Uri, not against the base tag.
                var metaReader = new MetaTagReader(Uri, pageText);

                Contract = new Contract
                {
                    Id = metaReader.GetAvvId(),
                    DisplayName = metaReader.GetAvvName(),
                    ContractPath = metaReader.GetContractPath(),
                    RequiredFrom = metaReader.GetRequiredFromDate(),
                };

                ReApprovalMessageOneStep = metaReader.GetReApprovalMessageOneStep();
                ReApprovalMessageMultipleSteps = metaReader.GetReApprovalMessageMultipleSteps();
            }
            catch (AggregateException e)
            {
                throw new IOException("Beim Laden der Webseite ist einTimeout aufgetreten. Internetverbindung vorhanden? Gültige URL angegeben?" + e.Message, e);
            }
            catch (Exception e)
            {
                throw new InvalidOperationException("Beim Laden der Webseite ist ein allgemeiner Fehler aufgetreten. " + e.Message, e);
            }
        }

        private ApprovementPersistence GetApprovementPersistence()
        {
            var dataPath = GetDataPath();
            // Without a data path approvals go to the registry only; with one they go to the file,
            // with the registry as fallback for reads.
            if (dataPath != null)
            {
                return new ApprovementPersistence(GetPersistenceFilePath(dataPath));
            }

            return new ApprovementPersistence();
        }

        private string GetDataPath()
        {
            // An explicit DataPath wins over the product lookup from ContextHelp and the registry.
            if (DataPath != null) return DataPath;
            var productName = ProductName ?? ContextHelp.GetProductName();
            if (productName == null)
            {
                return null;
            }

            return DataPathHelper.GetDataPath(productName);
        }

        public static string GetPersistenceFilePath(string dataPath)
        {
            return Path.Combine(dataPath, ApprovementStateFileName);
        }

        /// <returns>
        /// true:       die Person ist dazu veranlasst die AVV anzunehmen,
        /// false:      die AVV wurde noch nicht angenommen aber die Person hat den kompletten Ablehnungsdialog durchlaufen.
        /// undefined:  es handelt sich um eine andere Anzeige oder ein unvollständiger Dialogablauf (keine Aussage möglich).
        /// </returns>
        public bool RequestApproval()
        {
            ReApprovalModes mode;
            // Approved and not-yet-required count as accepted without a dialog; the other states
            // choose the wording of the dialog.
            switch (GetApprovalState2())
            {
                case ApprovalStates.NotRequiredYet:
                    return true;
                case ApprovalStates.Approved:
                    return true;
                case ApprovalStates.NotApproved:
                    mode = ReApprovalModes.NoReApproval;
                    break;
                case ApprovalStates.ApprovedOneVersionBack:
                    mode = ReApprovalModes.ReApprovalOneVersion;
                    break;
                case ApprovalStates.ApprovedMultipleVersionsBack:
                    mode = ReApprovalModes.ReApprovalMultipleVersions;
                    break;
                default:
                    return false;
            }
            // ShowDialog returns a nullable bool, so a closed or cancelled dialog yields false.
            return new ApprovalDialog(this, mode).ShowDialog() == true;
        }

        /// <summary>
        /// Marks the AVV of the current user as approved.
        /// </summary>
        public bool SetApproval()
        {
            // Returns true only when it was already approved; after writing a new approval it
            // returns false.
            var isApproved = CheckApproval();

            if (isApproved)
            {
                return true;
            }

            // Writes a new entry with the current timestamp for the contract Id of the downloaded
            // page.
            ApprovementPersistence.SetApprovementValue(Contract, UserName);

            return false;
        }

        /// <summary>
        /// Checks if the AVV of the current user has already been marked as approved.
        /// </summary>
        public bool CheckApproval()
        {
            var state = GetApprovalState();

            // Uses the reduced state, so an approval of an older version counts as not approved.
            return state == ApprovalStates.Approved || state == ApprovalStates.NotRequiredYet;
        }

        public void ShowCurrentAvvContract()
        {
            var contractUrl = default(string);
            try
            {
                // Any failure, including a download error or a missing ContractPath, ends in the
                // warning box instead of an exception.
                DownloadPage();
                contractUrl = Contract.ContractPath;
                System.Diagnostics.Process.Start(contractUrl);
            }
            catch
            {
                // contractUrl is only set once the download succeeded, so the message names the
                // URL only in that case.
                var text = (contractUrl != null) ? "'" + contractUrl + "'\n" : "";
                System.Windows.Forms.MessageBox.Show("Vertrag " + text + "kann nicht angezeigt werden.\nVersuchen Sie es später noch einmal.", "AVV-Vertrag", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
            }
        }

        /// <returns>the approval state based on the persisted value only. Use <see cref="GetApprovalState2"/> instead.</returns>
        public ApprovalStates GetApprovalState()
        {
            return GetApprovalState(Contract);
        }

        /// <returns>the approval state based on the persisted value only.</returns>
        private ApprovalStates GetApprovalState(Contract contract)
        {
            // Folds the "older version approved" states into NotApproved for callers expecting the
            // original set of states.
            var extendedState = GetApprovalState2(contract);

            switch (extendedState)
            {
                case ApprovalStates.ApprovedOneVersionBack:
                case ApprovalStates.ApprovedMultipleVersionsBack:
                    return ApprovalStates.NotApproved;
                default:
                    return extendedState;
            }
        }

        /// <returns>An ApprovalStates which makes a statement on whether the contract is approved, approved but one contract version behind or not approved.</returns>
        public ApprovalStates GetApprovalState2()
        {
            return GetApprovalState2(Contract);
        }

        /// <returns>An ApprovalStates which makes a statement on whether the contract is approved, approved but one contract version behind or not approved.</returns>
        private ApprovalStates GetApprovalState2(Contract contract)
        {
            // Date only, without time, unless overridden by the registry for tests.
            var now = GetOverrideableDateTime();
            // RequiredFrom is DateTime.MinValue when the tag is missing or unparsable, so such a
            // contract is always due.
            if (contract.RequiredFrom > now)
            {
                return ApprovalStates.NotRequiredYet;
            }

            string approvementValue = null;
            if (contract.Id != null)
            {
                approvementValue = ApprovementPersistence.GetApprovementValue(contract.Id);
            }

            if (approvementValue == null || approvementValue == "")
            {
                return ApprovalStates.NotApproved;
            }

            // "<n>" is the marker from ApprovementPersistence for an approval found n versions
            // back; "<1" means one step, anything else counts as several.
            if (approvementValue.StartsWith("<"))
            {
                if (approvementValue[1] == '1')
                {
                    return ApprovalStates.ApprovedOneVersionBack;
                }

                return ApprovalStates.ApprovedMultipleVersionsBack;
            }

            return ApprovalStates.Approved;
        }

        /// <remarks>
        /// This location in the registry (HKLM\SOFTWARE\Tallatix\OverrideDateTimeNow) can be used in acceptance tests to let the date-dependent application
        /// think it is running at a date before the change date of the contract. HKCU\SOFTWare\Tallatix is avoided because the registry may already contain
        /// the production data at a client.
        /// </remarks>
        private DateTime GetOverrideableDateTime()
        {
            // Read from HKLM rather than HKCU so test overrides never mix with per-user production
            // data.
            string dateTimeStr = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Tallatix", "OverrideDateTimeNow", null)?.ToString();
            DateTime dateTime;
            if (dateTimeStr != null && DateTime.TryParse(dateTimeStr, out dateTime))
            {
                return dateTime;
            }
            return DateTime.Now.Date;
        }

        public void DeleteApproval()
        {
            ApprovementPersistence.DeleteApprovementValue(Contract.Id);
        }

        internal string GetDialogTitle()
        {
            var doc = new HtmlDocument();
            doc.LoadHtml(DownloadedHtmlText);

            var node = doc.DocumentNode.SelectSingleNode("//title");

            return node?.InnerText;
        }

        /// <summary>
        /// Sets relative url with base tag.
        /// </summary>
        /// <param name="url">the complete url of the current html page</param>
        /// <param name="htmlText">the html content with meta tags</param>
        /// <returns>the html content with meta tags and new relative urls</returns>
        private string SetBaseTag(string url, string htmlText)
        {
            var doc = new HtmlDocument();
            doc.LoadHtml(htmlText);
            // Assumes the page has an /html/head element when no base tag exists.
            var head = doc.DocumentNode.SelectSingleNode("/html/head");
            var baseNode = doc.DocumentNode.SelectSingleNode("//base");

            // An existing base tag is reused and its href overwritten; the new one is put first in
            // head so it applies to all later relative URLs.
            if (baseNode == null)
            {
                baseNode = doc.CreateElement("base");
                head.PrependChild(baseNode);
            }

            url = url.TrimEnd('/');
            var baseUrl = url.Substring(0, url.LastIndexOf('/') + 1);
            baseNode.SetAttributeValue("href", baseUrl);

            return doc.DocumentNode.InnerHtml;
        }

        private byte[] DownloadFromServerWithTimeout(string url)
        {
            // A new client per call; the 12 second timeout covers the whole request.
            var client = new HttpClient
            {
                Timeout = TimeSpan.FromSeconds(12)
            };
            var response = client.GetAsync(url).Result;
            // An error status (not found, server error) is a failed download, not the contract page.
            response.EnsureSuccessStatusCode();
            // These headers are added to the received response, not the request, so they do not
            // affect the download.
            response.Headers.Add("CacheControl", "no-cache, no-store, must-revalidate");
            response.Headers.Add("Pragma", "no-cache");
            response.Content.Headers.Expires = DateTime.Now.AddDays(-1);

            return response.Content.ReadAsByteArrayAsync().Result;
        }
    }
}
