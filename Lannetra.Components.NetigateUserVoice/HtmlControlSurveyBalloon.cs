/*
 * Shows a web survey page in a balloon popup and sizes the embedded HTML control to fit the loaded
 * page. The constructor hooks the control's navigation events and starts loading the URL.
 * Navigation errors raise a counter. The document-complete handler reads that counter to choose
 * between two outcomes: showing the ConnectionFailed content, or restyling and sizing the page and
 * raising WebsiteLoaded. A navigation to a URL containing the retry marker reloads the survey, and
 * a completed navigation outside three excluded URL patterns raises SurveyCompleted.
 */
namespace Lannetra.Components.NetigateUserVoice
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using BalloonControls;
    using Properties;

    public class HtmlControlSurveyBalloon : BalloonUserControl
    {
        /// <summary>
        /// Counts navigation errors since the last reset, so several errors before one document
        /// completion still produce a single failure report.
        /// </summary>
        private int _navigationFailed;
        /// <summary>
        /// Set when a retry reload starts, so that its successful completion only restyles and
        /// resizes without raising WebsiteLoaded again.
        /// </summary>
        private bool _retryNavigation;
        private readonly string _url;
        private readonly Size _defaultSize;
        private IContainer components;
        private SurveyHtmlControl netigateHtmlControl;

        public HtmlControlSurveyBalloon(Uri url)
        {
            InitializeComponent();

            netigateHtmlControl.EnableContextMenu = true;
            _defaultSize = Size;

            // Kept so a retry can reload the same address.
            _url = url.AbsoluteUri;

            Cursor.Current = Cursors.Default;

            netigateHtmlControl.SuppressScriptErrors = true;
            netigateHtmlControl.OnBeforeNavigate2 += NetigateHtmlControl_OnBeforeNavigate2;
            netigateHtmlControl.OnNavigateComplete2 += NetigateHtmlControl_OnNavigateComplete2;
            netigateHtmlControl.OnDocumentComplete += NetigateHtmlControl_OnDocumentComplete;
            netigateHtmlControl.OnNavigateError += NetigateHtmlControl_OnNavigateError;

            netigateHtmlControl.HTMLFile = url.AbsoluteUri;
            netigateHtmlControl.ShowContent();
        }

        private void NetigateHtmlControl_OnDownloadComplete(object sender, EventArgs e)
        {
            if (_retryNavigation && _navigationFailed == 0)
            {
                TweakDomForVisualImprovements();
                SizeToFitContents();
                _retryNavigation = false;
                return;
            }

            if (_navigationFailed > 0)
            {
                netigateHtmlControl.HTMLString = Resources.ConnectionFailed;
                netigateHtmlControl.ShowContent();
                SizeToFitContents();

                NavigationFailed?.Invoke(sender, EventArgs.Empty);
                _navigationFailed = 0;
                return;
            }

            TweakDomForVisualImprovements();
            SizeToFitContents();
            WebsiteLoaded?.Invoke(sender, new WebBrowserDocumentCompletedEventArgs(new Uri(_url)));
        }

        public HtmlControlSurveyBalloon(IContainer container, Uri url)
            : this(url)
        {
            container.Add(this);
        }

        public event EventHandler SurveyCompleted;
        public event EventHandler<WebBrowserDocumentCompletedEventArgs> WebsiteLoaded;
        public event EventHandler NavigationFailed;

        private void NetigateHtmlControl_OnNavigateError(object sender, AxLxHtmlCtl.DLxHtmlControlEvents_OnNavigateErrorEvent e)
        {
            // Only counts here; the failure content is shown later, when the document completes.
            _navigationFailed++;
        }

        private void NetigateHtmlControl_OnBeforeNavigate2(object sender, AxLxHtmlCtl.DLxHtmlControlEvents_OnBeforeNavigate2Event e)
        {
            // A URL containing this marker is treated as a retry request: the navigation is
            // cancelled, the error count is cleared and the original survey URL is loaded again.
            if (((string)e.uRL).Contains("www.try.again"))
            {
                _navigationFailed = 0;
                _retryNavigation = true;
                e.cancel = true;

                netigateHtmlControl.HTMLFile = _url;
                netigateHtmlControl.ShowContent();
            }
        }

        private void NetigateHtmlControl_OnNavigateComplete2(object sender, AxLxHtmlCtl.DLxHtmlControlEvents_OnNavigateComplete2Event e)
        {
            var url = e.uRL as string;
            // Any completed navigation whose URL contains none of the three excluded patterns
            // counts as survey completion; a null URL never does.
            if (url != null && !url.Contains("www.try.again") && !url.Contains("about:blank") && !url.Contains("www.netigate."))
            {
                SurveyCompleted?.Invoke(sender, EventArgs.Empty);
            }
        }

        private void NetigateHtmlControl_OnDocumentComplete(object sender, AxLxHtmlCtl.DLxHtmlControlEvents_OnDocumentCompleteEvent e)
        {
            // The retry check comes first, so a clean retry completion skips WebsiteLoaded. If the
            // retry itself failed, control falls through to the failure branch and the retry flag
            // stays set.
            if (_retryNavigation && _navigationFailed == 0)
            {
                TweakDomForVisualImprovements();
                SizeToFitContents();
                _retryNavigation = false;
                return;
            }

            if (_navigationFailed > 0)
            {
                netigateHtmlControl.HTMLString = Resources.ConnectionFailed;
                netigateHtmlControl.ShowContent();
                SizeToFitContents();

                NavigationFailed?.Invoke(sender, EventArgs.Empty);
                // Cleared so that the next navigation starts counting from zero.
                _navigationFailed = 0;
                return;
            }

            TweakDomForVisualImprovements();
            SizeToFitContents();
            // Reports the URL of the completed document, which can differ from the requested URL.
            WebsiteLoaded?.Invoke(sender, new WebBrowserDocumentCompletedEventArgs(new Uri((string)e.uRL)));
        }

        private void TweakDomForVisualImprovements()
        {
            dynamic document = netigateHtmlControl.HtmlDocument;

            dynamic header = document.head;

            // Scans the head's child nodes and removes any link element whose markup mentions the
            // named style sheet.
            foreach (var linkElement in header.childNodes)
            {
                if (linkElement.nodeName.ToLower() == "link") // "link" is "HTMLLinkElement"
                {
                    var linkHtml = linkElement.OuterHtml;

                    // remove the general style sheet which expands the dimensions of the popover-survey
                    if (((string)linkHtml).Contains("legacy.css"))
                    {
                        linkElement.RemoveNode();
                    }
                }
            }

        }

        private void SizeToFitContents()
        {
            // Hidden during both resizes and shown again only after the final size is set.
            Visible = false;
            // Sets a fixed 430x400 size before measuring, so the scroll sizes are read from the
            // page laid out at that size rather than at the previously fitted size.
            netigateHtmlControl.Size = new Size(430, 400);

            dynamic document = netigateHtmlControl.HtmlDocument;
            dynamic body = document.Body;
            var currentHTMLBodyWidth = (float)body.ScrollWidth;
            var currentHTMLBodyHeight = (float)body.ScrollHeight;

            float dpiX;
            float dpiY;
            using (var graphics = CreateGraphics())
            {
                // Scale factors relative to 96 DPI; for example, 144 DPI gives 1.5.
                dpiX = graphics.DpiX / 96;
                dpiY = graphics.DpiY / 96;
            }

            // For example, a scroll width of 400 at a factor of 1.5 gives a width of 600 pixels,
            // and the fractional part is truncated.
            netigateHtmlControl.Size = new Size((int)(currentHTMLBodyWidth * dpiX), (int)(currentHTMLBodyHeight * dpiY));

            Visible = true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The HTML control is disposed explicitly along with the designer components.
                netigateHtmlControl.Dispose();

                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Places the HTML control 5 pixels below the top edge, restores its ActiveX state from
        /// resources and gives the balloon matching background and border colours, with the arrow
        /// on the bottom side.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(HtmlControlSurveyBalloon));
            this.netigateHtmlControl = new Lannetra.Components.NetigateUserVoice.SurveyHtmlControl();
            ((System.ComponentModel.ISupportInitialize)(this.netigateHtmlControl)).BeginInit();
            this.SuspendLayout();
            // 
            // netigateHtmlControl
            // 
            this.netigateHtmlControl.Enabled = true;
            this.netigateHtmlControl.Location = new System.Drawing.Point(0, 5);
            this.netigateHtmlControl.Margin = new System.Windows.Forms.Padding(0);
            this.netigateHtmlControl.Name = "netigateHtmlControl";
            this.netigateHtmlControl.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("netigateHtmlControl.OcxState")));
            this.netigateHtmlControl.Size = new System.Drawing.Size(192, 192);
            this.netigateHtmlControl.TabIndex = 0;
            // 
            // HtmlControlSurveyBalloon
            // 
            this.ArrowSide = Lannetra.Components.BalloonControls.ArrowSide.Bottom;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(126)))), ((int)(((byte)(211)))), ((int)(((byte)(33)))));
            this.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(126)))), ((int)(((byte)(211)))), ((int)(((byte)(33)))));
            this.Controls.Add(this.netigateHtmlControl);
            this.CornerRadius = 0;
            this.ForeColor = System.Drawing.Color.White;
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "HtmlControlSurveyBalloon";
            this.Padding = new System.Windows.Forms.Padding(0);
            this.Size = new System.Drawing.Size(192, 197);
            ((System.ComponentModel.ISupportInitialize)(this.netigateHtmlControl)).EndInit();
            this.ResumeLayout(false);

        }
    }
}
