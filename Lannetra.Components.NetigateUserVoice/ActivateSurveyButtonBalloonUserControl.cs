/*
 * Wraps a single ActivateSurveyButton in a balloon control whose arrow points right and whose size
 * always follows the button's size. The survey settings and the button size pass straight through
 * to the button and its Survey, and the button itself is exposed through Button.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Lannetra.Components.BalloonControls;

namespace Lannetra.Components.NetigateUserVoice
{
    class ActivateSurveyButtonBalloonUserControl : BalloonUserControl
    {
        private IContainer components;
        /// <summary>
        /// Created in InitializeComponent, starting hidden at 34x34; it is this control's only
        /// child.
        /// </summary>
        private ActivateSurveyButton activateSurveyButton;

        public ActivateSurveyButtonBalloonUserControl()
        {
            InitializeComponent();

            activateSurveyButton.SizeChanged += ActivateSurveyButton_SizeChanged;

            // InitializeComponent sizes the button before the SizeChanged subscription exists, so
            // the sizes are matched once here.
            ResizeThis();
        }

        public Uri StartUrl
        {
            get { return activateSurveyButton.FeedbackSurvey.StartUrl; }
            set { activateSurveyButton.FeedbackSurvey.StartUrl = value; }
        }

        public String SurveyID
        {
            get { return activateSurveyButton.FeedbackSurvey.SurveyID; }
            set { activateSurveyButton.FeedbackSurvey.SurveyID = value; }
        }

        public String UserName
        {
            get { return activateSurveyButton.FeedbackSurvey.UserName; }
            set { activateSurveyButton.FeedbackSurvey.UserName = value; }
        }

        public IEnumerable<KeyValuePair<string, string>> SurveyUrlParameter
        {
            get { return activateSurveyButton.FeedbackSurvey.SurveyUrlParameter; }
            set { activateSurveyButton.FeedbackSurvey.SurveyUrlParameter = value; }
        }

        public ButtonSize ButtonSize
        {
            get { return activateSurveyButton.ButtonSize; }
            set { activateSurveyButton.ButtonSize = value; }
        }

        public ActivateSurveyButton Button
        {
            get { return activateSurveyButton; }
        }

        public void SetRandomButtonSize(int probability)
        {
            activateSurveyButton.SetRandomButtonSize(probability);
        }

        void ActivateSurveyButton_SizeChanged(object sender, EventArgs e)
        {
            ResizeThis();
        }

        void ResizeThis()
        {
            // The balloon content is exactly the button with no padding: a 51x51 button makes a
            // 51x51 control.
            Size = activateSurveyButton.Size;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ActivateSurveyButtonBalloonUserControl));
            activateSurveyButton = new ActivateSurveyButton(components);
            ((ISupportInitialize)(activateSurveyButton)).BeginInit();
            SuspendLayout();
            // 
            // activateSurveyButton
            // 
            activateSurveyButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("activateSurveyButton.BackgroundImage")));
            activateSurveyButton.BackgroundImageLayout = ImageLayout.Zoom;
            activateSurveyButton.Location = new System.Drawing.Point(0, 0);
            activateSurveyButton.Margin = new Padding(0);
            activateSurveyButton.Name = "activateSurveyButton";
            activateSurveyButton.Size = new System.Drawing.Size(34, 34);
            activateSurveyButton.TabIndex = 0;
            activateSurveyButton.TabStop = false;
            activateSurveyButton.Visible = false;
            // 
            // ActivateSurveyButtonBalloonUserControl
            // 
            ArrowSide = Lannetra.Components.BalloonControls.ArrowSide.Right;
            AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            AutoScaleMode = AutoScaleMode.Font;
            AutoSize = false;
            BorderColor = System.Drawing.Color.Empty;
            Controls.Add(activateSurveyButton);
            CornerRadius = 0;
            Name = "ActivateSurveyButtonBalloonUserControl";
            Size = new System.Drawing.Size(34, 34);
            ((ISupportInitialize)(activateSurveyButton)).EndInit();
            ResumeLayout(false);

        }
    }
}
