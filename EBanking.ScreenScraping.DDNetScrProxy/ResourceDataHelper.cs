/*
 * Looks up strings by name in the DDNetScrResources resource set of this assembly through one
 * ResourceManager built once by the static constructor.
 */
using System.Reflection;
using System.Resources;


namespace EBanking.ScreenScraping.DDNetScrProxy
{
    public class ResourceDataHelper
    {
        private static ResourceManager m_resManager;

        static ResourceDataHelper()
        {
            m_resManager = new ResourceManager("DDNetScrResources", Assembly.GetExecutingAssembly());
        }

        public static string GetString(string sResName)
        {
            return m_resManager.GetString(sResName);
        }
    }
}
