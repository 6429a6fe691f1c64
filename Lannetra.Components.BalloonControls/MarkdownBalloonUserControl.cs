/*
 * Wraps a markdown label inside a balloon control and passes the markdown text and the
 * unsorted-list bullet style straight through to that label, so the balloon keeps no copy of
 * either value.
 */
using System.ComponentModel;

namespace Lannetra.Components.BalloonControls
{
    public partial class MarkdownBalloonUserControl : BalloonUserControl
    {
        public MarkdownBalloonUserControl()
        {
            InitializeComponent();
            // Replaces the label background set in InitializeComponent with the balloon's own
            // BackColor, so the label blends into the balloon.
            markdownLabel1.BackColor = BackColor;
        }

        public MarkdownBalloonUserControl(IContainer container)
            : this()
        {
            container.Add(this);
        }

        public string MarkdownText
        {
            get { return markdownLabel1.MarkdownText; }
            set { markdownLabel1.MarkdownText = value; }

        }

        [Description("Specifies the bullet style used for unsorted lists")]
        [Category("Appearance")]
        [DefaultValue(MarkdownLabel.MarkdownToRtf.UnsortedListBulletStyles.ArialUnicode)]
        public MarkdownLabel.MarkdownToRtf.UnsortedListBulletStyles UnsortedListBulletStyle
        {
            get { return markdownLabel1.UnsortedListBulletStyle; }
            set { markdownLabel1.UnsortedListBulletStyle = value; }
        }
    }
}
