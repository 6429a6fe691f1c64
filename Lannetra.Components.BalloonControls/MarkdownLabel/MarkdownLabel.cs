namespace Lannetra.Components.BalloonControls.MarkdownLabel
{
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing;
	using System.Linq;
	using System.Text;
	using System.Text.RegularExpressions;
	using System.Windows.Forms;

    /// <summary>
    /// Label that displays markdown formatted text.
    /// </summary>
    [DefaultProperty("MarkdownText")]
    public class MarkdownLabel : RichTextBoxEx
    {
        /// <summary>Required designer variable.</summary>
        private readonly IContainer components;
        private List<string> markdownLines = new List<string>();

		#region Membervariables

		/// <summary>Auto size the control. If true 
		/// the label will resize depending on its content</summary>
		private bool _autoSize = false;

        /// <summary>The last content resized size. This size
        /// is stored because the rich text control is not resized
        /// if the AutoSize property is not set</summary>
        private Size? _lastContentRequestedSize;


        /// <summary>Bullet style string to use</summary>
        private MarkdownToRtf.UnsortedListBulletStyles _unsortedListBulletStyle;

        /// <summary>Indent width for human indented rows (eg. wrapped lists)</summary>
        private float _indentWidth = 1;

        #endregion Membervariables


        /// <summary>Initializes a new instance of the <see cref="MarkdownLabel"/> class.</summary>
        /// <exception>no exceptions</exception>
        public MarkdownLabel()
        {
            // The designer's fixed size comes first, so the size fitted by the first render stays.
            InitializeComponent();
            // Subscribed before the properties below are set, because each of them renders and can
            // raise ContentsResized, so the first size requests are already handled.
            ContentsResized += new ContentsResizedEventHandler(MarkdownControl_ContentsResized);
            // AutoSizeEx is set before the first render so that the render's size request resizes
            // the control instead of only being stored.
            AutoSizeEx = true;
            MarkdownText = "MarkdownLabel";
            // The field starts at Dash, so this value differs and renders the text a second time
            // with the medium dot.
            UnsortedListBulletStyle = MarkdownToRtf.UnsortedListBulletStyles.MediumDot;
        }


        /// <summary>Gets/Sets the markdown lines. Each line is a string.</summary>
        /// <exception>no exceptions</exception>
        public List<string> MarkdownLines
        {
            get { return markdownLines; }
            set
            {
                markdownLines = value;
                DisplayNewMarkdown();
            }
        }

        /// <summary>Gets/Sets the markdown text. Lines are delimited via the Environment.NewLine string.</summary>
        /// <exception>no exceptions</exception>
        [Category("Appearance"), Description("The Markdown formatted text associated with the control"), Editor("System.ComponentModel.Design.MultilineStringEditor, System.Design", "System.Drawing.Design.UITypeEditor")]
        public string MarkdownText
        {
            get
            {
                // A null or empty list yields an empty string.
                if ((markdownLines?.Count ?? -1) > 0)
                {
                    StringBuilder sb = new StringBuilder();
                    foreach (string line in MarkdownLines)
                    {
                        // AppendLine ends every line with Environment.NewLine, the last one
                        // included. The setter drops the resulting trailing empty element, so
                        // ["a","b"] becomes "a\r\nb\r\n" and reads back as ["a","b"].
                        sb.AppendLine(line);
                    }
                    return sb.ToString();
                }
                return string.Empty;
            }
            set
            {
                // "\r\n" is tried first so that a CRLF pair counts as one break. A null value
                // throws ArgumentNullException here, before any rendering.
                markdownLines = Regex.Split(value, "\r\n|\r|\n").ToList();
                // Only one trailing empty element is removed, and never the only one. "" stays a
                // single empty line, and "a\n\n" becomes ["a",""].
                if (string.IsNullOrEmpty(markdownLines[markdownLines.Count - 1]) && markdownLines.Count > 1)
                {
                    markdownLines.RemoveAt(markdownLines.Count - 1);
                }
                DisplayNewMarkdown();
            }
        }


        /// <summary>Determines whether the <see cref="MarkdownLabel"/> is auto sized.</summary>
        /// <exception>no exceptions</exception>
        [Description("If true the label will change its size to fit its content."), Category("Layout"), DefaultValue(true)]
        public bool AutoSizeEx
		{
			get
			{
				return _autoSize;
			}
			set
			{
				_autoSize = value;
				if (_autoSize)
				{
                    //make space without remaining space after using AutoSizeEx
                    if (_lastContentRequestedSize != null)
                    {
                        // Restores the content size that was recorded while auto-size was off.
                        Size = _lastContentRequestedSize.Value;
                    }
                    // Without scroll bars and wrapping, the content rectangle reports the
                    // unwrapped text size, and the control then takes that size. Turning
                    // AutoSizeEx off restores neither setting.
                    ScrollBars = RichTextBoxScrollBars.None;
					WordWrap = false;
				}
			}
		}


        /// <summary>Gets/sets the unsorted list bullet style.</summary>
        [Description("Specifies the bullet style used for unsorted lists"), Category("Appearance"), DefaultValue(MarkdownToRtf.UnsortedListBulletStyles.MediumDot)]
        public MarkdownToRtf.UnsortedListBulletStyles UnsortedListBulletStyle
        {
            get { return _unsortedListBulletStyle; }
            set
            {
                if (_unsortedListBulletStyle != value)
                {
                    _unsortedListBulletStyle = value;
                    DisplayNewMarkdown();
                }
            }
        }

		/// <summary> Gets/sets the relative indentation width. </summary>
        [Description("Specifies the relative indent width used lists and indented text."), Category("Appearance"), DefaultValue(1)]
		public float IndentWidth
		{
			get { return _indentWidth; }
			set
			{
				// This is an exact float comparison, so any different value re-renders.
				if (value != _indentWidth)
				{
					_indentWidth = value;
					DisplayNewMarkdown();
				}
			}
		}

		#region Text

		/// <summary>Override of the Text property. This is not used for this class.</summary>
		[Browsable(false), Bindable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override string Text
		{
			get { return base.Text; }
			set { base.Text = value; }
		}

		#endregion Text

		#region Implementation

        /// <summary>Size change handler</summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MarkdownControl_ContentsResized(object sender, ContentsResizedEventArgs e)
        {
            // With auto-size off, the control keeps its size and only the requested size is
            // stored.
            if (_autoSize)
            {
                //changes the label size to the content size
                RichTextBox control = (RichTextBox)sender;
                // sender is this control, because the handler is attached only to its own event.
                control.Height = e.NewRectangle.Height;
                control.Width = e.NewRectangle.Width;
            }
            else
            {
                //save the content size for use if AutoSize is set to true
                _lastContentRequestedSize = e.NewRectangle.Size;
            }
        }

        /// <summary>Converts and displays the current markdown text</summary>
        private void DisplayNewMarkdown()
		{
			// A new converter is created per render because it holds per-line parse state in
			// fields. LineSpacing stays 0, so no extra line spacing is added.
			var converter = new MarkdownToRtf
			{
				UnsortedListBulletStyle = UnsortedListBulletStyle,
				IndentWidth = IndentWidth,
			};

			try
			{
				Rtf = converter.ToRtf(MarkdownLines, Font);
			}
			catch (System.ArgumentException)
			{
				// The markdown lines are kept; only the displayed text is replaced by this
				// message.
				Text = "ArgumentException: The markdown text could not be converted to Rtf. Check the format of the text.";
			}
		}

        /// <summary>Clean up any resources being used.</summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>Required method for Designer support - do not modify
        /// the contents of this method with the code editor.</summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            //
            // MarkdownLabel
            //
            this.Size = new Size(5, 5);
            this.ResumeLayout(false);
        }

        #endregion Component Designer generated code

        #endregion Implementation
    }
}
