namespace Lannetra.Common.WebHelp
{
    /// <summary>
    /// Product information for a help call: the material number that selects the help folder and
    /// the smart link text for extension URLs.
    /// </summary>
    public interface IProductInfoProvider
    {
        string GetMatNoForHelpCall();
        string GetSmartLinkText();
    }
}
