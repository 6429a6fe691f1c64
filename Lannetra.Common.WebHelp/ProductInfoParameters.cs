using LxContextHelpManagerLib;

namespace Lannetra.Common.WebHelp
{
    /// <summary>
    /// Each setter copies its value into ReplacementProductInfoParameters. Assign through the
    /// properties, not the fields, to keep both in step.
    /// </summary>
    public static class ProductInfoParameters
    {
        // Falls die Projekt-NR für den Web-Hilfeaufruf übergeben wird, übernimmt die App-Nr den Wert, der ansonsten vom Kontexthilfe-Aufruf bezogen wird
        private static string _appMatNoOverride;
        /// <summary>
        /// ProductInfoProvider reads this only while ProductMatNoOverride is non-empty. Set alone,
        /// it has no effect.
        /// </summary>
        public static string AppMatNoOverride
        {
            get { return _appMatNoOverride; }
            set
            {
                _appMatNoOverride = value;
                ReplacementProductInfoParameters.AppMatNoOverride = value;
            }
        }

        // Falls die Produkt-VS-Projekt-NR für den Web-Hilfeaufruf übergeben wird, übernimmt die "Produkt-NR" den Wert, der ansonsten vom Kontexthilfe-Aufruf bezogen wird
        private static string _productMatNoOverride;
        public static string ProductMatNoOverride
        {
            get { return _productMatNoOverride; }
            set
            {
                _productMatNoOverride = value;
                ReplacementProductInfoParameters.ProductMatNoOverride = value;
            }
        }
    }
}
