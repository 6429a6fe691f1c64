/*
 * Implements IProductInfoProvider, the object ProductHelpCaller installs in StaticConfiguration.
 * When a product override is set, the material and application numbers come from the
 * ProductInfoParameters overrides. Otherwise they come from a lazily created LXContextHelpManager,
 * which GetSmartLinkText also uses to fill placeholder tags.
 */
using LxContextHelpManagerLib;
using System;
using System.Runtime.InteropServices;

namespace Lannetra.Common.WebHelp
{
    internal class ProductInfoProvider : IProductInfoProvider
    {
        ILXContextHelpManager _contextHelpManager;
        private ILXContextHelpManager ContextHelp
        {
            get
            {
                _contextHelpManager ??= new LXContextHelpManager();
                return _contextHelpManager;
            }
        }

        public static string AppMatNoOverride => ProductInfoParameters.AppMatNoOverride;

        public static string ProductMatNoOverride => ProductInfoParameters.ProductMatNoOverride;

        public string GetMatNoForHelpCall()
        {
            string appNr;
            string materialNr;

            // Falls Projekt-NR bzw. Applikations-NR für den Web-Hilfeaufruf überschrieben / vorgegeben werden soll
            if (!string.IsNullOrEmpty(ProductMatNoOverride))
            {
                // Only ProductMatNoOverride chooses this branch. An AppMatNoOverride set on its
                // own is ignored, and a null AppMatNoOverride here yields just the material
                // number.
                appNr = AppMatNoOverride;
                materialNr = ProductMatNoOverride;
            }
            // Falls `ProductMatNoOverride` nicht gesetzt ist, Kontexthilfe-Aufruf heranziehen
            else
            {
                appNr = ContextHelp.GetApplicationValue("ApplicationNr");
                materialNr = ContextHelp.GetApplicationValue("MaterialNr");
            }

            if (string.IsNullOrEmpty(materialNr))
            {
                // An empty material number throws in either branch, including when an override
                // supplied it.
                throw new InvalidOperationException("ContextHelp returns empty ApplicationNr and MaterialNr, ContextHelp not initialized?");
            }
            else if (string.IsNullOrEmpty(appNr) || appNr == materialNr)
            {
                return materialNr;
            }

            // Example: appNr "A1" and materialNr "M9" give "M9:A1". An empty appNr, or one equal
            // to "M9", gives just "M9".
            return $"{materialNr}:{appNr}";
        }

        /// <summary>
        /// The context help manager replaces each #tag# in this query string with its own values.
        /// </summary>
        public string GetSmartLinkText() => ContextHelp.ReplaceTags("product=#product#&version=#version#&application=#application#&components=#components#");
    }
}
