using System.IO;
using System.Text;
using System.Xml.Linq;

namespace Lannetra.Components.EBanking.Common;

public static class Helper
{
    public static Stream StreamFromString(string text) => new MemoryStream(Encoding.UTF8.GetBytes(text));

    /// <summary>The XML indented for the log; text that is no XML comes back as it is.</summary>
    public static string FormatXml(this string xml)
    {
        try
        {
            return XDocument.Parse(xml).ToString();
        }
        catch
        {
            return xml;
        }
    }
}
