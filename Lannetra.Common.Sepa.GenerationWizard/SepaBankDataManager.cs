/*
 * Gathers bank items from SEPA data-provider plug-ins found through an extension point, checks or
 * fills each item's IBAN and BIC with an IBAN converter, and writes items back through the same
 * providers. The expected order is LoadAllData, then GenerateIbanBicForAllBankItems, then
 * SaveAllData once the caller has set MarkedForSaving on items. The provider-to-list dictionary
 * built by the load is the state that the other two steps walk. Generation sorts items into result
 * lists. The saved/not-saved split of Clear and Corrected items is built on first read and dropped
 * again by generation or saving. Events report progress for loading, generation and saving.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Tallatix.BusinessComponents.Core.Objects;
using Tallatix.BusinessComponents.Administration.Objects;
using Tallatix.BusinessComponents.Administration.Constants;
using System.Windows.Forms;
using Lannetra.Common.Sepa.DataProvider.Interfaces;
using Lannetra.Common.Sepa.DataExchangeContainer.Interfaces;
using Lannetra.Common.Sepa.DataExchangeContainer;
using Tallatix.Common.Exceptions;
using DDBAC.Net.IbanKonverter;

namespace Lannetra.Common.Sepa.GenerationWizard
{
    /// <summary>
    /// This class provides methods to collect existing SEPA data from data providers, 
    /// to generate missing SEPA data (IBAN/BIC) and to save these data in the corresponding application.
    /// </summary>
    public class SepaBankDataManager : IDisposable
    {
        /// <summary>
        /// Compared case-insensitively against each plug-in's ApplicationShortName in
        /// CanSepaDataProviderBeUsed, and handed to every resolved provider as its active
        /// application.
        /// </summary>
        internal string _applicationShortName;
        /// <summary>
        /// Holds only providers whose LoadData returned a non-empty list. This instance disposes
        /// them on the next LoadAllData or in Dispose, and generation and saving iterate its keys.
        /// </summary>
        internal Dictionary<ILannetraCommonSepaDataProvider, IBankList> _dataProviderDictionary;

        // bank data with existing iban/bic
        internal EnumerableBankList _bankListIbanBicExistingData;
        /// <summary>
        /// Items whose empty Iban and/or Bic were filled from the converter (result Clear).
        /// </summary>
        internal EnumerableBankList _bankListIbanBicClearResults;
        /// <summary>
        /// Items the converter could not settle (result Unclear); their Iban and Bic are left
        /// unchanged.
        /// </summary>
        internal EnumerableBankList _bankListIbanBicUnclearResults;
        /// <summary>
        /// Items classified as Corrected; each of them is also in the existing-data list.
        /// </summary>
        internal EnumerableBankList _bankListIbanBicCorrectedResult;

        // bank data with generated iban/bic
        internal const int _bankItemSavingPackageCount = 10;
        /// <summary>
        /// These four lists stay null until one of the four matching properties is read. Null means
        /// they still have to be built from the current MarkedForSaving flags.
        /// </summary>
        internal EnumerableBankList _bankListGeneratedAndSavedData;
        internal EnumerableBankList _bankListGeneratedButNotSavedData;

        // bank data with corrected iban/bic
        internal EnumerableBankList _bankListCorrectedAndSavedData;
        internal EnumerableBankList _bankListCorrectedButNotSavedData;

        /// <summary>
        /// The four result lists start empty, while the saved/not-saved lists start null so that
        /// their first read builds them.
        /// </summary>
        public SepaBankDataManager(String applicationShortName)
        {
            _disposed = false;
            _applicationShortName = applicationShortName;

            _bankListIbanBicExistingData = new EnumerableBankList();
            _bankListIbanBicClearResults = new EnumerableBankList();
            _bankListIbanBicUnclearResults = new EnumerableBankList();
            _bankListIbanBicCorrectedResult = new EnumerableBankList();

            _bankListGeneratedAndSavedData = null;
            _bankListGeneratedButNotSavedData = null;
            _bankListCorrectedAndSavedData = null;
            _bankListCorrectedButNotSavedData = null;

            _dataProviderDictionary = new Dictionary<ILannetraCommonSepaDataProvider, IBankList>();
            this.BankItemTotalCount = 0;
            this.WereDataTransferred = false;
        }

        /// <summary>
        /// Raised once for each provider before its load, with a zero-based index and the provider
        /// count, and once at the end with finished set to true.
        /// </summary>
        public event EventHandler<DataProviderChangedEventArgs> LoadingDataProviderChanged;
        public event EventHandler<DataProviderChangedEventArgs> SavingDataProviderChanged;
        /// <summary>
        /// Raised after every tenth item, and once more at the end with finished set.
        /// </summary>
        public event EventHandler<IbanBicGenerationProgressChangedEventArgs> IbanBicGenerationProgressChanged;
        /// <summary>
        /// Raised at the start of SaveAllData, before the saved/not-saved lists are reset.
        /// </summary>
        public event EventHandler BeginSaveData;

        /// <summary>
        /// Each read wraps the current list without copying it. Generation assigns new list
        /// instances, so a wrapper obtained before a later generation keeps showing the earlier
        /// list.
        /// </summary>
        public ReadOnlyCollection<IBankItem> BankListIbanBicExistingData
        {
            get
            {
                return new ReadOnlyCollection<IBankItem>(_bankListIbanBicExistingData);
            }
        }

        public ReadOnlyCollection<IBankItem> BankListIbanBicClearResults
        {
            get
            {
                return new ReadOnlyCollection<IBankItem>(_bankListIbanBicClearResults);
            }
        }

        public ReadOnlyCollection<IBankItem> BankListIbanBicUnclearResults
        {
            get
            {
                return new ReadOnlyCollection<IBankItem>(_bankListIbanBicUnclearResults);
            }
        }

        public ReadOnlyCollection<IBankItem> BankListIbanBicCorrectedResult
        {
            get
            {
                return new ReadOnlyCollection<IBankItem>(_bankListIbanBicCorrectedResult);
            }
        }

        /// <summary>
        /// Reading any of these four properties while its list is null rebuilds all four from the
        /// MarkedForSaving flags at that moment. Later flag changes show only after SaveAllData or
        /// a new generation resets the lists.
        /// </summary>
        public ReadOnlyCollection<IBankItem> BankListGeneratedAndSavedData
        {
            get
            {
                if (_bankListGeneratedAndSavedData == null)
                {
                    CreateSavedAndNotSavedLists();
                }

                return new ReadOnlyCollection<IBankItem>(_bankListGeneratedAndSavedData);
            }
        }

        public ReadOnlyCollection<IBankItem> BankListCorrectedAndSavedData
        {
            get
            {
                if (_bankListCorrectedAndSavedData == null)
                {
                    CreateSavedAndNotSavedLists();
                }

                return new ReadOnlyCollection<IBankItem>(_bankListCorrectedAndSavedData);
            }
        }

        public ReadOnlyCollection<IBankItem> BankListGeneratedButNotSavedData
        {
            get
            {
                if (_bankListGeneratedButNotSavedData == null)
                {
                    CreateSavedAndNotSavedLists();
                }

                return new ReadOnlyCollection<IBankItem>(_bankListGeneratedButNotSavedData);
            }
        }

        public ReadOnlyCollection<IBankItem> BankListCorrectedButNotSavedData
        {
            get
            {
                if (_bankListCorrectedButNotSavedData == null)
                {
                    CreateSavedAndNotSavedLists();
                }

                return new ReadOnlyCollection<IBankItem>(_bankListCorrectedButNotSavedData);
            }
        }

        /// <summary>
        /// Sum of the item counts of the kept provider lists, set by LoadAllData. Generation uses
        /// it as the progress total.
        /// </summary>
        public int BankItemTotalCount
        {
            get;
            private set;
        }

        /// <summary>
        /// Set to true only after SaveAllData has passed every provider without throwing; nothing
        /// in this class resets it to false.
        /// </summary>
        public bool WereDataTransferred
        {
            get;
            private set;
        }

        /// <summary>
        /// Loads every applicable provider. Only providers that return at least one item are kept;
        /// the others, and those kept by an earlier load, are disposed. BankItemTotalCount is the
        /// sum over the kept lists and serves as the total for generation progress.
        /// </summary>
        public void LoadAllData(String currentCompanyName)
        {
            foreach (ILannetraCommonSepaDataProvider dataProvider in _dataProviderDictionary.Keys)
            {
                DisposeSepaDataProvider(dataProvider);
            }
            _dataProviderDictionary.Clear();
            this.BankItemTotalCount = 0;
            // Returns providers already set to the current company and application; it is empty
            // when no registry or extension point is found.
            List<ILannetraCommonSepaDataProvider> dataProviderList = CollectDataProvider(currentCompanyName);
            int count = 0;
            foreach (ILannetraCommonSepaDataProvider dataProvider in dataProviderList)
            {
                // count is the zero-based index of the provider about to load, and the total
                // includes providers that will later be dropped as empty.
                NotifyLoadingDataProviderChanged(dataProvider.ApplicationName, count, dataProviderList.Count, false);

                IBankList list = null;
                try
                {
                    list = dataProvider.LoadData();
                }
                catch (Exception ex)
                {
                    // The first provider that fails aborts the whole load; it and the providers
                    // after it are disposed. Providers already kept stay in the dictionary until
                    // Dispose.
                    dataProviderList.GetRange(count, dataProviderList.Count - count).ForEach(DisposeSepaDataProvider);
                    throw new UserException(String.Format(CultureInfo.CurrentCulture, "Fehler beim Laden der Sepa-Daten von '{0}'", dataProvider.ApplicationName), ex);
                }
                // A null or empty result means the provider has nothing to convert, so it is
                // released at once and not kept.
                if (list != null && list.Count > 0)
                {
                    this.BankItemTotalCount += list.Count;
                    _dataProviderDictionary.Add(dataProvider, list);
                }
                else
                {
                    DisposeSepaDataProvider(dataProvider);
                }
                count++;
            }
            // The closing notice carries an empty name and count equal to the total number of
            // collected providers.
            NotifyLoadingDataProviderChanged(string.Empty, count, dataProviderList.Count, true);
        }

        public void GenerateIbanBicForAllBankItems()
        {
            // The public entry point always uses the DDBAC IBAN converter; the private overload
            // takes any IBACIbanKonverter.
            GenerateIbanBicForAllBankItems(new BACIbanKonverter());
        }

        public void SaveAllData()
        {
            NotifyBeginSaveData();
            // Nulling the split lists makes them rebuild on their next read, after the providers
            // have saved the marked items.
            ResetSavedAndNotSavedLists();

            int count = 0;
            foreach (ILannetraCommonSepaDataProvider dataProvider in _dataProviderDictionary.Keys)
            {
                IBankList list = _dataProviderDictionary[dataProvider];
                // The reported index is zero-based, and the total is the number of providers kept
                // by the load.
                NotifySavingDataProviderChanged(new DataProviderChangedEventArgs(dataProvider.ApplicationName, count,  _dataProviderDictionary.Keys.Count, false));
                // A list with no marked item is skipped completely; otherwise every item of the
                // list goes into a package, marked or not.
                if (list.ExistItemsMarkedForSaving())
                {
                    IBankList packageToSave = new BankList();
                    for (int i = 0; i < list.Count; i++)
                    {
                        packageToSave.Add(list.Item(i));

                        // Items are sent in packages of ten. A list of 25 items is saved as
                        // packages of 10 and 10 inside the loop, and the last 5 are saved after
                        // it.
                        if (packageToSave.Count >= _bankItemSavingPackageCount)
                        {
                            // Lets the Windows Forms message loop process pending messages between
                            // packages, so the UI stays responsive during a long save.
                            Application.DoEvents();
                            try
                            {
                                dataProvider.SaveData(packageToSave);
                            }
                            catch (Exception ex)
                            {
                                // An error aborts the whole save: providers not yet reached are
                                // not saved and WereDataTransferred stays false.
                                throw new UserException(String.Format(CultureInfo.CurrentCulture, "Fehler beim Speichern der Sepa-Daten von '{0}'", dataProvider.ApplicationName), ex);
                            }
                            packageToSave.Clear();
                        }
                    }
                    // Saves the remainder that did not fill a whole package.
                    if (packageToSave.Count > 0)
                    {
                        Application.DoEvents();
                        dataProvider.SaveData(packageToSave);
                        packageToSave.Clear();
                    }
                }
                count++;
            }
            WereDataTransferred = true;
            // The final notice reports the provider count as both current and total, with finished
            // set to true.
            NotifySavingDataProviderChanged(new DataProviderChangedEventArgs(string.Empty, _dataProviderDictionary.Keys.Count, _dataProviderDictionary.Keys.Count, true));
        }

        protected virtual void NotifyLoadingDataProviderChanged(string name, int currentNumber, int totalNumbers, bool finished)
        {
            // The delegate is copied into a local first, so a handler removed between the null
            // check and the call cannot cause a null invocation.
            EventHandler<DataProviderChangedEventArgs> handler = LoadingDataProviderChanged;
            if (handler != null)
            {
                handler(this, new DataProviderChangedEventArgs(name, currentNumber, totalNumbers, finished));
            }
        }

        protected virtual void NotifySavingDataProviderChanged(DataProviderChangedEventArgs args)
        {
            EventHandler<DataProviderChangedEventArgs> handler = SavingDataProviderChanged;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        /// <summary>
        /// bankItemOwner is the owner of the item just processed; the final notice passes
        /// BankItemOwner.None.
        /// </summary>
        protected virtual void NotifyIbanBicGenerationProgressChanged(string applicationName, BankItemOwner bankItemOwner, int currentNumber, int totalNumbers, bool finished)
        {
            EventHandler<IbanBicGenerationProgressChangedEventArgs> handler = IbanBicGenerationProgressChanged;
            if (handler != null)
            {
                handler(this, new IbanBicGenerationProgressChangedEventArgs(applicationName, bankItemOwner, currentNumber, totalNumbers, finished));
            }
        }

        protected virtual void NotifyBeginSaveData()
        {
            EventHandler handler = BeginSaveData;
            if (handler != null)
            {
                handler(this, new EventArgs());
            }
        }

        private void GenerateIbanBicForAllBankItems(IBACIbanKonverter converter)
        {
            // The four result lists are rebuilt on every run, so running the generation twice does
            // not duplicate entries, and the saved/not-saved split of the earlier run is dropped.
            // Items filled in during an earlier run are then classified as AlreadyExists.
            ResetSavedAndNotSavedLists();
            _bankListIbanBicExistingData = new EnumerableBankList();
            _bankListIbanBicClearResults = new EnumerableBankList();
            _bankListIbanBicUnclearResults = new EnumerableBankList();
            _bankListIbanBicCorrectedResult = new EnumerableBankList();

            // globalCounter counts items over all providers. localCounter counts up to ten, which
            // spaces the progress events out.
            int globalCounter = 0;
            int localCounter = 0;
            foreach (ILannetraCommonSepaDataProvider dataProvider in _dataProviderDictionary.Keys)
            {
                IBankList bankList = _dataProviderDictionary[dataProvider];
                for (int i = 0; i < bankList.Count; i++)
                {
                    IBankItem bankItem = bankList.Item(i);
                    // GenerateIbanBic may write Iban and Bic into the item itself, so the
                    // provider's list holds the new values when it is saved later.
                    IbanBicGenerationResult result = GenerateIbanBic(converter, bankItem);
                    switch (result)
                    {
                        case IbanBicGenerationResult.AlreadyExists:
                            _bankListIbanBicExistingData.Add(bankItem);
                            break;
                        case IbanBicGenerationResult.Clear:
                            _bankListIbanBicClearResults.Add(bankItem);
                            break;
                        // A Corrected item is listed twice: once among the existing data and once
                        // among the corrected results.
                        case IbanBicGenerationResult.Corrected:
                            _bankListIbanBicExistingData.Add(bankItem);
                            _bankListIbanBicCorrectedResult.Add(bankItem);
                            break;
                        // GenerateIbanBic never returns None, so this branch only receives Unclear
                        // results.
                        default:
                            _bankListIbanBicUnclearResults.Add(bankItem);
                            break;
                    }
                    localCounter++;
                    // globalCounter is reported before it is incremented, so the first event after
                    // ten items reports 9 out of BankItemTotalCount.
                    if (localCounter == _bankItemSavingPackageCount)
                    {
                        NotifyIbanBicGenerationProgressChanged(dataProvider.ApplicationName, bankItem.Owner, globalCounter, this.BankItemTotalCount, false);
                        localCounter = 0;
                    }
                    globalCounter++;
                }
            }

            // sort data
            _bankListIbanBicExistingData.Sort(BankItemComparison);
            // BankItemComparison orders each list by owner, then by account holder.
            _bankListIbanBicClearResults.Sort(BankItemComparison);
            _bankListIbanBicUnclearResults.Sort(BankItemComparison);
            _bankListIbanBicCorrectedResult.Sort(BankItemComparison);

            // Sent even when no provider was loaded; in that case globalCounter is 0.
            NotifyIbanBicGenerationProgressChanged(string.Empty, BankItemOwner.None, globalCounter, this.BankItemTotalCount, true);

        }

        /// <summary>
        /// Classifies one item and may fill in its empty Iban or Bic from the converter; differing
        /// stored values are replaced by the computed ones (Corrected). An empty or "0" account
        /// number or a zero bank code cannot be converted, so those are Unclear before the
        /// converter is called. bankItem must not be null.
        /// </summary>
        internal static IbanBicGenerationResult GenerateIbanBic(IBACIbanKonverter converter, IBankItem bankItem)
        {
            if (converter == null)
            {
                // Thrown before the item is inspected, so a null converter fails even for items
                // that would be Unclear.
                throw new ArgumentNullException("converter");
            }
            if (String.IsNullOrWhiteSpace(bankItem.AccountNumber) || bankItem.BankCode == 0 || bankItem.AccountNumber.Equals("0"))
            {
                return IbanBicGenerationResult.Unclear;
            }

            // BankCode is numeric, so it is formatted with the invariant culture to give a plain
            // digit string for the converter.
            string bankCode = bankItem.BankCode.ToString(CultureInfo.InvariantCulture).Replace(" ", "");
            // Spaces are removed from the account number, so "12 3456" is passed as "123456".
            string cleanedAccountNumber = bankItem.AccountNumber.Replace(" ", "");

            // do not check/correct iban if it's a SWIFT IBAN
            if (!string.IsNullOrWhiteSpace(bankItem.Iban) && !bankItem.Iban.StartsWith("DE", StringComparison.OrdinalIgnoreCase))
            {
                // A stored Iban without the DE prefix is kept as it is, and the converter is not
                // called, even when the Bic is empty.
                return IbanBicGenerationResult.AlreadyExists;
            }

            // retrieve new/corrected iban/bic
            IBACIbanKonverterResponse response = converter.RetrieveIbanAndBic(bankCode, cleanedAccountNumber, null);

            // When the converter fails, an item with both values stored is reported as Corrected,
            // yet its stored values are left unchanged.
            if (!response.Success)
            {
                if (!String.IsNullOrWhiteSpace(bankItem.Iban) && !String.IsNullOrWhiteSpace(bankItem.Bic))
                {
                    return IbanBicGenerationResult.Corrected;
                }
                // The item is Unclear when the converter fails and at least one of Iban or Bic is
                // missing.
                return IbanBicGenerationResult.Unclear;
            }

            // iban/bic exists - try to verify if the iban or/and bic should be corrected
            if (!String.IsNullOrWhiteSpace(bankItem.Iban) && !String.IsNullOrWhiteSpace(bankItem.Bic))
            {
                // The stored values are trimmed but compared case-sensitively, so a lower-case
                // stored Iban counts as different and yields Corrected. A Corrected item gets the
                // computed values, which are saved when the user takes them over.
                if (response.Iban.Equals(bankItem.Iban.Trim()) && response.Bic.Equals(bankItem.Bic.Trim()))
                {
                    return IbanBicGenerationResult.AlreadyExists;
                }
                // Replaces both stored values, even if only one of them differed.
                bankItem.Iban = response.Iban;
                bankItem.Bic = response.Bic;
                return IbanBicGenerationResult.Corrected;
            }

            // iban/bic empty - try to set the iban/bic
            if (String.IsNullOrWhiteSpace(bankItem.Iban) && String.IsNullOrWhiteSpace(bankItem.Bic))
            {
                // Both computed values must be non-empty. Bic is checked first, so a missing Bic
                // returns Unclear before anything is written.
                string bic = response.Bic;
                if (String.IsNullOrWhiteSpace(bic))
                {
                    return IbanBicGenerationResult.Unclear;
                }
                string iban = response.Iban;
                if (String.IsNullOrWhiteSpace(iban))
                {
                    return IbanBicGenerationResult.Unclear;
                }
                bankItem.Iban = iban;
                bankItem.Bic = bic;
                return IbanBicGenerationResult.Clear;
            }

            // verify if iban exists and bic is empty
            if (!String.IsNullOrWhiteSpace(bankItem.Iban) && String.IsNullOrWhiteSpace(bankItem.Bic))
            {
                // verify if iban is not equal to the gernerated(response) iban, then the data shouldnt be used
                if (bankItem.Iban != response.Iban)
                    return IbanBicGenerationResult.Unclear;

                // Reached only when the stored Iban equals the computed one exactly, untrimmed and
                // case-sensitive; then only the Bic is filled in.
                string bic = response.Bic;
                if (String.IsNullOrWhiteSpace(bic))
                {
                    return IbanBicGenerationResult.Unclear;
                }
                bankItem.Bic = bic;
                return IbanBicGenerationResult.Clear;
            }

            // verify if exist bic and iban is empty
            if (String.IsNullOrWhiteSpace(bankItem.Iban) && !String.IsNullOrWhiteSpace(bankItem.Bic))
            {
                // verify if bic is not equal to the gernerated(response) bic, then the data shouldnt be used
                if (bankItem.Bic != response.Bic)
                    return IbanBicGenerationResult.Unclear;

                // Reached only when the stored Bic equals the computed one exactly; then only the
                // Iban is filled in.
                string iban = response.Iban;
                if (String.IsNullOrWhiteSpace(iban))
                {
                    return IbanBicGenerationResult.Unclear;
                }
                bankItem.Iban = iban;
                return IbanBicGenerationResult.Clear;
            }

            // The four branches above cover every combination of empty and filled Iban and Bic.
            return IbanBicGenerationResult.Unclear;
        }

        /// <summary>
        /// Splits only the Clear and Corrected results by MarkedForSaving; existing and Unclear
        /// items appear in none of the four lists. It creates fresh list instances, so it replaces
        /// any lists built earlier.
        /// </summary>
        internal void CreateSavedAndNotSavedLists()
        {
            _bankListGeneratedAndSavedData = new EnumerableBankList();
            _bankListGeneratedButNotSavedData = new EnumerableBankList();

            _bankListCorrectedAndSavedData = new EnumerableBankList();
            _bankListCorrectedButNotSavedData = new EnumerableBankList();

            foreach (IBankItem bankItem in _bankListIbanBicClearResults)
            {
                if (bankItem.MarkedForSaving)
                {
                    _bankListGeneratedAndSavedData.Add(bankItem);
                }
                else
                {
                    _bankListGeneratedButNotSavedData.Add(bankItem);
                }
            }

            foreach (IBankItem bankItem in _bankListIbanBicCorrectedResult)
            {
                if (bankItem.MarkedForSaving)
                {
                    _bankListCorrectedAndSavedData.Add(bankItem);
                }
                else
                {
                    _bankListCorrectedButNotSavedData.Add(bankItem);
                }
            }
        }

        private void ResetSavedAndNotSavedLists()
        {
            // Clearing before nulling also empties any ReadOnlyCollection handed out earlier,
            // because those wrap these same instances.
            if (_bankListGeneratedAndSavedData != null)
            {
                _bankListGeneratedAndSavedData.Clear();
            }
            if (_bankListGeneratedButNotSavedData != null)
            {
                _bankListGeneratedButNotSavedData.Clear();
            }
            if (_bankListCorrectedAndSavedData != null)
            {
                _bankListCorrectedAndSavedData.Clear();
            }
            if (_bankListCorrectedButNotSavedData != null)
            {
                _bankListCorrectedButNotSavedData.Clear();
            }
            _bankListGeneratedAndSavedData = null;
            _bankListGeneratedButNotSavedData = null;
            _bankListCorrectedAndSavedData = null;
            _bankListCorrectedButNotSavedData = null;
        }

        /// <summary>
        /// Orders items by the Owner enum value first and then by account holder in the current
        /// culture. With the same owner, "Bauer" sorts before "Meier".
        /// </summary>
        internal static int BankItemComparison(IBankItem item1, IBankItem item2)
        {
            if (item1.Owner != item2.Owner)
            {
                return item1.Owner.CompareTo(item2.Owner);
            }

            return String.Compare(item1.Accountholder, item2.Accountholder, StringComparison.CurrentCulture);
        }

        internal bool CanSepaDataProviderBeUsed(SepaDataProviderPlugInExtension plugInExt)
        {
            // The context must match the session's ContextName exactly or be the literal "All";
            // the comparison is case-sensitive.
            if (plugInExt.ContextName != SessionInstance.Instance.ContextName && plugInExt.ContextName != "All")
            {
                return false;
            }

            // A plug-in without an application short name is never used.
            if (String.IsNullOrEmpty(plugInExt.ApplicationShortName))
            {
                return false;
            }

            // Under LFO or FRAME (any case), plug-ins for FRAMEWORK or LFO are always allowed.
            // Plug-ins for other applications are allowed only if the company manager reports that
            // application as enabled.
            if (_applicationShortName.ToUpperInvariant() == "LFO" ||
                _applicationShortName.ToUpperInvariant() == "FRAME")
            {
                // for LFO and Frame all data provider are allowed
                if (plugInExt.ApplicationShortName.ToUpperInvariant() == "FRAMEWORK" ||
                    plugInExt.ApplicationShortName.ToUpperInvariant() == "LFO")
                {
                    return true;
                }

                ICompanyManager companyManager = SessionInstance.Instance.GetManager<ICompanyManager>();
                return companyManager.IsApplicationEnabled(plugInExt.ApplicationShortName);
            }

            // Under any other application, only plug-ins with the same short name, ignoring case,
            // are allowed.
            return _applicationShortName.ToUpperInvariant() == plugInExt.ApplicationShortName.ToUpperInvariant();
        }

        /// <summary>
        /// Looks up the registry in the session kernel and reads the SEPA data-provider extension
        /// point from it. For each extender that passes CanSepaDataProviderBeUsed, it resolves the
        /// component by name from the kernel. The foreach casts every extender to
        /// SepaDataProviderPlugInExtension, so an extender of another type throws
        /// InvalidCastException.
        /// </summary>
        internal List<ILannetraCommonSepaDataProvider> CollectDataProvider(String currentCompanyName)
        {
            List<ILannetraCommonSepaDataProvider> result = new List<ILannetraCommonSepaDataProvider>();
            Hmg.Core.Common.Kernel kernel = SessionInstance.Instance.Kernel as Hmg.Core.Common.Kernel;

            Hmg.Core.Common.IRegistry registry = kernel[typeof(Hmg.Core.Common.IRegistry)] as Hmg.Core.Common.IRegistry;
            if (registry != null)
            {
                Hmg.Core.Components.Fragments.Config.ExtensionPoint extPoint = registry.GetExtensionPoint("Lannetra.Common.Sepa.DataProviderPlugIn");
                if (extPoint != null)
                {
                    foreach (SepaDataProviderPlugInExtension plugInExt in extPoint.Extenders)
                    {
                        if (CanSepaDataProviderBeUsed(plugInExt))
                        {
                            // The direct cast throws if the resolved component does not implement
                            // ILannetraCommonSepaDataProvider.
                            ILannetraCommonSepaDataProvider dataProvider = (ILannetraCommonSepaDataProvider)kernel[plugInExt.ComponentName];
                            // The company and application are set before the provider is returned,
                            // so LoadData and SaveData run in that context.
                            dataProvider.ActiveCompanyName = currentCompanyName;
                            dataProvider.ActiveApplicationShortName = _applicationShortName;
                            result.Add(dataProvider);
                        }
                    }
                }
            }
            return result;
        }

        private static void DisposeSepaDataProvider(ILannetraCommonSepaDataProvider sepaDataProvider)
        {
            // Providers that do not implement IDisposable are skipped without error.
            IDisposable disposable = sepaDataProvider as IDisposable;
            if (disposable != null)
            {
                disposable.Dispose();
            }
        }

        #region IDisposable member

        /// <summary>
        /// Dispose - Disposes the object.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose - Disposes the object.
        /// </summary>
        /// <param name="disposing">true=called by Dispose(), false=called by finalizer</param>
        protected virtual void Dispose(bool disposing)
        {
            // A repeated call does nothing, so providers are disposed at most once through this
            // path.
            if (!_disposed)
            {
                // Providers are released only on an explicit Dispose call and not when disposing
                // is false.
                if (disposing)
                {
                    foreach (ILannetraCommonSepaDataProvider dataProvider in _dataProviderDictionary.Keys)
                    {
                        DisposeSepaDataProvider(dataProvider);
                    }
                    _dataProviderDictionary.Clear();
                }

                _disposed = true;
            }
        }

        /// <summary>
        /// Checks if the object is already disposed and throws a
        /// ObjectDisposedException if it is so.
        /// </summary>
        protected void CheckIfObjectIsDisposed()
        {
            if (_disposed)
                throw new System.ObjectDisposedException(GetType().ToString());
        }
        #endregion IDisposable member

        /// <summary>
        /// Set by Dispose(bool) and read by CheckIfObjectIsDisposed.
        /// </summary>
        internal bool _disposed;

        /// <summary>
        /// GenerateIbanBic returns only AlreadyExists, Clear, Unclear or Corrected, never None.
        /// </summary>
        internal enum IbanBicGenerationResult
        {
            None,
            AlreadyExists,
            Clear,
            Unclear,
            Corrected
        }
    }
}
