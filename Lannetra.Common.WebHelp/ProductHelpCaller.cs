/*
 * Exposes one lazily created, COM-visible instance that passes help requests to
 * HelpCaller.Instance. Before each forwarded call it makes sure
 * StaticConfiguration.ProductInfoProvider holds a ProductInfoProvider. ShowHelp converts the
 * returned int to HelpTargetLocation and logs one telemetry entry per call. HtmlHelpEmulation
 * returns its int result unchanged.
 */
using System.Runtime.InteropServices;

namespace Lannetra.Common.WebHelp
{
    [ComVisible(true), Guid("FF3A15D6-FBFC-4D5E-94C1-FB599E637B94"), ProgId("Lannetra.Common.WebHelp.ProductHelpCaller")]
    public class ProductHelpCaller
    {
        private static ProductHelpCaller _instance;
        private static bool _productInfoProviderSet = false;

        public static ProductHelpCaller Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ProductHelpCaller();
                }
                return _instance;
            }
        }

        public ProductHelpCallerFactory.HelpTargetLocation ShowHelp(string chmFilePath, string target, bool isTargetHelpPage)
        {
            InitProductInfoProvider();

            // The int maps to HelpTargetLocation by value (0 Unknown, 1 Web, 2 Local), and the out
            // value is discarded.
            var result = (ProductHelpCallerFactory.HelpTargetLocation)HelpCaller.Instance.ShowHelp(chmFilePath, target, isTargetHelpPage, out _);
            // Success is a web result, i.e. a help page was opened. Every other outcome is recorded
            // as Fail.
            var success = result == ProductHelpCallerFactory.HelpTargetLocation.Web;
            Telemetry.RecordHelpCall(chmFilePath, target, success);

            return result;
        }
        
        /// <summary>
        /// A static flag limits this to one assignment per process, so later calls keep any
        /// provider that was assigned elsewhere afterwards.
        /// </summary>
        private static void InitProductInfoProvider()
        {
            if (!_productInfoProviderSet)
            {
                StaticConfiguration.ProductInfoProvider = new ProductInfoProvider();
                _productInfoProviderSet = true;
            }
        }

        // Aufrufe der HTML-Hilfe simulieren, falls nur eine Referenz auf das Produkt-Help-Assembly vorliegt
        internal int HtmlHelpEmulation(System.IntPtr hWndCaller, string chmFilePath, int hhCommand, int data)
        {
            InitProductInfoProvider();
            return HelpCaller.Instance.HtmlHelpEmulation(hWndCaller, chmFilePath, hhCommand, data);
        }
    }
}
