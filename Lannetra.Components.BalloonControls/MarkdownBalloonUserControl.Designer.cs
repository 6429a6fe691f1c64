namespace Lannetra.Components.BalloonControls {
    partial class MarkdownBalloonUserControl
    {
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MarkdownBalloonUserControl));
            this.panel1 = new System.Windows.Forms.Panel();
            this.markdownLabel1 = new Lannetra.Components.BalloonControls.MarkdownLabel.MarkdownLabel();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.AutoSize = true;
            this.panel1.Controls.Add(this.markdownLabel1);
            this.panel1.Location = new System.Drawing.Point(11, 11);
            this.panel1.Margin = new System.Windows.Forms.Padding(10);
            this.panel1.Name = "panel1";
            this.panel1.Padding = new System.Windows.Forms.Padding(1);
            this.panel1.Size = new System.Drawing.Size(95, 22);
            this.panel1.TabIndex = 24;
            // 
            // markdownLabel1
            // 
            this.markdownLabel1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(250)))), ((int)(((byte)(250)))), ((int)(((byte)(250)))));
            this.markdownLabel1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.markdownLabel1.Location = new System.Drawing.Point(4, 4);
            this.markdownLabel1.MarkdownLines = ((System.Collections.Generic.List<string>)(resources.GetObject("markdownLabel1.MarkdownLines")));
            this.markdownLabel1.MarkdownText = "MarkdownLabel\r\n";
            this.markdownLabel1.Name = "markdownLabel1";
            this.markdownLabel1.ReadOnly = true;
            this.markdownLabel1.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.None;
            this.markdownLabel1.Size = new System.Drawing.Size(87, 14);
            this.markdownLabel1.TabIndex = 4;
            this.markdownLabel1.WordWrap = false;
            // 
            // MarkdownBalloonUserControl
            // 
            this.ArrowSide = Lannetra.Components.BalloonControls.ArrowSide.None;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.Controls.Add(this.panel1);
            this.Name = "MarkdownBalloonUserControl";
            this.Size = new System.Drawing.Size(117, 44);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Panel panel1;
        private MarkdownLabel.MarkdownLabel markdownLabel1;
    }
}
