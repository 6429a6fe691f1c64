namespace Lannetra.Common.Sepa.DataProvider.Interfaces
{
    using Lannetra.Common.Sepa.DataExchangeContainer.Interfaces;

    /// <summary>
    /// Implemented by each application that keeps bank details: it loads its bank items and saves
    /// back the ones marked for saving. Registered as an extender of the extension point
    /// "Lannetra.Common.Sepa.DataProviderPlugIn".
    /// </summary>
    public interface ILannetraCommonSepaDataProvider
    {
        string ApplicationName { get; }
        string ActiveCompanyName { set; }
        string ActiveApplicationShortName { set; }
        IBankList LoadData();
        void SaveData(IBankList bankList);
    }

    /// <summary>
    /// One extender of "Lannetra.Common.Sepa.DataProviderPlugIn": the kernel component that is the
    /// provider, and the context ("All" for any) and application it serves.
    /// </summary>
    public class SepaDataProviderPlugInExtension
    {
        public string ContextName { get; set; }
        public string ApplicationShortName { get; set; }
        public string ComponentName { get; set; }
    }
}
