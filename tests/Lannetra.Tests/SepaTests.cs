/*
 * Tests the SEPA IBAN/BIC generation through SepaBankDataManager and its wizard form. Before every
 * test, the constructor sets up process-wide state: a plug-in fragment that registers
 * SepaTestDataProvider with the session kernel, a two-bank file, registry folders for application
 * SEPATEST, a companies file and the conditions flag. Dispose restores the user's conditions value
 * and removes the SEPATEST key and the temp folder. Tests fill the provider's static Items; the
 * manager loads them through LoadData, and every SaveData call is recorded in SavedPackages so
 * tests can check what was written and in which package sizes. Wizard tests show the form
 * modeless, step it with Next and close modal dialogs from a timer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DDBAC.Net.IbanKonverter;
using Lannetra.Common.Sepa.DataExchangeContainer;
using Lannetra.Common.Sepa.DataExchangeContainer.Interfaces;
using Lannetra.Common.Sepa.DataProvider.Interfaces;
using Lannetra.Common.Sepa.GenerationWizard;
using Lannetra.Common.WebHelp;
using Microsoft.Win32;
using MiniExcelLibs;
using Tallatix.BusinessComponents.Core.Objects;
using Tallatix.WizardFramework;
using Xunit;
using Timer = System.Windows.Forms.Timer;

namespace Lannetra.Tests
{
	/// <summary>
	/// The SEPA IBAN/BIC generation and its wizard: session with a Fragments folder registering <see cref="SepaTestDataProvider"/>,
	/// a bank file with two banks (DDBAC_BANKFILE), the product's folders of the application SEPATEST in the registry
	/// (companies in the temp folder, the print style sheets beside the tests).
	/// </summary>
	[Collection("SepaSession")]
	public class SepaTests : IDisposable
	{
		/// <summary>
		/// A user-level key outside SEPATEST, so its single value is saved and restored on its own
		/// rather than deleted with the tree.
		/// </summary>
		private const string ConditionsKey = @"HKEY_CURRENT_USER\Software\Tallatix\Gemeinsame Dateien\Optionen";
		private readonly string _dir = Path.Combine(Path.GetTempPath(), "SepaTests" + Guid.NewGuid().ToString("N"));
		/// <summary>
		/// Field initializers run before the constructor body, so this captures the value before
		/// any test changes it; null means it was absent and Dispose deletes it.
		/// </summary>
		private readonly object _conditionsRead = Registry.GetValue(ConditionsKey, "SepaConditionsRead", null);

		public SepaTests()
		{
			Directory.CreateDirectory(Path.Combine(_dir, "Fragments"));
			// Registers the test provider as a component and attaches it to the data-provider
			// plug-in point for context All and application LFO.
			File.WriteAllText(Path.Combine(_dir, "Fragments", "Test.xml"),
				"<Fragment><Component Name='TestProvider' Type='Lannetra.Tests.SepaTestDataProvider, Lannetra.Tests' />"
				+ "<Extension Point='Lannetra.Common.Sepa.DataProviderPlugIn' Type='Lannetra.Common.Sepa.DataProvider.Interfaces.SepaDataProviderPlugInExtension, Lannetra.Common.Sepa.GenerationWizard'"
				+ " ContextName='All' ApplicationShortName='LFO' ComponentName='TestProvider' /></Fragment>");
			// Only these two bank codes are known, so items with bank code 99999999 cannot be
			// converted and land among the unclear results.
			File.WriteAllText(Path.Combine(_dir, "banks.xml"),
				"<Banks><Bank Code='37040044' Name='Commerzbank' Bic='COBADEFFXXX' /><Bank Code='12030000' Name='DKB' Bic='BYLADEM1001' /></Banks>");
			Environment.SetEnvironmentVariable("DDBAC_BANKFILE", Path.Combine(_dir, "banks.xml"));
			// The kernel reads the plug-in fragment from this folder. The context and application
			// set next decide which registry folders and providers apply.
			SessionInstance.Instance.InitKernel(Path.Combine(_dir, "Fragments"));
			SessionInstance.Instance.InitContext("Standard");
			SessionInstance.Instance.StandardApplicationShortName = "SEPATEST";
			// The lists are static, so each test gets fresh ones instead of inheriting items or
			// packages from the last test.
			SepaTestDataProvider.Items = new List<IBankItem>();
			SepaTestDataProvider.SavedPackages = new List<List<IBankItem>>();
			// The data folder holds Firmen.xml. The program folder is the test output, where the
			// print style sheets lie. The help folder is the temp folder.
			Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Tallatix\SEPATEST\Verzeichnisse", "Daten", _dir);
			Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Tallatix\SEPATEST\Verzeichnisse", "Programm", AppDomain.CurrentDomain.BaseDirectory);
			Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Tallatix\SEPATEST\Verzeichnisse", "Hilfe", _dir);
			// Aktiv marks the first company as the current one. Anwendungen lists the applications
			// each company has, which the provider-selection test relies on.
			File.WriteAllText(Path.Combine(_dir, "Firmen.xml"), "<Firmen Aktiv='6f1c2a9e-3b7d-4c1e-9a55-0d2f4b8e7c11'>"
				+ "<Firma Guid='6f1c2a9e-3b7d-4c1e-9a55-0d2f4b8e7c11' Name='Muster GmbH' Anwendungen='LFO LOHN' />"
				+ "<Firma Guid='b2d4e6f8-1a3c-4e5f-8a7b-9c0d1e2f3a4b' Name='Beispiel KG' Anwendungen='KASSE' /></Firmen>");
			// Preset so the wizard tests pass the Overview page; the one test that needs the
			// refusal sets it back to false.
			SepaGenerationWizardForm.ConditionsRead = true;
		}

		public void Dispose()
		{
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\Tallatix\Gemeinsame Dateien\Optionen"))
			{
				if (_conditionsRead == null)
					key.DeleteValue("SepaConditionsRead", false);
				else
					key.SetValue("SepaConditionsRead", _conditionsRead);
			}
			// false: no exception if the key is already gone.
			Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Tallatix\SEPATEST", false);
			Directory.Delete(_dir, true);
		}

		/// <summary>
		/// Items are added to the provider in call order, which is the order LoadData returns them
		/// and the order they show up in result lists. Missing IBAN and BIC are passed as empty
		/// strings.
		/// </summary>
		private static BankItem Item(string holder, int bankCode, string account, string iban = "", string bic = "")
		{
			var item = new BankItem { Accountholder = holder, BankCode = bankCode, AccountNumber = account, Iban = iban, Bic = bic, Owner = BankItemOwner.Customer };
			SepaTestDataProvider.Items.Add(item);
			return item;
		}

		/// <summary>
		/// Worked case of the sorting: an item without stored values goes to the clear results with
		/// a computed IBAN and BIC. Items with stored values all go to the existing data, and the
		/// one whose stored IBAN differs from the computed IBAN also goes to the corrected results.
		/// A zero account number and an unknown bank code end up unclear.
		/// </summary>
		[Fact]
		public void GeneratesIbanBicSortsItemsIntoResultListsAndSavesTheMarkedOnes()
		{
			var fresh = Item("Anna", 37040044, "532013000");
			var correct = Item("Bernd", 37040044, "532013000", "DE89370400440532013000", "COBADEFFXXX");
			var wrong = Item("Carla", 37040044, "1234567", "DE12370400440001234567", "COBADEFFXXX");
			var foreign = Item("Denis", 37040044, "88776655", "FR1420041010050500013M02606", "PSSTFRPPLIL");
			var zero = Item("Emil", 37040044, "0");
			var unknownBank = Item("Frida", 99999999, "12345");

			using (var manager = new SepaBankDataManager("LFO"))
			{
				manager.LoadAllData("Muster GmbH");
				manager.GenerateIbanBicForAllBankItems();

				Assert.Equal(6, manager.BankItemTotalCount);
				Assert.Equal(new IBankItem[] { fresh }, manager.BankListIbanBicClearResults);
				Assert.Equal(new IBankItem[] { correct, wrong, foreign }, manager.BankListIbanBicExistingData);
				Assert.Equal(new IBankItem[] { wrong }, manager.BankListIbanBicCorrectedResult);
				Assert.Equal(new IBankItem[] { zero, unknownBank }, manager.BankListIbanBicUnclearResults);
				Assert.Equal("DE89370400440532013000", fresh.Iban);
				Assert.Equal("COBADEFFXXX", fresh.Bic);

				// Only marked items count as saved. The provider receives whole packages, so the
				// marked flag is what separates them.
				fresh.MarkedForSaving = true;
				manager.SaveAllData();

				Assert.True(manager.WereDataTransferred);
				Assert.Equal(new IBankItem[] { fresh }, manager.BankListGeneratedAndSavedData);
				Assert.Equal(new IBankItem[] { fresh }, SepaTestDataProvider.SavedPackages.SelectMany(p => p).Where(i => i.MarkedForSaving));
				Assert.Equal("Muster GmbH", SepaTestDataProvider.LastCompany);
			}
		}

		[Fact]
		public void SpacesInTheAccountNumberAreDroppedBeforeConverting()
		{
			var item = new BankItem { BankCode = 37040044, AccountNumber = "12 345 67" };

			// The spaces are removed first, so "12 345 67" is converted as 1234567 and padded to
			// ten digits in the IBAN (…0001234567).
			Assert.Equal("Clear", SepaBankDataManager.GenerateIbanBic(new BACIbanKonverter(), item).ToString());
			Assert.Equal("DE33370400440001234567", item.Iban);
		}

		/// <summary>
		/// Each row is a stored IBAN, a stored BIC, the account kind, the expected IBAN and BIC
		/// afterwards, and the result. A stored value that matches the computed one is kept and the
		/// missing one is filled in (Clear). A stored value that matches nothing gives Unclear. A
		/// lower-case IBAN does not match and is replaced (Corrected). With an unknown bank, the
		/// stored pair is kept as Corrected.
		/// </summary>
		[Theory]
		[InlineData("DE89370400440532013000", "", "x", "DE89370400440532013000", "COBADEFFXXX", "Clear")]  // BIC added
		[InlineData("DE00370400440532013000", "", "x", "DE00370400440532013000", "", "Unclear")]          // other IBAN, no BIC
		[InlineData("", "COBADEFFXXX", "x", "DE89370400440532013000", "COBADEFFXXX", "Clear")]          // IBAN added
		[InlineData("", "INGDDEFFXXX", "x", "", "INGDDEFFXXX", "Unclear")]                              // other BIC
		[InlineData("de89370400440532013000", "COBADEFFXXX", "x", "DE89370400440532013000", "COBADEFFXXX", "Corrected")]  // compared case-sensitively, computed values taken
		[InlineData("DE89370400440532013000", "COBADEFFXXX", "unknown", "DE89370400440532013000", "COBADEFFXXX", "Corrected")] // bank unknown, values stored
		[InlineData("", "", "unknown", "", "", "Unclear")]
		[InlineData("", "", "letters", "", "", "Unclear")]
		public void ClassifiesStoredValuesAgainstTheComputedOnes(string iban, string bic, string kind, string newIban, string newBic, string result)
		{
			// kind picks a bank code missing from the bank file ("unknown") or an account number
			// containing a letter ("letters"); any other kind uses a convertible account.
			var item = new BankItem { BankCode = kind == "unknown" ? 99999999 : 37040044, AccountNumber = kind == "letters" ? "53201300A" : "532013000", Iban = iban, Bic = bic };

			Assert.Equal(result, SepaBankDataManager.GenerateIbanBic(new BACIbanKonverter(), item).ToString());
			Assert.Equal(newIban, item.Iban);
			Assert.Equal(newBic, item.Bic);
		}

		[Fact]
		public void SavesInPackagesOfTenAndOnlyListsWithMarkedItems()
		{
			// 25 convertible items with account numbers 1000 to 1024.
			for (int i = 0; i < 25; i++)
				Item("Kunde " + i, 37040044, (1000 + i).ToString());
			using (var manager = new SepaBankDataManager("LFO"))
			{
				manager.LoadAllData("Muster GmbH");
				manager.GenerateIbanBicForAllBankItems();

				// With nothing marked, SaveAllData makes no SaveData call at all.
				manager.SaveAllData();
				Assert.Empty(SepaTestDataProvider.SavedPackages);

				// One marked item makes SaveAllData send all 25 items in packages of ten: 10, 10
				// and 5. One item counts as saved and 24 as generated but not saved.
				manager.BankListIbanBicClearResults[3].MarkedForSaving = true;
				manager.SaveAllData();
				Assert.Equal(new[] { 10, 10, 5 }, SepaTestDataProvider.SavedPackages.Select(p => p.Count));
				Assert.Single(manager.BankListGeneratedAndSavedData);
				Assert.Equal(24, manager.BankListGeneratedButNotSavedData.Count);
			}
		}

		/// <summary>
		/// A provider is used when its context is the session's Standard or All, and its
		/// application is the manager's own, "framework", or one the active company has. The
		/// company has LFO and LOHN, so LOHN qualifies and KASSE, which only the other company has,
		/// does not.
		/// </summary>
		[Theory]
		[InlineData("Standard", "LFO", true)]
		[InlineData("Professional", "LFO", false)]   // other context
		[InlineData("All", "", false)]               // no application
		[InlineData("All", "framework", true)]
		[InlineData("All", "LOHN", true)]            // enabled for the active company
		[InlineData("All", "KASSE", false)]          // enabled for another company only
		public void UsesProvidersOfTheContextAndOfTheApplicationsTheCompanyHas(string providerContext, string providerApplication, bool usedByLfo)
		{
			var extension = new SepaDataProviderPlugInExtension { ContextName = providerContext, ApplicationShortName = providerApplication };

			// A Frame manager is expected to behave like LFO in every row.
			Assert.Equal(usedByLfo, new SepaBankDataManager("LFO").CanSepaDataProviderBeUsed(extension));
			Assert.Equal(usedByLfo, new SepaBankDataManager("Frame").CanSepaDataProviderBeUsed(extension));
			// any other application takes only its own providers
			Assert.Equal(providerContext != "Professional" && providerApplication == "LOHN", new SepaBankDataManager("Lohn").CanSepaDataProviderBeUsed(extension));
		}

		// ---- the wizard (under Xvfb): the form is shown modeless, dialogs it opens are answered by a timer ----

		private static SepaGenerationWizardForm OpenWizard()
		{
			// Shown modeless so the test keeps control of the thread. Pump runs messages until the
			// first page is selected.
			var form = new SepaGenerationWizardForm("Standard", "LFO");
			form.Show();
			Pump(() => form.SelectedPage != null);
			return form;
		}

		private static void Pump(Func<bool> until)
		{
			// At most 100 rounds of 20 ms, about two seconds. After that it returns even if the
			// condition is still false, and the caller's asserts report the failure.
			for (int i = 0; i < 100 && !until(); i++)
			{
				Application.DoEvents();
				Thread.Sleep(20);
			}
		}

		private static string Next(SepaGenerationWizardForm form)
		{
			// One DoEvents lets the page change finish. The page type name is returned without its
			// prefix, so SepaGenerationWizardPageOverview becomes "Overview".
			form.GetButton(Buttons.Next).PerformClick();
			Application.DoEvents();
			return form.SelectedPage.GetType().Name.Replace("SepaGenerationWizardPage", "");
		}

		/// <summary>Answers the next modal dialogs in turn (message boxes, the save dialog).</summary>
		private static Timer AnswerDialogs(params Action<Form>[] answers)
		{
			// Answers are used in order, one for each newly seen modal form. A dialog that is
			// closing but still visible is in seen, so it never takes a second answer; dialogs
			// beyond the queue are left open.
			var queue = new Queue<Action<Form>>(answers);
			var seen = new HashSet<Form>();
			// A Windows Forms timer ticks on the UI thread inside a modal message loop. That lets
			// it answer a dialog while PerformClick is blocked in ShowDialog.
			var timer = new Timer { Interval = 100 };
			timer.Tick += (sender, e) =>
			{
				Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal && f.Visible && !seen.Contains(f));
				if (dialog != null && queue.Count > 0)
				{
					seen.Add(dialog);
					queue.Dequeue()(dialog);
				}
			};
			timer.Start();
			// Returned so the caller's using disposes the timer, which stops it.
			return timer;
		}

		private static Action<Form> Press(DialogResult result, List<string> captions = null)
		{
			return dialog =>
			{
				captions?.Add(dialog.Text);
				// Setting DialogResult on a modal form closes it with that result; the dialog's
				// caption is recorded first when a list is given.
				dialog.DialogResult = result;
			};
		}

		private static IEnumerable<Control> AllControls(Control parent)
		{
			// Depth-first over every nested control, each parent before its children.
			return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(AllControls(c)));
		}

		private static T Page<T>(SepaGenerationWizardForm form) where T : Control
		{
			// Searches all wizard pages, not only the current one. Single throws unless exactly
			// one page has the type.
			return form.Items.Select(item => item.Page).OfType<T>().Single();
		}

		private static List<string> Rows(SepaGenerationWizardResultPage page)
		{
			// Each grid row's Tag holds its IBankItem; rows are listed by account holder.
			return page.Grid.Rows.Cast<DataGridViewRow>().Select(r => ((IBankItem)r.Tag).Accountholder).ToList();
		}

		/// <summary>
		/// Six items: three convertible ones without stored values (two banks), one with a matching
		/// stored pair, one with a wrong stored IBAN, and one at an unknown bank. Generation gives
		/// 3 clear, 2 existing, 1 corrected and 1 unclear.
		/// </summary>
		private void SixItems()
		{
			Item("Anna", 37040044, "532013000");
			Item("Bernd", 12030000, "202051");
			Item("Clara", 37040044, "1234567");
			Item("Dora", 37040044, "532013000", "DE89370400440532013000", "COBADEFFXXX");
			Item("Emil", 37040044, "1234567", "DE12370400440001234567", "COBADEFFXXX");
			Item("Frida", 99999999, "12345");
		}

		/// <summary>
		/// Before the first run the current company shows "noch nicht". Finishing stores the run's
		/// date and counts, which a second wizard then shows on its welcome page.
		/// </summary>
		[Fact]
		public void WizardWelcomesWithTheCompaniesAndFinishStoresTheCountsShownNextTime()
		{
			SixItems();
			using (var form = OpenWizard())
			{
				Assert.IsType<SepaGenerationWizardPageWelcome>(form.SelectedPage);
				var companies = Page<SepaGenerationWizardPageWelcome>(form).Companies.Items.Cast<ListViewItem>().ToList();
				Assert.Equal(new[] { "Muster GmbH (aktuelle Firma)", "Beispiel KG" }, companies.Select(c => c.Text));
				Assert.Equal("noch nicht", companies[0].SubItems[1].Text);

				while (!(form.SelectedPage is SepaGenerationWizardPageSummary))
					Next(form);
				form.GetButton(Buttons.Finish).PerformClick();
				Application.DoEvents();
				Assert.False(form.Visible);
			}
			// A new form reads the values written by the first one's Finish.
			using (var form = OpenWizard())
			{
				var current = Page<SepaGenerationWizardPageWelcome>(form).Companies.Items[0];
				Assert.Equal(DateTime.Now.ToString("dd.MM.yyyy"), current.SubItems[1].Text);
				Assert.Equal("2", current.SubItems[2].Text);   // Dora and Emil had IBAN/BIC, nothing was accepted
				Assert.Equal("6", current.SubItems[3].Text);
				form.Dispose();
			}
		}

		[Fact]
		public void OverviewRefusesNextUntilTheConditionsAreRead()
		{
			// Starts unread. Two answers are queued because the second and third Next each raise a
			// message box, while the first Next moves from Welcome to Overview.
			SepaGenerationWizardForm.ConditionsRead = false;
			var captions = new List<string>();
			using (var form = OpenWizard())
			using (AnswerDialogs(Press(DialogResult.OK, captions), Press(DialogResult.OK, captions)))
			{
				Assert.Equal("Overview", Next(form));
				Assert.Equal("Overview", Next(form));
				Assert.Equal("Overview", Next(form));
				Assert.Equal(new[] { form.Text, form.Text }, captions);   // a message box each time
				Assert.False(Page<SepaGenerationWizardPageOverview>(form).ReadCheckBox.Checked);

				// Ticking the box is expected to set the static flag directly.
				Page<SepaGenerationWizardPageOverview>(form).ReadCheckBox.Checked = true;
				Assert.True(SepaGenerationWizardForm.ConditionsRead);
				Assert.Equal("Summary", Next(form));   // generation found no items: every result page stays hidden
			}
		}

		[Fact]
		public void WizardGeneratesShowsTheResultPagesAndSavesExactlyTheTickedItems()
		{
			// Seven items: the six standard ones plus a further convertible one, so the clear list
			// gets four rows.
			SixItems();
			Item("Gustav", 37040044, "7654321");
			using (var form = OpenWizard())
			{
				// Welcome to Overview. The next Next enters GenerateData, which moves on by itself
				// to ExistingData.
				Next(form);
				Assert.Equal("ExistingData", Next(form));   // GenerateData moved on by itself
				Assert.Equal(new[] { "Dora", "Emil" }, Rows(Page<SepaGenerationWizardPageExistingData>(form)));
				Assert.Equal("ClearResults", Next(form));
				var clear = Page<SepaGenerationWizardPageClearResults>(form);
				Assert.Equal(new[] { "Anna", "Bernd", "Clara", "Gustav" }, Rows(clear));
				// Ticking the first-column cell marks the item, so rows 1 and 3 give a count of
				// two.
				clear.Grid.Rows[1].Cells[0].Value = true;
				clear.Grid.Rows[3].Cells[0].Value = true;
				Assert.Equal(2, form.MarkedForSavingCount);
				Assert.Equal("CorrectedResults", Next(form));
				var corrected = Page<SepaGenerationWizardPageCorrectedResults>(form);
				Assert.Equal(new[] { "Emil" }, Rows(corrected));
				corrected.Grid.Rows[0].Cells[0].Value = true;
				// The Next button text changes because the next step transfers the marked values.
				Assert.Equal("Werte übernehmen >", form.GetButton(Buttons.Next).Text);
				Assert.Equal("DataTransfer", Next(form));
				// The three marked items are saved in load order, the corrected one carrying the
				// computed IBAN.
				var saved = SepaTestDataProvider.SavedPackages.SelectMany(p => p).Where(i => i.MarkedForSaving).ToList();
				Assert.Equal(new[] { "Bernd", "Emil", "Gustav" }, saved.Select(i => i.Accountholder));
				Assert.Equal("DE02120300000000202051", saved[0].Iban);
				Assert.Equal("DE33370400440001234567", saved[1].Iban);   // the corrected IBAN, not the stored DE12…
				Assert.Equal("UnclearResults", Next(form));
				Assert.Equal(new[] { "Frida" }, Rows(Page<SepaGenerationWizardPageUnclearResults>(form)));
				Assert.Equal("Summary", Next(form));
				form.Dispose();
			}
		}

		[Fact]
		public void ExportWritesTheListedItemsIntoAnXlsxFile()
		{
			SixItems();
			string file = Path.Combine(_dir, "neu.xlsx");
			using (var form = OpenWizard())
			{
				Next(form);
				Next(form);
				Next(form);
				Button export = AllControls(Page<SepaGenerationWizardPageClearResults>(form)).OfType<Button>().Single(b => b.Name == "ExportButton");
				using (AnswerDialogs(SaveAs(file), Press(DialogResult.OK)))
					export.PerformClick();
				form.Dispose();
			}

			// Read with the header row as keys; the columns Kontoinhaber, IBAN, BIC and Firma are
			// checked.
			var rows = MiniExcel.Query(file, useHeaderRow: true).Cast<IDictionary<string, object>>().ToList();
			Assert.Equal(new[] { "Anna", "Bernd", "Clara" }, rows.Select(r => (string)r["Kontoinhaber"]));
			Assert.Equal("DE89370400440532013000", rows[0]["IBAN"]);
			Assert.Equal("COBADEFFXXX", rows[0]["BIC"]);
			Assert.Equal("Muster GmbH", rows[0]["Firma"]);
		}

		private static Action<Form> SaveAs(string file)
		{
			return dialog =>
			{
				// Fills the dialog's editable combo box with the file name and presses its Save
				// button, ignoring the & mnemonic in the label.
				AllControls(dialog).OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = file;
				AllControls(dialog).OfType<Button>().First(b => b.Text.Replace("&", "") == "Save").PerformClick();
			};
		}

		[Fact]
		public void PrintTransformsTheListsWithTheStyleSheetsOfTheFramePath()
		{
			SixItems();
			using (var form = OpenWizard())
			{
				Next(form);
				Next(form);
				var lists = GridViewOwnerCollection.Create("Vorhandene IBAN/BIC", form.SepaBankDataManager.BankListIbanBicExistingData);

				string xml = form.GetXmlPrintData(lists);
				// The default call renders the full table with one row per item. With false, only
				// each list's title, owner and count are rendered, so no account holder appears.
				string html = SepaGenerationWizardForm.TransformXmlPrintData(xml);
				string counts = SepaGenerationWizardForm.TransformXmlPrintData(xml, false);
				form.Dispose();

				Assert.Contains("<h1>IBAN + BIC: Muster GmbH</h1>", html);
				Assert.Contains("<td>Dora</td><td>37040044</td><td>532013000</td><td>DE89370400440532013000</td><td>COBADEFFXXX</td>", html);
				Assert.Contains("<td>Vorhandene IBAN/BIC</td><td>Kunden</td><td>2</td>", counts);
				Assert.DoesNotContain("Dora", counts);
			}
		}

		[Fact]
		public void F1OpensTheWebHelpTopicOfThePageAndAnUnknownContextFails()
		{
			var opened = new List<string>();
			StaticConfiguration.IsRunningInUnitTest = true;
			StaticConfiguration.HelpSourceMode = StaticConfiguration.HelpSourceModes.LocalFileServer;
			string baseUrl = new Uri(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WebHelp")).AbsoluteUri;
			StaticConfiguration.LocalFileServerUrl = baseUrl;
			StaticConfiguration.RepetitiveCallIgnoreTime = TimeSpan.Zero;
			ProductInfoParameters.ProductMatNoOverride = "04711";
			ProductInfoParameters.AppMatNoOverride = "00815";
			HelpCaller.Instance.ShowHelpWebPageAction = opened.Add;
			using (var form = OpenWizard())
			{
				var f1 = Message.Create(form.Handle, 0x100 /* WM_KEYDOWN */, (IntPtr)Keys.F1, IntPtr.Zero);
				// F1 is sent through a control on the Welcome page and, after one Next, on the
				// Overview page; each is expected to open its own topic under FolderA.
				Page<SepaGenerationWizardPageWelcome>(form).Companies.PreProcessMessage(ref f1);
				Next(form);
				Page<SepaGenerationWizardPageOverview>(form).ReadCheckBox.PreProcessMessage(ref f1);
				form.Dispose();
			}

			Assert.Equal(new[] { baseUrl + "/FolderA/sepa_willkommen.htm", baseUrl + "/FolderA/sepa_uebersicht.htm" }, opened);
			// An unknown context name is expected to fail with ArgumentOutOfRangeException.
			Assert.Throws<ArgumentOutOfRangeException>(() => new SepaGenerationWizardFormCom().ShowDialog(0, "Enterprise", "LFO"));
		}

		/// <summary>
		/// With only an item that has stored values, the visible path goes straight from
		/// ExistingData to Summary and Next reads "Weiter &gt;". With only a convertible new item,
		/// ClearResults and DataTransfer show instead and Next reads "Werte übernehmen &gt;". Back
		/// is disabled in both cases once generation has run.
		/// </summary>
		[Theory]
		[InlineData(true, "Welcome Overview GenerateData ExistingData Summary", "Weiter >")]
		[InlineData(false, "Welcome Overview GenerateData ClearResults DataTransfer Summary", "Werte übernehmen >")]
		public void ResultPagesShowOnlyForTheirListsAndBackNeverReturnsToTheGeneration(bool existing, string visiblePages, string nextText)
		{
			if (existing)
				Item("Dora", 37040044, "532013000", "DE89370400440532013000", "COBADEFFXXX");
			else
				Item("Anna", 37040044, "532013000");
			using (var form = OpenWizard())
			{
				Next(form);
				Next(form);

				// Lists the indices of visible pages through the form's IsVisible(int) method.
				Assert.Equal(visiblePages, string.Join(" ", Enumerable.Range(0, form.Items.Count).Where(form.IsVisible)
					.Select(i => form.Items[i].Key.Replace("SepaGenerationWizardPage", ""))));
				Assert.Equal(nextText, form.GetButton(Buttons.Next).Text);
				Assert.False(form.GetButton(Buttons.Back).Enabled);
				form.Dispose();
			}
		}

		[Fact]
		public void AfterTheTransferBackStaysBlockedAndCancelAsks()
		{
			Item("Anna", 37040044, "532013000");
			Item("Frida", 99999999, "12345");
			using (var form = OpenWizard())
			{
				Next(form);
				Next(form);
				Page<SepaGenerationWizardPageClearResults>(form).Grid.Rows[0].Cells[0].Value = true;
				Assert.Equal("DataTransfer", Next(form));
				Assert.True(form.SepaBankDataManager.WereDataTransferred);
				Assert.False(form.GetButton(Buttons.Back).Enabled);
				Assert.Equal("UnclearResults", Next(form));
				Assert.False(form.GetButton(Buttons.Back).Enabled);

				// Cancel asks for confirmation: No keeps the wizard open and Yes closes it.
				using (AnswerDialogs(Press(DialogResult.No)))
					form.GetButton(Buttons.Cancel).PerformClick();
				Assert.True(form.Visible);
				using (AnswerDialogs(Press(DialogResult.Yes)))
					form.GetButton(Buttons.Cancel).PerformClick();
				Assert.False(form.Visible);
			}
		}
	}

	/// <summary>
	/// Runs this collection apart from every other test collection, since the session singleton,
	/// environment variable, registry keys and provider statics are shared across the process.
	/// </summary>
	[CollectionDefinition("SepaSession", DisableParallelization = true)]
	public class SepaSessionCollection
	{
	}

	/// <summary>The test's application: hands out <see cref="Items"/> and records each package it is asked to save.</summary>
	public class SepaTestDataProvider : ILannetraCommonSepaDataProvider
	{
		/// <summary>
		/// Static because the test never holds the provider instance; SepaTests' constructor resets
		/// them before each test.
		/// </summary>
		internal static List<IBankItem> Items;
		internal static List<List<IBankItem>> SavedPackages;
		internal static string LastCompany;

		public string ApplicationName => "Testanwendung";
		/// <summary>
		/// Records the company name the manager passes in, so tests can check which company the
		/// data was saved for.
		/// </summary>
		public string ActiveCompanyName { set { LastCompany = value; } }
		public string ActiveApplicationShortName { set { } }

		public IBankList LoadData()
		{
			// Builds a new list on every call, in the order of Items.
			var list = new BankList();
			Items.ForEach(list.Add);
			return list;
		}

		public void SaveData(IBankList bankList)
		{
			// Adds one entry per call, whose length is the package size the manager used.
			SavedPackages.Add(Enumerable.Range(0, bankList.Count).Select(bankList.Item).ToList());
		}
	}
}
