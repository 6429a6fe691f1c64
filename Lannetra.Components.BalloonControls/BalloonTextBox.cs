/*
 * Adds a pop-up balloon to a password text box. Gaining focus opens a BalloonForm that holds a new
 * instance of BalloonUserControlType, and losing focus or disposal closes and discards it. While
 * the balloon is open, UpdateContent keeps its content in step with Text. A 20 ms timer, enabled
 * on opening and disabled on losing focus, re-anchors the balloon to the box and rebuilds its
 * shape when its arrow side changes. Events from the parent form, hooked when the control's parent
 * changes, track activation and the minimized state, and these decide whether the balloon fades in
 * or appears at once.
 */
using Lannetra.Components.BalloonControls.MarkdownLabel;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Lannetra.Components.BalloonControls
{
    public class BalloonTextBox : SecurePasswordTextBox
    {
        /// <summary>
        /// Must be BalloonUserControl or a subclass with a public parameterless constructor.
        /// CreateBalloon builds it through Activator.CreateInstance and casts the result.
        /// </summary>
        protected Type BalloonUserControlType = typeof(BalloonUserControl);

        /// <summary>
        /// Set by the form's Activated event or by the first instant-show focus. Nothing resets it,
        /// so the no-fade path for the first focus runs at most once.
        /// </summary>
        private bool _parentFormActivated;
        /// <summary>
        /// True once focus arrives while the control has no parent, which keeps later focuses on
        /// the fading path. It is cleared again whenever a parent form is found.
        /// </summary>
        private bool _assumeMFCEnvironment;
        private bool _parentFormMinimized;
        /// <summary>
        /// Decided in TextBox_GotFocus just before OpenBalloon; CreateBalloon reads it to choose a
        /// fading time of 0 or BalloonFadeInTime.
        /// </summary>
        private bool _noFadeIn;
        private Form _parentForm;
        /// <summary>
        /// Arrow side of the last shape the timer rebuilt. Comparing against it avoids rebuilding
        /// the region every 20 ms.
        /// </summary>
        private ArrowSide _previousArrowSide;
        private BalloonForm _balloonForm;
        private const int _defaultBalloonFadeInTime = 150;

        public BalloonTextBox()
        {
            InitializeComponent();

            BalloonFadeInTime = _defaultBalloonFadeInTime;

            // Disposal closes any open balloon window so it does not outlive the text box.
            Disposed += PasswordChecker_Closing;
            GotFocus += TextBox_GotFocus;
            LostFocus += TextBox_LostFocus;
            TextChanged += TextBoxWithBalloon_TextChanged;
            ParentChanged += BalloonTextBox_ParentChanged;
        }

        public BalloonTextBox(Type balloonUserControlType)
            : this()
        {
            BalloonUserControlType = balloonUserControlType;
        }

        /// <summary>
        /// Null whenever no balloon is open. CreateBalloon sets it and CloseBalloon clears it.
        /// </summary>
        internal BalloonUserControl Balloon { get; set; }

        [Category("Appearance"),
        Description("The duration of the fade in animation in ms."),
        DefaultValue(_defaultBalloonFadeInTime)]
        public int BalloonFadeInTime { get; set; }

        /// <summary>
        /// Left at Color.Empty, the balloon keeps its own background colour. The same holds for
        /// BalloonBorderColor.
        /// </summary>
        [Category("Appearance"),
        Description("The Color of the background of the balloon shape.")]
        // ReSharper disable once MemberCanBePrivate.Global
        public Color BalloonBackgroundColor { get; set; }

        [Category("Appearance"),
        Description("The Color of the border of the balloon shape."),
        DefaultValue("194;194;194")]
        public Color BalloonBorderColor { get; set; }

        /// <summary>
        /// True only inside OpenBalloon. It blocks re-entry and stops TextBox_LostFocus from
        /// closing a balloon whose Show and Focus calls move focus around.
        /// </summary>
        protected bool IsOpeningPopup { get; set; }

        private void BalloonTextBox_ParentChanged(object sender, EventArgs e)
        {
            // Unhook the previous form first so a re-parented box does not react to its old form
            // or get its handlers twice.
            if (_parentForm != null)
            {
                _parentForm.Activated -= ParentForm_Activated;
                _parentForm.Deactivate -= ParentForm_Deactivate;
            }

            //check if textbox is inside a form
            _parentForm = FindForm();
            if (_parentForm != null)
            {
                _parentForm.Activated += ParentForm_Activated;
                _parentForm.Deactivate += ParentForm_Deactivate;
                // The minimized state is read at once, because the first focus can come before any
                // Activated or Deactivate event.
                _parentFormMinimized = (_parentForm.WindowState == FormWindowState.Minimized);
                _assumeMFCEnvironment = false;
                return;
            }

            //we assume to be in a MFC Application, so assume no opening animation
            if (Parent == null)
            {
                return;
            }

            // With no form yet, this handler hooks ParentChanged on up to three ancestor levels so
            // it runs again once the chain reaches a form. Removing before adding keeps each
            // ancestor from holding the handler twice.
            Parent.ParentChanged -= BalloonTextBox_ParentChanged;
            Parent.ParentChanged += BalloonTextBox_ParentChanged;
            if (Parent.Parent == null)
            {
                return;
            }

            Parent.Parent.ParentChanged -= BalloonTextBox_ParentChanged;
            Parent.Parent.ParentChanged += BalloonTextBox_ParentChanged;
            if (Parent.Parent.Parent != null)
            {
                Parent.Parent.Parent.ParentChanged -= BalloonTextBox_ParentChanged;
                Parent.Parent.Parent.ParentChanged += BalloonTextBox_ParentChanged;
            }
        }

        private void ParentForm_Activated(object sender, EventArgs e)
        {
            _parentFormActivated = true;
            if (_parentForm != null)
            {
                _parentFormMinimized = (_parentForm.WindowState == FormWindowState.Minimized);
            }
        }

        private void ParentForm_Deactivate(object sender, EventArgs e)
        {
            if (_parentForm != null)
            {
                _parentFormMinimized = (_parentForm.WindowState == FormWindowState.Minimized);
            }
        }

        protected virtual void TextBoxWithBalloon_TextChanged(object sender, EventArgs e)
        {
            // Text changes are ignored in the designer and while no balloon is open; OpenBalloon
            // pushes the current text when it opens.
            if (DesignMode || Balloon == null)
            {
                return;
            }

            Balloon.UpdateContent(Text);
        }

        protected void TextBox_GotFocus(object sender, EventArgs e)
        {
            // Focus with no parent control sets the flag that sends every later focus down the
            // fading path.
            if (Parent == null)
            {
                _assumeMFCEnvironment = true;
            }

            // The balloon appears without fading on the first focus before the parent form was
            // activated, or on any focus while that form is minimized; otherwise it fades in
            // over BalloonFadeInTime.
            if ((!_parentFormActivated && !_assumeMFCEnvironment) ||
                _parentFormMinimized)
            {
                _noFadeIn = true;
                _parentFormActivated = true;
            }
            else
            {
                _noFadeIn = false;
            }

            OpenBalloon();
        }

        protected void TextBox_LostFocus(object sender, EventArgs e)
        {
            // Showing the balloon and the Focus call in OpenBalloon can make the box lose focus;
            // ignoring that keeps the new balloon open.
            if (IsOpeningPopup)
            {
                return;
            }

            // Focus that moves into the balloon itself leaves the balloon open.
            if (_balloonForm != null && _balloonForm.ContainsFocus)
            {
                return;
            }

            CloseBalloon();
            // The timer is stopped only here and not in CloseBalloon, so a balloon closed by
            // disposal leaves it running.
            moveQualityMeterTimer.Enabled = false;
        }

        protected void PasswordChecker_Closing(object sender, EventArgs e)
        {
            CloseBalloon();
        }

        protected void OpenBalloon()
        {
            // Only one balloon exists at a time; focus arriving while one is open or opening does
            // nothing.
            if (IsOpeningPopup || _balloonForm != null)
            {
                return;
            }

            IsOpeningPopup = true;
            moveQualityMeterTimer.Enabled = true;
            // Order matters: create and position, fill with the current text, show, then take
            // focus back, because showing a window can move focus away.
            CreateBalloon();

            Balloon.UpdateContent(Text);
            ShowBalloon();

            Focus();
            IsOpeningPopup = false;
        }

        protected virtual void ShowBalloon()
        {
            if (_balloonForm == null)
            {
                CreateBalloon();
            }
            // The form is shown with this control as its owner.
            _balloonForm.Show(this);
        }

        /// <summary>
        /// Each opening builds a fresh form and balloon control. The balloon must be added to the
        /// form before ArrowLocation is set, because that setter moves its parent.
        /// </summary>
        protected virtual void CreateBalloon()
        {
            _balloonForm = new BalloonForm();

            Balloon = (BalloonUserControl)Activator.CreateInstance(BalloonUserControlType);

            Balloon.FadingTime = _noFadeIn ? 0 : BalloonFadeInTime;
            Balloon.Font = Font;

            // Color.Empty means the colour was never set, so the balloon control keeps its
            // default.
            if (BalloonBackgroundColor != Color.Empty)
            {
                Balloon.BackColor = BalloonBackgroundColor;
            }

            if (BalloonBorderColor != Color.Empty)
            {
                Balloon.BorderColor = BalloonBorderColor;
            }
            _balloonForm.Controls.Add(Balloon);

            Balloon.ArrowLocation = CalcBalloonLocation();
        }

        private void CloseBalloon()
        {
            if (_balloonForm == null)
            {
                return;
            }

            // Close starts the form's fade-out, and both references are then cleared so
            // OpenBalloon can build a new balloon next time.
            _balloonForm.Close();
            _balloonForm.Dispose();
            _balloonForm = null;

            Balloon.Dispose();
            Balloon = null;

        }

        /// <summary>
        /// Returns the screen point on the box edge where the arrow tip should sit, on the side
        /// opposite the arrow's side and pulled in 2 px. For the 367×20 designer size, Left gives
        /// client point (365, 10) and Top gives (181, 0). Any other side uses the bottom-right
        /// corner (365, 20).
        /// </summary>
        protected Point CalcBalloonLocation()
        {
            Point balloonLocation;

            switch (Balloon.ArrowSide)
            {
                case ArrowSide.Left:
                    balloonLocation = PointToScreen(new Point(Width - 2, Height / 2));
                    break;
                case ArrowSide.Right:
                    balloonLocation = PointToScreen(new Point(-2, Height / 2));
                    break;
                case ArrowSide.Top:
                    balloonLocation = PointToScreen(new Point(Width / 2 - 2, 0));
                    break;
                case ArrowSide.Bottom:
                    balloonLocation = PointToScreen(new Point(Width / 2 - 2, Height));
                    break;
                default:
                    balloonLocation = PointToScreen(new Point(-2 + Width, Height));
                    break;
            }

            return balloonLocation;
        }

        private void MoveQualityMeterTimer_Tick(object sender, EventArgs e)
        {
            // Re-anchoring every tick lets the balloon follow the box when its form moves. Moving
            // the balloon form raises its LocationChanged, and that handler may flip ArrowSide.
            Balloon.ArrowLocation = CalcBalloonLocation();
            if (_previousArrowSide == Balloon.ArrowSide)
            {
                return;
            }

            // The shape and region are rebuilt only when the side changed since the last rebuild.
            Balloon.CreateGraphicsGraph();
            _previousArrowSide = Balloon.ArrowSide;
        }

        protected override void Dispose(bool disposing)
        {
            // The balloon and its form are released whatever the value of disposing, and the
            // IsDisposed checks skip any already closed.
            if (Balloon != null && !Balloon.IsDisposed)
            {
                Balloon.Dispose();
                Balloon = null;
            }

            if (_balloonForm != null && !_balloonForm.IsDisposed)
            {
                _balloonForm.Dispose();
                _balloonForm = null;
            }

            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Designer generated Code

        /// <summary>
        /// Repositions the open balloon every 20 ms; OpenBalloon enables it and TextBox_LostFocus
        /// disables it.
        /// </summary>
        internal System.Windows.Forms.Timer moveQualityMeterTimer;

        private System.ComponentModel.IContainer components;

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            moveQualityMeterTimer = new Timer(components);
            SuspendLayout();
            // 
            // moveQualityMeterTimer
            // 
            moveQualityMeterTimer.Interval = 20;
            moveQualityMeterTimer.Tick += MoveQualityMeterTimer_Tick;
            // 
            // PasswordChecker
            // 
            Name = "PasswordChecker";
            Size = new Size(367, 20);
            ResumeLayout(false);
        }

        #endregion Designer generated Code
    }
}
