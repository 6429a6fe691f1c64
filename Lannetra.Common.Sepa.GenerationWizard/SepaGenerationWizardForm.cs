/*
 * Runs a wizard that generates IBAN and BIC for the bank data of the active company. Pages are
 * added in a fixed order. Whether each result page is shown depends on how many items each
 * SepaBankDataManager list holds. Entering the generation page loads and converts all data,
 * refreshes page visibility and moves on by itself. Entering the transfer page saves the marked
 * items, and finishing writes counts to the company info record. Owner lists are printed by
 * building XML, turning it into HTML with XSLT and loading it into a hidden browser that opens a
 * print preview. They can also be exported to Excel.
 */
#define CODE_ANALYSIS

namespace Lannetra.Common.Sepa.GenerationWizard {

   using System;
   using System.Collections.Generic;
   using System.Collections.ObjectModel;
   using System.ComponentModel;
   using System.Diagnostics.CodeAnalysis;
   using System.Drawing;
   using System.Globalization;
   using System.IO;
   using System.Linq;
   using System.Reflection;
   using System.Text;
   using System.Threading;
   using System.Windows.Forms;
   using System.Xml;
   using System.Xml.Xsl;

   using Lannetra.Common.Sepa.CompanyInfo.Interfaces;
   using Lannetra.Common.Sepa.DataExchangeContainer.Interfaces;
   using Lannetra.Common.Tools;

   using Tallatix.BusinessComponents.Administration.Objects;
   using Tallatix.BusinessComponents.Core.Objects;
   using Tallatix.Common.Exceptions.Presentation;
   using Tallatix.WizardFramework;

   using LxHhlp10;

   using Microsoft.Win32;

   using Buttons = Tallatix.WizardFramework.Buttons;

   public class SepaGenerationWizardForm : WizardFormDPI, IDisposable {
      #region Constants

      private const string _xmlTagRoot = "root";
      private const string _xmlTagDate = "Date";
      private const string _xmlTagCompany = "Company";
      private const string _xmlTagOwnerLists = "OwnerLists";

      private const string _printStyleSheetFileName = "SepaGenerationWizardPrint.xsl";
      private const string _noDetailsPrintStyleSheetFileName = "SepaGenerationWizardPrintNoDetails.xsl";

      private const string _htmlSubDirName = "Sepa";
      private const string _registrySubPath = @"HKEY_CURRENT_USER\Software\Tallatix\Gemeinsame Dateien\Optionen";
      private const string _registryValueName = "SepaConditionsRead";
      private const string _helpFileName = "SEPAASSI.chm";

      #endregion

      #region Constructors

      /// <summary>
      /// Any context other than the three listed values is rejected before anything is set up. The
      /// two fields must be assigned before InitializePages, because UpdatePageVisibility there
      /// creates SepaBankDataManager from _applicationShortName.
      /// </summary>
      public SepaGenerationWizardForm(string context, string applicationShortName) {
         if (context != "Standard" && context != "StandardSQLite" && context != "Professional") {
            throw new ArgumentOutOfRangeException("context", "Only the values 'Standard', 'StandardSQLite' and 'Professional' are allowed!");
         }

         RegisterControl(this, GetType().ToString());

         _applicationShortName = applicationShortName;
         _context = context;
         _disposed = false;
         _showQueryCancel = true;

         Initialize();
         InitializeComponent();
         InitializePages();
      }

      #endregion

      #region Public Properties

      /// <summary>
      /// The flag is stored per user in the registry as 1 or 0. A missing value, or any value that
      /// is not an int, reads as false.
      /// </summary>
      public static bool ConditionsRead {
         get {
            object result = Registry.GetValue(_registrySubPath, _registryValueName, 0);
            return result is int && (int) result == 1;
         }
         set {
            Registry.SetValue(_registrySubPath, _registryValueName, value ? 1 : 0);
         }
      }

      public string CurrentCompanyName {
         get { return SepaCurrentCompanyInfo.Name; }
      }

      /// <summary>
      /// Loaded on first access and cached afterwards. The current company is sorted to the front.
      /// </summary>
      public ReadOnlyCollection<ISepaCompanyInfo> SepaCompanyInfoList {
         get {
            if (_sepaCompanyInfoList == null) {
               _sepaCompanyInfoList = LoadSepaCompanyInfoList();
            }
            return _sepaCompanyInfoList;
         }
      }

      /// <summary>
      /// Created on first access, so the handler is attached only once. That handler refreshes the
      /// buttons when a save reports that it has finished. The instance is owned and disposed by
      /// this form.
      /// </summary>
      public SepaBankDataManager SepaBankDataManager {
         get {
            if (_sepaBankDataManager == null) {
               _sepaBankDataManager = new SepaBankDataManager(_applicationShortName);
               _sepaBankDataManager.SavingDataProviderChanged += OnSavingDataProviderChanged;
            }
            return _sepaBankDataManager;
         }
      }

      public int MarkedForSavingCount { get; set; }

      #endregion

      #region Internal Properties

      /// <summary>
      /// The database path is read from the session's company path when the provider is first
      /// needed.
      /// </summary>
      private ISepaCompanyInfoDataProvider SepaCompanyInfoProvider {
         get {
            if (_sepaCompanyInfoProvider == null) {
               string dbPath = SessionInstance.Instance.Information.Paths[PathParameter.Company];
               _sepaCompanyInfoProvider = new Lannetra.Common.Sepa.CompanyInfo.DataProvider.SepaCompanyInfoDataProvider(dbPath);
            }
            return _sepaCompanyInfoProvider;
         }
      }

      /// <summary>
      /// Takes the first entry flagged as CurrentCompany. If none is flagged, the field stays null
      /// and the list is searched again on the next access.
      /// </summary>
      private ISepaCompanyInfo SepaCurrentCompanyInfo {
         get {
            if (_sepaCurrentCompanyInfo == null) {
               foreach (ISepaCompanyInfo item in SepaCompanyInfoList) {
                  if (item.CurrentCompany) {
                     _sepaCurrentCompanyInfo = item;
                     break;
                  }
               }
            }
            return _sepaCurrentCompanyInfo;
         }
      }

      /// <summary>
      /// Created lazily with the form as parent. Setting DocumentText later raises
      /// DocumentCompleted, which drives printing.
      /// </summary>
      private WebBrowser Browser {
         get {
            if (_webBrowser == null) {
               _webBrowser = new WebBrowser();
               _webBrowser.Parent = this;
               _webBrowser.DocumentCompleted += OnWebBrowserDocumentCompleted;
            }
            return _webBrowser;
         }
      }

      /// <summary>
      /// Folder holding the print stylesheets and the images and linked files the generated HTML
      /// refers to.
      /// </summary>
      private static string SepaHtmlDir {
         get { return Path.Combine(SessionInstance.Instance.Information.Paths[PathParameter.FramePath], _htmlSubDirName); }
      }

      #endregion

      #region Wizard Events

      /// <summary>
      /// Only the adjacent visible page may be selected, in either direction. Example: on index 2
      /// with index 3 hidden, index 4 is allowed but index 5 is cancelled. Moving forward from the
      /// overview is also cancelled until ConditionsRead is true.
      /// </summary>
      protected override void OnSelecting(WizardCancelEventArgs args) {
         if (args == null) {
            return;
         }
         int pageId = GetIndexByKey(args.Page.GetType().Name);
         if (pageId < SelectedItemIndex) {
            // go back
            if (GetPreviousVisiblePageId(SelectedItemIndex) != pageId) {
               args.Cancel = true;
            }
         }
         else {
            if (!ConditionsRead && SelectedPage is SepaGenerationWizardPageOverview) {
               MessageBox.Show(
                  this,
                  Lannetra.Common.Sepa.GenerationWizard.Properties.Resources.InformationReadConfirmationText,
                  Text,
                  MessageBoxButtons.OK,
                  MessageBoxIcon.Exclamation,
                  MessageBoxDefaultButton.Button1);
               args.Cancel = true;
            }
            if (GetNextVisiblePageId(SelectedItemIndex) != pageId) {
               args.Cancel = true;
            }
         }
         base.OnSelecting(args);
      }

      /// <summary>
      /// The page is initialized before the base handler and the button update, so both see its
      /// current state.
      /// </summary>
      protected override void OnSelected(WizardEventArgs args) {
         if (args == null) {
            return;
         }

         SepaGenerationWizardPageBase page = args.Page as SepaGenerationWizardPageBase;
         if (page != null) {
            page.InitializePage();
         }

         base.OnSelected(args);
         UpdateWizardButtons();

         // The generation page has Next disabled. It runs loading and generation synchronously,
         // recomputes visibility so the next target follows the new list counts, and then advances
         // by itself.
         if (page is SepaGenerationWizardPageGenerateData) {
            using (new WaitCursor()) {
               Thread.Sleep(1000);
               SepaBankDataManager.LoadAllData(CurrentCompanyName);
               SepaBankDataManager.GenerateIbanBicForAllBankItems();
               Thread.Sleep(3000);
               UpdatePageVisibility();
               Application.DoEvents(); // allows the UI some time to refresh
               OnButtonNext();
            }
         }

         // Saving happens only when at least one item is marked. UI buttons are re-enabled when
         // the manager reports Finished.
         if (page is SepaGenerationWizardPageDataTransfer && MarkedForSavingCount > 0) {
            using (new WaitCursor()) {
               SaveAllData();
            }
         }
      }

      /// <summary>
      /// Reads _sepaCurrentCompanyInfo directly, so it relies on SepaCurrentCompanyInfo having been
      /// resolved earlier, as CurrentCompanyName does. SepaRecords is the existing items plus the
      /// marked clear results. Example: 5 existing and 3 of 4 clear results marked gives 8.
      /// </summary>
      protected override void OnWizardSave() {
         _sepaCurrentCompanyInfo.LastChecked = DateTime.Now;
         _sepaCurrentCompanyInfo.SepaRecords = SepaBankDataManager.BankListIbanBicExistingData.Count
            + SepaBankDataManager.BankListIbanBicClearResults.Count(item => item.MarkedForSaving);
         _sepaCurrentCompanyInfo.TotalRecords = SepaBankDataManager.BankItemTotalCount;

         SepaCompanyInfoProvider.Save(_sepaCurrentCompanyInfo);

         // Cleared so that closing after saving does not ask for confirmation.
         _showQueryCancel = false;
         base.OnWizardSave();
      }

      /// <summary>
      /// Answering No cancels the close. If data were already transferred, the second text is
      /// appended on a new line.
      /// </summary>
      private void SepaGenerationWizardForm_QueryCancel(object sender, CancelEventArgs e) {
         if (_showQueryCancel) {
            string text = Lannetra.Common.Sepa.GenerationWizard.Properties.Resources.QueryCancelText;
            if (SepaBankDataManager.WereDataTransferred) {
               text = string.Format(
                  CultureInfo.CurrentCulture,
                  "{0}\n{1}",
                  Lannetra.Common.Sepa.GenerationWizard.Properties.Resources.QueryCancelText,
                  Lannetra.Common.Sepa.GenerationWizard.Properties.Resources.QueryCancelText2);
            }
            if (MessageBox.Show(this, text, Text, MessageBoxButtons.YesNo, MessageBoxIcon.None, MessageBoxDefaultButton.Button1) == DialogResult.No) {
               e.Cancel = true;
            }
         }
      }
      #endregion

      #region SepaBankDataManager Events

      private void OnSavingDataProviderChanged(object sender, DataProviderChangedEventArgs args) {
         if (args == null) {
            return;
         }

         // Only the final notification of a save re-enables the buttons.
         if (args.Finished) {
            UpdateWizardButtons();
         }
      }

      #endregion

      #region WebBrowser Events

      /// <summary>
      /// HTML loaded through DocumentText has relative image and link paths. They are rewritten
      /// before the preview opens.
      /// </summary>
      private void OnWebBrowserDocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e) {
         WebBrowser browser = (WebBrowser) sender;
         InjectPathsInHtml(browser.Document);
         browser.ShowPrintPreviewDialog();
      }

      #endregion

      #region Help Events

      protected override void OnHelpRequested(HelpEventArgs hevent) {
         if (hevent == null) {
            throw new ArgumentNullException("hevent");
         }

         base.OnHelpRequested(hevent);
         // Marked as handled after the base call, and then the help file is opened at a key chosen
         // by page type. Pages not listed keep key 0.
         hevent.Handled = true;

         int keyId = 0;
         if (SelectedPage is SepaGenerationWizardPageWelcome) {
            keyId = 131073;
         }
         else if (SelectedPage is SepaGenerationWizardPageOverview) {
            keyId = 131074;
         }
         else if (SelectedPage is SepaGenerationWizardPageGenerateData) {
            keyId = 131075;
         }
         else if (SelectedPage is SepaGenerationWizardPageExistingData) {
            keyId = 131076;
         }
         else if (SelectedPage is SepaGenerationWizardPageClearResults) {
            keyId = 131077;
         }
         else if (SelectedPage is SepaGenerationWizardPageDataTransfer) {
            keyId = 131078;
         }
         else if (SelectedPage is SepaGenerationWizardPageUnclearResults) {
            keyId = 131079;
         }
         else if (SelectedPage is SepaGenerationWizardPageSummary) {
            keyId = 131080;
         }
         else if (SelectedPage is SepaGenerationWizardPageCorrectedResults) {
            keyId = 131081;
         }

         string helpDir = SessionInstance.Instance.Information.Paths[PathParameter.HelpPath];
         ILXHelp2 help = (ILXHelp2) new LXHelpClass();
         help.CallHelp(0, Path.Combine(helpDir, _helpFileName), 15, keyId);
      }

      #endregion

      #region Public Methods

      /// <summary>
      /// Shows the exception to the user, then an error message, and then throws the same exception
      /// again.
      /// </summary>
      private void HandleThreadException(object sender, ThreadExceptionEventArgs e) {
         ExceptionDialogs.ShowExceptionToCustomer(e.Exception);
         MessageBox.Show(this, Lannetra.Common.Sepa.GenerationWizard.Properties.Resources.ErrorOccured, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
         throw e.Exception;
      }

      public void Show(IWin32Window owner) {
         // Show returns at once, so the handler stays attached while the form is open and is
         // detached when it closes, or at once when showing fails.
         Application.ThreadException += HandleThreadException;
         FormClosed += (sender, e) => Application.ThreadException -= HandleThreadException;
         try {
            base.Show(owner);
         }
         catch {
            Application.ThreadException -= HandleThreadException;
            throw;
         }
      }

      /// <summary>
      /// Modal, so the finally block detaches the handler once the dialog ends, whether it returns
      /// normally or throws.
      /// </summary>
      public DialogResult ShowDialog() {
         Application.ThreadException += HandleThreadException;
         try {
            return base.ShowDialog();
         }
         finally {
            Application.ThreadException -= HandleThreadException;
         }
      }

      public DialogResult ShowDialog(IWin32Window owner) {
         Application.ThreadException += HandleThreadException;
         try {
            return base.ShowDialog(owner);
         }
         finally {
            Application.ThreadException -= HandleThreadException;
         }
      }

      #endregion

      #region Internal Methods

      /// <summary>
      /// Initializes the session when the form is first shown, if it is not already running, and
      /// then refreshes the buttons.
      /// </summary>
      internal void SepaGenerationWizardForm_Shown(object sender, EventArgs e) {
         InitBC();
         UpdateWizardButtons();
      }

      /// <summary>
      /// The XML is built and transformed under a wait cursor. Assigning DocumentText returns at
      /// once, and the print preview opens later from DocumentCompleted.
      /// </summary>
      public void PrintLists(IList<GridViewOwnerCollection> ownerListCollection, bool includeDetails) {
         if (ownerListCollection == null) {
            throw new ArgumentNullException("ownerListCollection");
         }

         string html;
         using (new WaitCursor()) {
            html = TransformXmlPrintData(GetXmlPrintData(ownerListCollection), includeDetails);
         }
         Browser.DocumentText = html;
      }

      /// <summary>
      /// Cancelling the file dialog exports nothing. On an IOException the failure message names
      /// the file, and then the whole dialog starts again so another file can be chosen.
      /// </summary>
      public void ExportLists(IList<GridViewOwnerCollection> ownerListCollection, bool includeDetails) {
         if (ownerListCollection == null) {
            throw new ArgumentNullException("ownerListCollection");
         }

         using (SaveFileDialog saveFileDialog = new SaveFileDialog()) {
            try {
               saveFileDialog.DefaultExt = "xlsx";
               saveFileDialog.Filter = "MS Excel-Arbeitsblatt (*.xlsx)|*.xlsx|Alle Dateien (*.*)|*.*";
               saveFileDialog.FilterIndex = 1;
               if (saveFileDialog.ShowDialog(this) != DialogResult.OK) {
                  return;
               }
               using (new WaitCursor()) {
                  SepaExcelExport excelExport = new SepaExcelExport(includeDetails);
                  excelExport.ExportToFile(saveFileDialog.FileName, CurrentCompanyName, ownerListCollection);
               }
               MessageBox.Show(
                  this,
                  Lannetra.Common.Sepa.GenerationWizard.Properties.Resources.ExportedSuccesfull,
                  Text,
                  MessageBoxButtons.OK,
                  MessageBoxIcon.Information);
               return;
            }
            catch (IOException) {
               string message = string.Format(
                  CultureInfo.CurrentCulture,
                  Lannetra.Common.Sepa.GenerationWizard.Properties.Resources.ExportedFailed,
                  saveFileDialog.FileName);
               MessageBox.Show(this, message, Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
               ExportLists(ownerListCollection, includeDetails);
            }
         }
      }

      #endregion

      #region Private Methods

      /// <summary>
      /// The Finish button is relabeled as a save action, and Cancel is shown.
      /// </summary>
      private void Initialize() {
         SetButtonText(Buttons.Finish, Lannetra.Common.Sepa.GenerationWizard.Properties.Resources.SaveButtonText);
         SetButtonVisibility(Buttons.Cancel, true);
      }

      /// <summary>
      /// The order of the calls fixes the page indexes that navigation and the Back rules depend
      /// on. Selection starts on the welcome page.
      /// </summary>
      private void InitializePages() {
         AddWizardPage(typeof(SepaGenerationWizardPageWelcome));
         AddWizardPage(typeof(SepaGenerationWizardPageOverview));
         AddWizardPage(typeof(SepaGenerationWizardPageGenerateData));
         AddWizardPage(typeof(SepaGenerationWizardPageExistingData));
         AddWizardPage(typeof(SepaGenerationWizardPageClearResults));
         AddWizardPage(typeof(SepaGenerationWizardPageCorrectedResults));
         AddWizardPage(typeof(SepaGenerationWizardPageDataTransfer));
         AddWizardPage(typeof(SepaGenerationWizardPageUnclearResults));
         AddWizardPage(typeof(SepaGenerationWizardPageSummary));

         UpdatePageVisibility();

         SelectedItemIndex = 0;
      }

      /// <summary>
      /// Pages are created by reflection from their own assembly. If adding a page fails, it is
      /// disposed before the exception is rethrown.
      /// </summary>
      private void AddWizardPage(Type pageType) {
         HeaderWizardPage page = (HeaderWizardPage) pageType.Assembly.CreateInstance(pageType.FullName);
         try {
            Add(page.Title, page);
         }
         catch {
            if (page != null) {
               page.Dispose();
               page = null;
            }
            throw;
         }
      }

      /// <summary>
      /// A result page is shown only when its list is non-empty. The transfer page is shown when
      /// clear or corrected results exist. Example: 0 clear and 2 corrected shows the corrected and
      /// transfer pages and hides the clear results page.
      /// </summary>
      private void UpdatePageVisibility() {
         SetVisible(typeof(SepaGenerationWizardPageExistingData).Name, SepaBankDataManager.BankListIbanBicExistingData.Count > 0);
         SetVisible(typeof(SepaGenerationWizardPageClearResults).Name, SepaBankDataManager.BankListIbanBicClearResults.Count > 0);
         SetVisible(typeof(SepaGenerationWizardPageCorrectedResults).Name, SepaBankDataManager.BankListIbanBicCorrectedResult.Count > 0);
         SetVisible(
            typeof(SepaGenerationWizardPageDataTransfer).Name,
            SepaBankDataManager.BankListIbanBicClearResults.Count > 0 || SepaBankDataManager.BankListIbanBicCorrectedResult.Count > 0);
         SetVisible(typeof(SepaGenerationWizardPageUnclearResults).Name, SepaBankDataManager.BankListIbanBicUnclearResults.Count > 0);

         UpdateWizardButtons();
      }

      /// <summary>
      /// The Next label is reset on every call and switched to the accept label on the corrected
      /// results page. It is also switched on the clear results page when no corrected results
      /// exist. Passing true disables Cancel, Next and Back together. Focus goes to Next if
      /// visible, otherwise to Finish.
      /// </summary>
      private void UpdateWizardButtons(bool dataTransferIsInProgress = false) {
         SetButtonText(Buttons.Next, Lannetra.Common.Sepa.GenerationWizard.Properties.Resources.NextButtonTextDefault);
         if (SelectedPage is SepaGenerationWizardPageClearResults && SepaBankDataManager.BankListIbanBicCorrectedResult.Count == 0) {
            SetButtonText(Buttons.Next, Lannetra.Common.Sepa.GenerationWizard.Properties.Resources.NextButtonTextAcceptValues);
         }
         if (SelectedPage is SepaGenerationWizardPageCorrectedResults) {
            SetButtonText(Buttons.Next, Lannetra.Common.Sepa.GenerationWizard.Properties.Resources.NextButtonTextAcceptValues);
         }

         // Cancel is disabled during generation, while a transfer is running, and on the summary
         // page.
         bool cancelButtonState = !dataTransferIsInProgress && !(SelectedPage is SepaGenerationWizardPageGenerateData)
            && !(SelectedPage is SepaGenerationWizardPageSummary);
         SetButtonState(Buttons.Cancel, cancelButtonState);

         bool nextButtonState = !dataTransferIsInProgress && !(SelectedPage is SepaGenerationWizardPageGenerateData);
         SetButtonState(Buttons.Next, nextButtonState);

         SetButtonState(Buttons.Back, GetBackButtonEnabledState(dataTransferIsInProgress));

         Button button = GetButton(Buttons.Next);
         if (button != null && button.Visible) {
            button.Select();
         }
         else {
            button = GetButton(Buttons.Finish);
            if (button != null && button.Visible) {
               button.Select();
            }
         }

         Refresh();
      }

      /// <summary>
      /// Back is disabled on the first page, on the generation page and on the page right after it,
      /// so generation is never re-entered. After a transfer, Back is also disabled on the transfer
      /// page and on the page directly after it.
      /// </summary>
      private bool GetBackButtonEnabledState(bool dataTransferIsInProgress) {
         if (dataTransferIsInProgress) {
            return false;
         }
         if (SelectedItemIndex == 0) {
            return false;
         }
         if (SelectedPage is SepaGenerationWizardPageGenerateData) {
            return false;
         }
         int previousPageIndex = GetPreviousVisiblePageId(SelectedItemIndex);
         if (previousPageIndex >= 0 && this[previousPageIndex].Page is SepaGenerationWizardPageGenerateData) {
            return false;
         }
         if (SepaBankDataManager.WereDataTransferred) {
            if (SelectedPage is SepaGenerationWizardPageDataTransfer) {
               return false;
            }
            if (previousPageIndex >= 0 && this[previousPageIndex].Page is SepaGenerationWizardPageDataTransfer) {
               return false;
            }
         }

         return true;
      }

      /// <summary>
      /// Scans forward past hidden pages and returns -1 when no visible page follows.
      /// </summary>
      private int GetNextVisiblePageId(int pageId) {
         for (int i = pageId + 1; i < Items.Count; i++) {
            if (IsVisible(i)) {
               return i;
            }
         }
         return -1;
      }

      /// <summary>
      /// Scans backward past hidden pages and returns -1 when none precedes.
      /// </summary>
      private int GetPreviousVisiblePageId(int pageId) {
         for (int i = pageId - 1; i >= 0; i--) {
            if (IsVisible(i)) {
               return i;
            }
         }
         return -1;
      }

      /// <summary>
      /// Buttons are disabled before the save starts. OnSavingDataProviderChanged re-enables them
      /// when the manager reports Finished.
      /// </summary>
      private void SaveAllData() {
         UpdateWizardButtons(true);
         SepaBankDataManager.SaveAllData();
      }

      /// <summary>
      /// The current company sorts before all others, and two current entries compare equal. Any
      /// other pair is ordered by name using the current culture.
      /// </summary>
      private static int SepaCompanyInfoComparison(ISepaCompanyInfo info1, ISepaCompanyInfo info2) {
         if (info1.CurrentCompany && info2.CurrentCompany) {
            return 0;
         }
         if (info1.CurrentCompany) {
            return -1;
         }
         if (info2.CurrentCompany) {
            return 1;
         }
         return string.Compare(info1.Name, info2.Name, StringComparison.CurrentCulture);
      }

      /// <summary>
      /// Builds one entry per company and flags the one whose Guid matches the active company. The
      /// entries are sorted, wrapped read-only and then passed to the provider's FillList.
      /// </summary>
      private ReadOnlyCollection<ISepaCompanyInfo> LoadSepaCompanyInfoList() {
         ICompanyManager companyManager = SessionInstance.Instance.GetManager<ICompanyManager>();
         ICompanyInfo activeCompany = companyManager.GetActiveCompanyInfo();
         ReadOnlyCollection<ICompanyInfo> companyInfoList = companyManager.LoadCompanyInfoList(CompanyInfoFilter.None);
         List<ISepaCompanyInfo> sepaCompanyInfoList = new List<ISepaCompanyInfo>();
         foreach (ICompanyInfo company in companyInfoList) {
            Lannetra.Common.Sepa.DataExchangeContainer.SepaCompanyInfo sepaCompanyInfo = new Lannetra.Common.Sepa.DataExchangeContainer.SepaCompanyInfo();
            sepaCompanyInfo.Id = company.Guid;
            sepaCompanyInfo.Name = company.Name;
            if (company.Guid == activeCompany.Guid) {
               sepaCompanyInfo.CurrentCompany = true;
            }
            sepaCompanyInfoList.Add(sepaCompanyInfo);
         }
         sepaCompanyInfoList.Sort(SepaCompanyInfoComparison);
         ReadOnlyCollection<ISepaCompanyInfo> result = new ReadOnlyCollection<ISepaCompanyInfo>(sepaCompanyInfoList);
         SepaCompanyInfoProvider.FillList(result);
         return result;
      }

      private void InitBC() {
         // wird BC bereits gestartet, dann ignorieren wir BC zu initialisieren
         if (SessionInstance.Instance.Initialized == false) {
            // The kernel and context are started only if the session is not yet initialized.
            // Fragments are loaded from a folder beside this assembly.
            string fragmentsPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Fragments");
            SessionInstance.Instance.InitKernel(fragmentsPath);
            SessionInstance.Instance.InitContext(_context);
         }

         // An application short name already set in the session is kept.
         if (string.IsNullOrEmpty(SessionInstance.Instance.StandardApplicationShortName)) {
            SessionInstance.Instance.StandardApplicationShortName = _applicationShortName;
         }
      }

      /// <summary>
      /// Writes a root element with the date as dd.MM.yyyy, the company name and an OwnerLists
      /// element. That element holds each collection's own XML in list order. An empty list gives
      /// an empty OwnerLists element.
      /// </summary>
      internal string GetXmlPrintData(IList<GridViewOwnerCollection> ownerListCollection) {
         StringBuilder stringBuilder = new StringBuilder();
         using (XmlWriter writer = XmlWriter.Create(stringBuilder)) {
            writer.WriteStartDocument();
            writer.WriteStartElement(_xmlTagRoot);
            writer.WriteElementString(_xmlTagDate, DateTime.Now.ToString("dd.MM.yyyy", CultureInfo.CurrentCulture));
            writer.WriteElementString(_xmlTagCompany, CurrentCompanyName);
            writer.WriteStartElement(_xmlTagOwnerLists);
            foreach (GridViewOwnerCollection ownerCollection in ownerListCollection) {
               ownerCollection.WriteXml(writer);
            }
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.WriteEndDocument();
            writer.Flush();
         }
         return stringBuilder.ToString();
      }

      [SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times")]
      internal static string TransformXmlPrintData(string xmlData, bool includeDetails = true) {
         StringBuilder stringBuilder = new StringBuilder();
         var xslt = new XslCompiledTransform();
         xslt.Load(includeDetails ? Path.Combine(SepaHtmlDir, _printStyleSheetFileName) : Path.Combine(SepaHtmlDir, _noDetailsPrintStyleSheetFileName));
         using (StringReader stringReader = new StringReader(xmlData)) {
            using (XmlReader xmlReader = XmlReader.Create(stringReader)) {
               using (XmlWriter xmlWriter = XmlWriter.Create(stringBuilder)) {
                  xslt.Transform(xmlReader, xmlWriter);
               }
            }
         }
         return stringBuilder.ToString();
      }

      /// <summary>
      /// Image sources keep only their file name. Example: img/logo.png becomes logo.png inside
      /// SepaHtmlDir. Link hrefs are combined whole with that folder.
      /// </summary>
      internal static void InjectPathsInHtml(HtmlDocument htmlDocument) {
         foreach (HtmlElement element in htmlDocument.Images) {
            string fileName = Path.GetFileName(element.GetAttribute("src"));
            element.SetAttribute("src", Path.Combine(SepaHtmlDir, fileName));
         }

         foreach (HtmlElement element in htmlDocument.GetElementsByTagName("link")) {
            string fileName = element.GetAttribute("href");
            element.SetAttribute("href", Path.Combine(SepaHtmlDir, fileName));
         }
      }

      #endregion

      /// <summary>
      /// The flag makes repeated calls do nothing. The manager and browser this form created are
      /// released only when disposing is true, and base.Dispose runs once.
      /// </summary>
      protected override void Dispose(bool disposing) {
         if (!_disposed) {
            if (disposing) {
               if (_sepaBankDataManager != null) {
                  _sepaBankDataManager.Dispose();
                  _sepaBankDataManager = null;
               }
               if (_webBrowser != null) {
                  _webBrowser.Dispose();
                  _webBrowser = null;
               }
            }

            _disposed = true;

            base.Dispose(disposing);
         }
      }

      /// <summary>
      /// Throws ObjectDisposedException once Dispose has run.
      /// </summary>
      protected void CheckIfObjectIsDisposed() {
         if (_disposed) {
            throw new ObjectDisposedException(GetType().ToString());
         }
      }

      #region Designer

      /// <summary>
      /// Also attaches the handlers for QueryCancel, which asks for confirmation, and Shown, which
      /// starts the session.
      /// </summary>
      private void InitializeComponent() {
         SuspendLayout();
         AutoScaleDimensions = new SizeF(96F, 96F);
         ClientSize = new Size(1002, 647);
         Mode = Mode.Navigation;
         Name = "SepaGenerationWizardForm";
         NavigationPanelWidth = 230;
         Text = "IBAN + BIC generieren";
         QueryCancel += SepaGenerationWizardForm_QueryCancel;
         Shown += SepaGenerationWizardForm_Shown;
         ResumeLayout(false);
      }

      #endregion

      #region private fields

      private string _applicationShortName;
      private string _context;
      private ISepaCompanyInfoDataProvider _sepaCompanyInfoProvider;
      private ReadOnlyCollection<ISepaCompanyInfo> _sepaCompanyInfoList;
      /// <summary>
      /// Cached by SepaCurrentCompanyInfo and read directly by OnWizardSave.
      /// </summary>
      internal ISepaCompanyInfo _sepaCurrentCompanyInfo;
      /// <summary>
      /// True until the wizard saves, so closing before that asks for confirmation.
      /// </summary>
      private bool _showQueryCancel;
      private SepaBankDataManager _sepaBankDataManager;
      private WebBrowser _webBrowser;
      private bool _disposed;

      #endregion
   }

   /// <summary>
   /// Wraps a raw window handle so it can be passed where an IWin32Window owner is required.
   /// </summary>
   internal class Win32WindowHandle : IWin32Window {
      private readonly IntPtr _handle;

      public Win32WindowHandle(IntPtr handle) {
         _handle = handle;
      }

      public IntPtr Handle {
         get { return _handle; }
      }
   }
}
