namespace Lannetra.Components.GlobalInterfaces.Update2X
{
    /// <summary>
    /// Text and link content for the update bar. NewsId ties the bar to the news entry it
    /// advertises.
    /// </summary>
    public interface IUpdateBarText
    {
        string Titel { get; set; }
        string Message { get; set; }
        string LinkText { get; set; }
        string NewsId { get; set; }
        string WebLinkUrl { get; set; }
        /// <summary>
        /// show bar at startup after visit of news
        /// </summary>
        void Activate(bool showBar);
        /// <summary>
        /// refresh asynchron
        /// </summary>
        void ReloadNews();
    }
}
