namespace Lannetra.Components.BalloonControls
{
    /// <summary>
    /// A control holding a password in clear text, e.g. the box a repeated entry is checked against.
    /// </summary>
    public interface IPasswordControl
    {
        string Password { get; }
    }

    /// <summary>
    /// Marks a password rating such as PasswordQuality.
    /// </summary>
    public interface IPasswordQuality
    {
    }
}
