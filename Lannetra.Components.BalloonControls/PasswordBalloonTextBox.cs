namespace Lannetra.Components.BalloonControls
{
    /// <summary>
    /// Password box whose balloon shows the rules checklist and the quality bar of the typed text.
    /// </summary>
    public class PasswordBalloonTextBox : BalloonTextBox
    {
        public PasswordBalloonTextBox()
            : base(typeof(PasswordBalloonUserControl))
        {
            UseSystemPasswordChar = true;
        }

        public PasswordQuality PasswordQuality { get; set; } = new PasswordQuality();

        protected override void CreateBalloon()
        {
            base.CreateBalloon();
            ((PasswordBalloonUserControl)Balloon).passwordQuality = PasswordQuality;
        }
    }

    /// <summary>
    /// Box for the repeated password whose balloon tells whether it equals TextboxToCheckAgainst.
    /// </summary>
    public class PasswordRepeatBalloonTextBox : BalloonTextBox
    {
        public PasswordRepeatBalloonTextBox()
            : base(typeof(PasswordRepeatBalloonUserControl))
        {
            UseSystemPasswordChar = true;
        }

        public IPasswordControl TextboxToCheckAgainst { get; set; }

        public string ContentName { get; set; } = "Passwörter";

        protected override void CreateBalloon()
        {
            base.CreateBalloon();
            var balloon = (PasswordRepeatBalloonUserControl)Balloon;
            balloon.TextboxToCheckAgainst = TextboxToCheckAgainst;
            balloon.ContentName = ContentName;
        }
    }
}
