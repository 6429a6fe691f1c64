namespace Lannetra.Components.NetigateUserVoice
{
    /// <summary>
    /// The two images of the survey button: the icon alone or the icon with its label.
    /// </summary>
    public enum ButtonSize
    {
        Collapsed,
        Expanded
    }
}
