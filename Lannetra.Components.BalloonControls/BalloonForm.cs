/*
 * Provides a borderless window, kept off the taskbar and placed by hand, that hosts a balloon
 * control and can refuse activation. CastShadow and Activatable take effect through CreateParams,
 * so they apply only to a window handle created after they are set. WndProc also checks
 * Activatable on every mouse-activation message. A close that no handler cancels starts a fade-out
 * animation lasting FadeOutDuration milliseconds.
 */
using Lannetra.Components.AnimateControl;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Lannetra.Components.BalloonControls
{
    public class BalloonForm : Form
    {
        #region win32 messages

        /// <summary>
        /// Default fade-out length in milliseconds. The constructor and the DefaultValue attribute
        /// of FadeOutDuration both use it, so the designer treats 50 as unchanged.
        /// </summary>
        private const int _defaultFadeOutDuration = 50;

        private const int WM_LBUTTONDOWN = 0x201;
        private const int WM_NCLBUTTONDOWN = 0xA1;
        private const int WM_MOUSEACTIVATE = 0x0021;
        private const Int32 MA_NOACTIVATEANDEAT = 0x0004;
        #endregion

        #region consts
        // ReSharper disable InconsistentNaming
        private const int CS_DROPSHADOW = 0x20000;
        private const int WS_EX_TRANSPARENT = 0x00000020;
        private const int WS_EX_TOOLWINDOW = 0x00000080;
        private const int WS_EX_LAYERED = 0x00080000;
        private const int WS_EX_NOACTIVATE = 0x08000000;
        // ReSharper restore InconsistentNaming

        #endregion consts

        private System.ComponentModel.IContainer components;

        public BalloonForm()
        {
            InitializeComponent();

            FadeOutDuration = _defaultFadeOutDuration;
        }

        [Category("Appearance"),
        Description("When this Property is true the Form will throw the Windows default shadow.")]
        public bool CastShadow { get; set; }

        [Category("Behaviour"),
        Description("When this Property is set to false the Form will not be activated when clicked on.")]
        public bool Activatable { get; set; }

        [Category("Appearance"),
        Description("The duration of the fade out animation in ms."),
        DefaultValue(_defaultFadeOutDuration)]
        public int FadeOutDuration { get; set; }

        protected override void WndProc(ref Message m)
        {
            // A non-activatable form answers mouse activation with MA_NOACTIVATEANDEAT. Windows
            // then neither activates it nor passes the click on, and focus stays with the window
            // that had it.
            if (m.Msg == WM_MOUSEACTIVATE && !Activatable)
            {
                m.Result = (IntPtr)MA_NOACTIVATEANDEAT;
            }
            else
            {
                base.WndProc(ref m);
            }

        }

        /// <summary>
        /// Windows Forms reads these parameters when it creates the handle. Changing CastShadow or
        /// Activatable later has no effect until the handle is recreated.
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                var baseParams = base.CreateParams;

                if (CastShadow)
                {
                    baseParams.ClassStyle |= CS_DROPSHADOW;
                }

                if (!Activatable)
                {
                    baseParams.ExStyle |= WS_EX_NOACTIVATE;
                }

                return baseParams;
            }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);

            // The fade-out runs only when the close went ahead, so a cancelled close leaves the
            // form untouched.
            if (!e.Cancel)
            {
                this.Animate(FadeOutDuration, AnimateControl.AnimateControl.AnimationType.FadeOut);
            }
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
            SuspendLayout();
            // 
            // BalloonForm
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.FromArgb(64, 64, 64);
            ClientSize = new Size(120, 78);
            FormBorderStyle = FormBorderStyle.None;
            Name = "BalloonForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            Text = "Balloon_Form";
            ResumeLayout(false);
        }
    }
}
