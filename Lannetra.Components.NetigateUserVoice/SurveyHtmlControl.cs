namespace Lannetra.Components.NetigateUserVoice
{
    /// <summary>
    /// The host's HTML control that shows the survey page.
    /// </summary>
    public class SurveyHtmlControl : AxLxHtmlCtl.AxLxHtmlControl
    {
    }
}
