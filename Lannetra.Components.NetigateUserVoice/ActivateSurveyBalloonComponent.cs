/*
 * Keeps a survey button, held inside a BalloonForm, at the top-right corner of a host form's
 * client area. The button is shown only while the survey reports a new survey selected and the
 * host form is visible and not disposed. The host form comes from ContainerControl, which is set
 * directly or taken from the designer's root component when the component is sited. If no form is
 * reachable yet, the outermost ancestor's ParentChanged event retries the lookup. Setting
 * ParentForm raises ParentFormChanged, whose handlers move the VisibleChanged, SizeChanged and
 * LocationChanged subscriptions from the previous form to the new one. Balloons are created and
 * closed as visibility changes, while the one user control inside them lives as long as the
 * component.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using Lannetra.Components.BalloonControls;
using Lannetra.Components.NetigateUserVoice;

namespace Lannetra.Components.NetigateUserVoice
{
    public class ActivateSurveyBalloonComponent : Component
    {
        /// <summary>
        /// Created once and moved into each new balloon; CloseBalloon takes it out again, so
        /// closing a balloon does not dispose it.
        /// </summary>
        readonly ActivateSurveyButtonBalloonUserControl _activateSurveyButtonBalloonUserControl = new ActivateSurveyButtonBalloonUserControl();
        /// <summary>
        /// Null while no balloon exists; only CreateBalloon and CloseBalloon assign it.
        /// </summary>
        BalloonForm _balloonForm;
        /// <summary>
        /// The form that was ParentForm before the latest change, read by the ParentFormChanged
        /// handlers to unsubscribe from it.
        /// </summary>
        Form _previousParentForm;
        /// <summary>
        /// Last known Visible of ParentForm; it is false until a visible form is set, so the
        /// balloon stays closed until then.
        /// </summary>
        bool _parentFormVisible;
        Form _parentForm;
        ContainerControl _containerControl;
        IContainer components;
            
        public ActivateSurveyBalloonComponent()
        {
            // Only at run time does the component follow the form's visibility; in the designer no
            // balloon is ever opened.
            if (LicenseManager.UsageMode == LicenseUsageMode.Runtime)
            {
                ParentFormChanged += FollowParentFormVisibility;
            }

            InitializeComponent();

            ButtonSize = ButtonSize.Expanded;

            _activateSurveyButtonBalloonUserControl.Button.FeedbackSurvey.IsNewSurveySelectedChanged += Button_IsNewSurveySelectedChanged;
            // Runs while _parentFormVisible is still false, so at this point it can only close,
            // which is a no-op with no balloon.
            SetVisibilityOfFeedbackButton();
        }

        public ActivateSurveyBalloonComponent(IContainer container) : this()
        {
            container.Add(this);
        }

        public event EventHandler ParentFormChanged;

        public Survey Survey
        {
            get { return _activateSurveyButtonBalloonUserControl.Button.FeedbackSurvey; }
        }

        public Uri StartUrl
        {
            get { return _activateSurveyButtonBalloonUserControl.StartUrl; }
            set { _activateSurveyButtonBalloonUserControl.StartUrl = value; }
        }

        public string SurveyID
        {
            get { return _activateSurveyButtonBalloonUserControl.SurveyID; }
            set { _activateSurveyButtonBalloonUserControl.SurveyID = value; }
        }

        public string UserName
        {
            get { return _activateSurveyButtonBalloonUserControl.UserName; }
            set { _activateSurveyButtonBalloonUserControl.UserName = value; }
        }

        public IEnumerable<KeyValuePair<string, string>> SurveyUrlParameter
        {
            get { return _activateSurveyButtonBalloonUserControl.SurveyUrlParameter; }
            set { _activateSurveyButtonBalloonUserControl.SurveyUrlParameter = value; }
        }

        public ButtonSize ButtonSize
        {
            get { return _activateSurveyButtonBalloonUserControl.ButtonSize; }
            set { _activateSurveyButtonBalloonUserControl.ButtonSize = value; }
        }

        public Form ParentForm
        {
            get { return _parentForm; }

            set
            {
                // Object.Equals makes setting the same form, or null twice, a no-op, so no
                // handlers are moved or added again.
                if (!Equals(value, ParentForm))
                {
                    // The ParentFormChanged handlers take their handlers off the previous form.
                    _previousParentForm = _parentForm;
                    _parentForm = value;
                    ParentFormChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public ContainerControl ContainerControl
        {
            get { return _containerControl; }

            set
            {
                _containerControl = value;
                // The form is resolved immediately from the new value; a null value throws inside
                // the lookup, because its ParentForm is read.
                GetFormOfContainerControl();
            }
        }

        public void SetRandomButtonSize(int probability)
        {
            _activateSurveyButtonBalloonUserControl.SetRandomButtonSize(probability);
        }

        public override ISite Site
        {
            get { return base.Site; }

            set
            {
                base.Site = value;
                if (value == null)
                {
                    return;
                }

                // When sited in a designer, the designer host's root component becomes the
                // container if it is a ContainerControl.
                var service = value.GetService(typeof (IDesignerHost)) as IDesignerHost;
                if (service != null)
                {
                    var componentControl = service.RootComponent;

                    if (componentControl is ContainerControl)
                    {
                        ContainerControl = componentControl as ContainerControl;
                    }
                }
            }
        }

        void GetFormOfContainerControl()
        {
            // ParentForm finds a form above the container; FindForm also returns the container
            // itself when it is a Form.
            ParentForm = _containerControl.ParentForm;

            if (ParentForm == null)
            {
                ParentForm = _containerControl.FindForm();
            }

            if (ParentForm == null)
            {
                // With no form yet, wait until the topmost ancestor gets a parent and look again;
                // each retry that still finds no form subscribes on the new topmost control.
                GetParentRecursive(ContainerControl).ParentChanged += ActivateSurveyBalloonComponent_ParentChanged;
            }
        }

        void ActivateSurveyBalloonComponent_ParentChanged(object sender, EventArgs e)
        {
            GetFormOfContainerControl();
        }

        Control GetParentRecursive(Control control)
        {
            if (control.Parent != null)
            {
                // Follows Parent links upward and returns the first control with no parent, e.g. a
                // panel inside an unparented user control yields that user control.
                return GetParentRecursive(control.Parent);
            }

            return control;
        }

        void _containerControl_ParentChanged(object sender, EventArgs e)
        {
            GetFormOfContainerControl();
        }

        void Button_IsNewSurveySelectedChanged(object sender, EventArgs e)
        {
            SetVisibilityOfFeedbackButton();
        }

        void FollowParentFormVisibility(object sender, EventArgs e)
        {
            // This handler is subscribed in the constructor, so it runs before the balloon's
            // ParentFormChanged handler, which then overwrites _previousParentForm with the new
            // form.
            if (_previousParentForm != null)
            {
                _previousParentForm.VisibleChanged -= ParentForm_VisibleChanged;
            }
            // Without a form there is nothing to show the balloon beside, so it closes.
            if (ParentForm == null)
            {
                _parentFormVisible = false;
                CloseBalloon();
                return;
            }
            // A disposed form ends the component itself; Dispose sets ParentForm to null, which
            // re-enters this handler and closes the balloon.
            if (ParentForm.IsDisposed)
            {
                Dispose();
                return;
            }
            ChangeThisParentVisible();
            ParentForm.VisibleChanged += ParentForm_VisibleChanged;
        }

        void ParentForm_VisibleChanged(object sender, EventArgs e)
        {
            ChangeThisParentVisible();
        }

        void ChangeThisParentVisible()
        {
            _parentFormVisible = ParentForm.Visible;
            SetVisibilityOfFeedbackButton();
        }

        void SetVisibilityOfFeedbackButton()
        {
            // In the designer the balloon is never opened or closed.
            if (DesignMode)
            {
                return;
            }
            // All three must hold to show; because of the && order, ParentForm is read only once
            // the form is known to be visible, so a null form does not throw here.
            if (_activateSurveyButtonBalloonUserControl.Button.FeedbackSurvey.IsNewSurveySelected && _parentFormVisible && !ParentForm.IsDisposed)
            {
                // CreateBalloon does nothing when a balloon exists, so repeated events reuse the
                // open balloon.
                CreateBalloon();
                ShowBalloon();
                return;
            }
            CloseBalloon();
        }

        void CloseBalloon()
        {
            if (_balloonForm != null)
            {
                // Taken out before Close, because closing a shown modeless form disposes it with
                // its child controls, and this user control is reused by the next balloon.
                _balloonForm.Controls.Remove(_activateSurveyButtonBalloonUserControl);
                _balloonForm.Owner = null;
                _balloonForm.Close();
                _balloonForm = null;
            }
        }

        void CreateBalloon()
        {
            if (_balloonForm == null)
            {
                _balloonForm = new BalloonForm();
                _balloonForm.CastShadow = false;
                _balloonForm.Activatable = true;
                _balloonForm.FadeOutDuration = 0;

                _balloonForm.Controls.Add(_activateSurveyButtonBalloonUserControl);

                // Hooks the current form's size and location events and places the balloon before
                // it is first shown.
                StartAdaptingBalloonLocation();

                // Taken off first, so a balloon built again adds no second handler.
                ParentFormChanged -= ActivateSurveyBalloonComponent_ParentFormChanged;
                ParentFormChanged += ActivateSurveyBalloonComponent_ParentFormChanged;
            }
        }

        void ShowBalloon()
        {
            if (_balloonForm.Visible)
            {
                // Show throws on a form already shown; a shown balloon only takes the current owner.
                _balloonForm.Owner = ParentForm;
            }
            else if (ParentForm != null)
            {
                // Shown as an owned form, so it stays above that form and is minimised with it.
                _balloonForm.Show(ParentForm);
            }
            else
            {
                _balloonForm.Show();
            }

            // Repositioned on every show, including when a visible balloon only receives a new
            // owner.
            SetBalloonLocation();
        }

        /// <summary>
        /// Added by CreateBalloon; it moves size and location tracking from the previous form to
        /// the new one and hands the balloon to the new owner.
        /// </summary>
        void ActivateSurveyBalloonComponent_ParentFormChanged(object sender, System.EventArgs e)
        {
            if (_previousParentForm != null)
            {
                _previousParentForm.LocationChanged -= ParentForm_SizeOrLocationChanged;
                _previousParentForm.SizeChanged -= ParentForm_SizeOrLocationChanged;
            }

            StartAdaptingBalloonLocation();

            // The balloon may have been closed since this handler was added.
            if (_balloonForm != null)
            {
                _balloonForm.Owner = ParentForm;
            }

            _previousParentForm = ParentForm;
        }

        void StartAdaptingBalloonLocation()
        {
            if (ParentForm != null)
            {
                // Removing before adding keeps at most one subscription per event, however often
                // this runs for the same form.
                ParentForm.SizeChanged -= ParentForm_SizeOrLocationChanged;
                ParentForm.LocationChanged -= ParentForm_SizeOrLocationChanged;
                ParentForm.SizeChanged += ParentForm_SizeOrLocationChanged;
                ParentForm.LocationChanged += ParentForm_SizeOrLocationChanged;

                SetBalloonLocation();
            }
        }

        void ParentForm_SizeOrLocationChanged(object sender, System.EventArgs e)
        {
            SetBalloonLocation();
        }

        void SetBalloonLocation()
        {
            if (ParentForm != null)
            {
                if (_balloonForm != null)
                {
                    _balloonForm.Location = CreateBalloonLocation();
                }
            }
        }

        Point CreateBalloonLocation()
        {
            // The client point (ClientSize.Width, 0) is the top-right corner of the client area:
            // for a client area 800 wide whose origin is at screen (100, 130), the balloon's
            // top-left goes to (900, 130).
            return ParentForm.PointToScreen(new Point(ParentForm.ClientSize.Width, 0));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (disposing)
            {
                // Leaving the form closes the balloon and takes the handlers off it.
                ParentForm = null;
                // Disposed after ParentForm = null has closed any balloon and taken this control
                // out of it.
                _activateSurveyButtonBalloonUserControl.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
        }
    }
}
