using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Lannetra.Components.BalloonControls;

namespace Lannetra.Components.NetigateUserVoice
{
    /// <summary>
    /// The survey behind a survey button. A survey is new while StartUrl and a SurveyID are set and
    /// that survey has not been completed; the button is visible just then. OpenSurvey shows the
    /// survey page in a balloon beside the button. The balloon closes when it loses activation;
    /// completing the survey closes it and ends the survey.
    /// </summary>
    public class Survey
    {
        readonly ISurveyButton _button;
        Uri _startUrl;
        string _surveyID;
        string _completedSurveyID;
        bool _isNewSurveySelected;

        public Survey(ISurveyButton button)
        {
            _button = button;
        }

        public event EventHandler IsNewSurveySelectedChanged;

        public Uri StartUrl
        {
            get { return _startUrl; }
            set
            {
                _startUrl = value;
                UpdateIsNewSurveySelected();
            }
        }

        public string SurveyID
        {
            get { return _surveyID; }
            set
            {
                _surveyID = value;
                UpdateIsNewSurveySelected();
            }
        }

        public string UserName { get; set; }

        public IEnumerable<KeyValuePair<string, string>> SurveyUrlParameter { get; set; }

        public bool IsNewSurveySelected
        {
            get { return _isNewSurveySelected; }
            private set
            {
                if (value == _isNewSurveySelected)
                {
                    return;
                }

                _isNewSurveySelected = value;
                _button.SetVisibility(value);
                IsNewSurveySelectedChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// From OpenSurvey until the page has loaded or failed to load.
        /// </summary>
        public bool LoadingSurvey { get; private set; }

        public DateTime LastDeactivation { get; private set; }

        public bool SurveyOpen { get; private set; }

        public BalloonForm BalloonForm { get; private set; }

        public HtmlControlSurveyBalloon SurveyBalloon { get; private set; }

        /// <summary>
        /// StartUrl with the survey, the user and SurveyUrlParameter added to its query, each escaped.
        /// Example: http://host/s?lang=de with SurveyID "42" and UserName "Anna M" gives
        /// http://host/s?lang=de&amp;surveyid=42&amp;user=Anna%20M.
        /// </summary>
        internal Uri SurveyUrl
        {
            get
            {
                var parameters = new[]
                {
                    new KeyValuePair<string, string>("surveyid", SurveyID),
                    new KeyValuePair<string, string>("user", UserName)
                }.Concat(SurveyUrlParameter ?? Enumerable.Empty<KeyValuePair<string, string>>());
                string query = string.Join("&", parameters.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value ?? "")));

                var builder = new UriBuilder(StartUrl);
                builder.Query = builder.Query.Length > 1 ? builder.Query.Substring(1) + "&" + query : query;
                return builder.Uri;
            }
        }

        public void OpenSurvey()
        {
            LoadingSurvey = true;
            _button.SetCursor(Cursors.WaitCursor);

            SurveyBalloon = new HtmlControlSurveyBalloon(SurveyUrl);
            SurveyBalloon.WebsiteLoaded += SurveyBalloon_LoadingEnded;
            SurveyBalloon.NavigationFailed += SurveyBalloon_LoadingEnded;
            SurveyBalloon.SurveyCompleted += SurveyBalloon_SurveyCompleted;

            BalloonForm = new BalloonForm();
            BalloonForm.Activatable = true;
            BalloonForm.Controls.Add(SurveyBalloon);
            BalloonForm.Location = _button.CreateBalloonLocation(SurveyBalloon.Width);
            BalloonForm.Deactivate += BalloonForm_Deactivate;

            SurveyOpen = true;
            _button.ShowBalloonForm(BalloonForm);
        }

        void SurveyBalloon_LoadingEnded(object sender, EventArgs e)
        {
            LoadingSurvey = false;
            _button.SetCursor(Cursors.Default);
            // The balloon has been sized to the page.
            BalloonForm.Location = _button.CreateBalloonLocation(SurveyBalloon.Width);
        }

        void SurveyBalloon_SurveyCompleted(object sender, EventArgs e)
        {
            _completedSurveyID = SurveyID;
            CloseSurvey();
            UpdateIsNewSurveySelected();
        }

        void BalloonForm_Deactivate(object sender, EventArgs e)
        {
            LastDeactivation = DateTime.Now;
            CloseSurvey();
        }

        void CloseSurvey()
        {
            if (!SurveyOpen)
            {
                return;
            }

            SurveyOpen = false;
            LoadingSurvey = false;
            _button.SetCursor(Cursors.Default);
            BalloonForm.Deactivate -= BalloonForm_Deactivate;
            BalloonForm.Close();
        }

        void UpdateIsNewSurveySelected()
        {
            IsNewSurveySelected = StartUrl != null && !string.IsNullOrEmpty(SurveyID) && SurveyID != _completedSurveyID;
        }
    }
}
