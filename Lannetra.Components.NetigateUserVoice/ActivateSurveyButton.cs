/*
 * A picture-box button that shows one of two feedback images, sizes itself from the image and the
 * screen DPI, and opens its Survey when clicked. Hovering switches it to the expanded image. While
 * the survey is open, moves of the button or of its containing form reposition the survey balloon
 * so that its right edge meets the button's left edge. The form subscription follows the button
 * whenever its parent changes. Its Survey is created with a reference to this button, and the
 * public helpers expose form, design mode, cursor, visibility and screen position.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Lannetra.Components.BalloonControls;
using Lannetra.Components.NetigateUserVoice.Properties;

namespace Lannetra.Components.NetigateUserVoice
{
    public class ActivateSurveyButton : PictureBox, ISurveyButton
    {
        ButtonSize _buttonSize;
        IContainer _components;
        Form _containingForm;

        public ActivateSurveyButton()
        {
            FeedbackSurvey = new Survey(this);
            LocationChanged+=ActivateSurveyButton_LocationChanged;
            BackgroundImageChanged+=ActivateSurveyButton_BackgroundImageChanged;

            InitializeComponent();

            // The ButtonSize setter both stores the value and applies the matching image through
            // ChangeButtonSize.
            ButtonSize = ButtonSize.Collapsed;
            Click += ActivateSurveyButton_Click;

            ParentChanged+=ActivateSurveyButton_ParentChanged;
        }

       public ActivateSurveyButton(IContainer container) : this()
        {
            container.Add(this);
        }
      
        public Survey FeedbackSurvey { get; private set; }

        public ButtonSize ButtonSize
        {
            get { return _buttonSize; }
            set
            {
                _buttonSize = value;
                ChangeButtonSize(value);
            }
        }

        public void SetRandomButtonSize(int probability)
        {
            // The range is 0 to 100 inclusive and Next(100) yields 0 to 99, so 0 never expands,
            // 100 always does, and 30 expands in about 30 of 100 calls. Only the image changes;
            // the ButtonSize property keeps its stored value.
            if (probability < 0 || probability > 100)
            {
                throw new ArgumentOutOfRangeException("probability");
            }

            if (new Random().Next(100) < probability)
            {
                ChangeButtonSize(ButtonSize.Expanded);
            }
            else
            {
                ChangeButtonSize(ButtonSize.Collapsed);
            }
        }

        void ActivateSurveyButton_BackgroundImageChanged(object sender, EventArgs e)
        {
            ResizeToImageSize();
        }

        void ResizeToImageSize()
        {
            float horizontalDpi;
            float verticalDpi;

            using (Graphics graphics = CreateGraphics())
            {
                // Scales relative to 96 DPI and then halves: a 68x68 image gives 34x34 at 96 DPI
                // and 51x51 at 144 DPI (factor 1.5); the int cast drops fractions.
                horizontalDpi = graphics.DpiX / 96;
                verticalDpi = graphics.DpiY / 96;
            }

            Size = new Size((int)((BackgroundImage.Width * horizontalDpi) / 2), (int)((BackgroundImage.Height * verticalDpi) / 2));
        }

        void ActivateSurveyButton_MouseEnter(object sender, EventArgs e)
        {
            ChangeButtonSize(ButtonSize.Expanded);
        }

        void ActivateSurveyButton_Click(object sender, EventArgs e)
        {
            // Ignored while the survey is loading or within 180 ms of its last deactivation: a
            // click 100 ms after deactivation does nothing, while a click at 200 ms opens the
            // survey.
            if (FeedbackSurvey.LoadingSurvey || DateTime.Now - FeedbackSurvey.LastDeactivation < TimeSpan.FromMilliseconds(180))
            {
                return;
            }

            // An already open survey is left as it is.
            if (FeedbackSurvey.SurveyOpen == false)
            {
                FeedbackSurvey.OpenSurvey();
            }
        }

        void ActivateSurveyButton_ParentChanged(object sender, EventArgs e)
        {
            // The form left behind (or left on Dispose) no longer moves the balloon.
            if (_containingForm != null)
            {
                _containingForm.LocationChanged -= ActivateSurveyButton_LocationChanged;
            }
            // On removal from any form FindForm returns null, so nothing new is subscribed.
            _containingForm = FindForm();
            if (_containingForm != null)
            {
                _containingForm.LocationChanged += ActivateSurveyButton_LocationChanged;
            }
        }

        void ActivateSurveyButton_LocationChanged(object sender, EventArgs e)
        {
            if (FeedbackSurvey.SurveyOpen)
            {
                // Runs for moves of the button itself and of its form, keeping the balloon's right
                // edge at the button's left edge.
                FeedbackSurvey.BalloonForm.Location = CreateBalloonLocation(FeedbackSurvey.SurveyBalloon.Width);
            }
        }

        public void SetVisibility(bool isVisible)
        {
            Visible = isVisible;
        }
        
        public bool IsDesignMode()
        {
            return DesignMode;
        }

        public void ChangeButtonSize(ButtonSize btnSize)
        {
            switch (btnSize)
            {
                case ButtonSize.Collapsed:
                    BackgroundImage = Resources.Feedback_Icon;
                    break;
                case ButtonSize.Expanded:
                    BackgroundImage = Resources.Feedback__mit_Icon_;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("btnSize");
            }
        }

        public Point CreateBalloonLocation(int surveyBalloonWidth)
        {
            //Place balloon directly next to feedback button
            Point pnt = PointToScreen(new Point(0, 0));
            // Shifts left by the balloon width: a button at screen (1000, 200) with a 300-wide
            // balloon gives (700, 200).
            pnt = new Point(pnt.X - surveyBalloonWidth, pnt.Y);
            return pnt;
        }

        public Form GetContainingForm()
        {
            return FindForm();
        }

        public void SetCursor(Cursor cursor)
        {
            Cursor = cursor;
        }

        public void ShowBalloonForm(BalloonForm balloonForm)
        {
            // Owned by the button's window when the button sits in a form; otherwise the balloon
            // is shown without an owner.
            if (FindForm() != null)
            {
                balloonForm.Show(this);
            }
            else
            {
                balloonForm.Show();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (_components != null))
            {
                _components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ((ISupportInitialize)(this)).BeginInit();
            SuspendLayout();
            BackgroundImageLayout = ImageLayout.Zoom;
            BackgroundImage = Resources.Feedback_Icon;
            Margin = new Padding(0);
            MouseEnter += ActivateSurveyButton_MouseEnter;
            Size = new Size(34, 34);
            ((ISupportInitialize)(this)).EndInit();
            ResumeLayout(false);
        }
    }
}
