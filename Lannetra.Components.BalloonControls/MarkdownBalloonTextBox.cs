using System;
using System.Windows.Forms;

namespace Lannetra.Components.BalloonControls
{
    /// <summary>
    /// Variant whose balloon is a MarkdownBalloonUserControl that is given the typed text.
    /// </summary>
    public class MarkdownBalloonTextBox : BalloonTextBox
    {
        public MarkdownBalloonTextBox()
        {
            InitializeComponent();
            // Replaces the type set by the base constructor; the new type is used from the next
            // CreateBalloon on.
            this.BalloonUserControlType = typeof(MarkdownBalloonUserControl);
            this.TextChanged += MarkdownBalloonTextBox_TextChanged;
        }

        /// <summary>
        /// The base constructor subscribed first, so UpdateContent runs before MarkdownText is set
        /// on each change.
        /// </summary>
        private void MarkdownBalloonTextBox_TextChanged(object sender, EventArgs e)
        {
            var balloon = Balloon as MarkdownBalloonUserControl;
            if (balloon != null)
            {
                balloon.MarkdownText = Text;
            }
        }

        protected override void ShowBalloon()
        {
            base.ShowBalloon();

            var balloon =  Balloon as MarkdownBalloonUserControl;
            if (balloon != null)
            {
                // The balloon opens with the typed text; later changes follow through TextChanged.
                balloon.MarkdownText = Text;
                balloon.Visible = true;
            }
        }

        #region Vom Komponenten-Designer generierter Code


        /// <summary> 
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Komponenten-Designer generierter Code

        /// <summary> 
        /// Erforderliche Methode für die Designerunterstützung. 
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // MarkdownBalloonTextBox
            // 
            this.ResumeLayout(false);

        }
        #endregion
        #endregion
    }
}
