using System;
using System.Xml;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace GlobalInterfaces.OfflineNews
{
    /// <summary>
    /// Interface for creating a Xamlpart offline news.
    /// </summary>
    public interface IIOfflineNewsElement
    {
        /// <summary>
        /// Returns a news item.
        /// </summary>
        /// <param name="helper">The helper instance.</param>
        /// <param name="baseHtmlPath">Used for html news.</param>
        /// <returns>And instance of an IOfflineNewsElement.</returns>
        IOfflineNewsItem GetOfflinenNewsItem(IOfflineNewsHelper helper, string baseHtmlPath);
    }

    /// <summary>
    /// Interface for the news element. Transforms from data to xml.
    /// </summary>
    public interface IOfflineNewsItem
    {
        /// <summary>
        /// Yet not exactly used from Siz. Add timestamp to guid and there is frequent requests and no caching of news. 
        /// </summary>
        string Guid { get; }
        /// <summary>
        /// The news headline.
        /// </summary>
        string Title { get; }
        /// <summary>
        /// Product the new is for.
        /// </summary>
        string ProductName { get; }
        /// <summary>
        /// Description that shows when user uses tooltip on news.
        /// </summary>
        string Description { get; }
        /// <summary>
        /// Should this news auto open. Siz autoselects IIMportant news with no Vip 4 status.
        /// </summary>
        bool Autoselect { get; }
        /// <summary>
        /// Used in section news.
        /// </summary>
        string HeaderTitle { get; }
        /// <summary>
        /// Is this news new or legacy? Siz only
        /// </summary>
        bool Vip { get; }
        /// <summary>
        /// Type of news html, link, download.
        /// </summary>
        string TypeAttribute { get; }
        /// <summary>
        /// Returns XmlElement.
        /// </summary>
        /// <param name="doc">XmlDocument instance.</param>
        /// <returns></returns>
        XmlElement GetXmlElement(XmlDocument doc);
    }

    /// <summary>
    /// The main Helper class that generates the XmlFile.
    /// </summary>
    public interface IOfflineNewsHelper
    {
        /// <summary>
        /// Inits the helper. Can be called multiple times. Writing all files into own folder. Reg key is checked for product. Singleton design.
        /// </summary>
        /// <param name="productNameInRegistry">Key for reg key for the path.</param>
        /// <param name="fileNameForNews">Name for the xml news.</param>
        void Init(string productNameInRegistry, string fileNameForNews);

        /// <summary>
        /// Adds a newNewsItem instance to the file. (Adds a news entry)
        /// </summary>
        /// <param name="newNewsElement">The instance.</param>
        void AddElement(IIOfflineNewsElement newNewsElement);

        /// <summary>
        /// We need to thin out xml source for offline news. Can create real problems for XmlDocument class.
        /// </summary>
        /// <param name="filename">Filename for replace.</param>
        /// <returns>The valid filename.</returns>
        string GetValidNewsFilename(string filename);
        /// <summary>
        /// Adds the dasi news entry to the news xml.
        /// </summary>
        /// <param name="percentFullSpace"></param>
        void AddOnlineDasiNews(int percentFullSpace);
        /// <summary>
        /// All files using Init and AddElement are being tranlated to xml files to be used in JS and HTML.
        /// </summary>
        /// <returns>A string list of all generated files.</returns>
        Task<List<string>> GenerateAllRequiredFiles();
        /// <summary>
        /// Creates the siz news items and been sure that user sees needed news. (Call before AddOnlineDasiNews).
        /// </summary>
        /// <param name="redAreas"></param>
        /// <param name="yellowAreas"></param>
        void AddSizNews(IEnumerable<string> redAreas, IEnumerable<string> yellowAreas);
    }


}
