/*
 * Shows whether a repeated entry matches the password in another control, using a check or cross
 * icon and a sentence built from ContentName.
 */
using Lannetra.Components.BalloonControls.Properties;

namespace Lannetra.Components.BalloonControls
{
    internal partial class PasswordRepeatBalloonUserControl : BalloonUserControl
    {
        public PasswordRepeatBalloonUserControl()
        {
            InitializeComponent();
        }

        public PasswordRepeatBalloonUserControl(System.ComponentModel.IContainer container)
            : this()
        {
            container.Add(this);
        }

        public IPasswordControl TextboxToCheckAgainst { get; set; }
        public string ContentName { get; set; }
        public bool PasswordsAreEqual { get; set; }

        public override void UpdateContent(string text)
        {
            // Without a control to compare against, nothing is updated and PasswordsAreEqual keeps
            // its previous value. The comparison is exact, case-sensitive string equality.
            if (TextboxToCheckAgainst != null)
            {
                PasswordsAreEqual = TextboxToCheckAgainst.Password == text;
                if (PasswordsAreEqual)
                {
                    passwordMatchLabel.Text = $"Die {ContentName} stimmen überein.";
                    pictureBox1.Image = Resources.Checkmark;
                }
                else
                {
                    passwordMatchLabel.Text = $"Die {ContentName} stimmen nicht überein.";
                    pictureBox1.Image = Resources.X_Red;
                }
            }
        }
    }
}
