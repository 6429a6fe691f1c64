namespace Lannetra.Common.Sepa.GenerationWizard.Properties
{
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// Access to the strings in Resources.resx.
    /// </summary>
    internal class Resources
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("Lannetra.Common.Sepa.GenerationWizard.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static CultureInfo Culture { get; set; }

        internal static string InformationReadConfirmationText => ResourceManager.GetString("InformationReadConfirmationText", Culture);

        internal static string QueryCancelText => ResourceManager.GetString("QueryCancelText", Culture);

        internal static string QueryCancelText2 => ResourceManager.GetString("QueryCancelText2", Culture);

        internal static string ErrorOccured => ResourceManager.GetString("ErrorOccured", Culture);

        internal static string ExportedSuccesfull => ResourceManager.GetString("ExportedSuccesfull", Culture);

        internal static string ExportedFailed => ResourceManager.GetString("ExportedFailed", Culture);

        internal static string SaveButtonText => ResourceManager.GetString("SaveButtonText", Culture);

        internal static string NextButtonTextDefault => ResourceManager.GetString("NextButtonTextDefault", Culture);

        internal static string NextButtonTextAcceptValues => ResourceManager.GetString("NextButtonTextAcceptValues", Culture);
    }
}
