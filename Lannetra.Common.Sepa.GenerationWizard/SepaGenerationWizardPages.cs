/*
 * Wizard pages built on HeaderWizardPage. Each page creates its controls in its constructor and
 * refreshes them from the owning SepaGenerationWizardForm in InitializePage. The form is reached
 * through FindForm, so a page works only once it sits on that form. The result pages show one list
 * of the form's SepaBankDataManager. The selectable ones write checkbox changes into the items'
 * MarkedForSaving and recount the form's MarkedForSavingCount, which the transfer page then
 * reports. The summary page joins all result lists for print and export.
 */
namespace Lannetra.Common.Sepa.GenerationWizard
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Windows.Forms;
    using Lannetra.Common.Sepa.DataExchangeContainer.Interfaces;
    using Tallatix.WizardFramework;

    /// <summary>
    /// A page of the SEPA wizard; the form calls InitializePage each time the page is selected.
    /// </summary>
    public class SepaGenerationWizardPageBase : HeaderWizardPage
    {
        protected SepaGenerationWizardForm WizardForm
        {
            // FindForm gives null while the page is on no form, and member access then throws. A
            // form of another type makes the cast throw.
            get { return (SepaGenerationWizardForm)FindForm(); }
        }

        public virtual void InitializePage()
        {
        }

        protected Label AddText(string text, int height)
        {
            Label label = new Label { Text = text, Dock = DockStyle.Top, Height = height };
            Controls.Add(label);
            return label;
        }

        /// <summary>Buttons that print or export the lists; the print and export go through the form.</summary>
        protected FlowLayoutPanel AddPrintAndExportButtons(Func<IList<GridViewOwnerCollection>> lists, Func<bool> includeDetails)
        {
            FlowLayoutPanel panel = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36 };
            Button print = new Button { Name = "PrintButton", Text = "Drucken", Width = 110 };
            Button export = new Button { Name = "ExportButton", Text = "Exportieren", Width = 110 };
            // Both lambdas are evaluated at click time, so print and export use the current
            // manager data and checkbox state, not the values from construction time.
            print.Click += (sender, e) => WizardForm.PrintLists(lists(), includeDetails());
            export.Click += (sender, e) => WizardForm.ExportLists(lists(), includeDetails());
            panel.Controls.Add(print);
            panel.Controls.Add(export);
            Controls.Add(panel);
            return panel;
        }
    }

    /// <summary>
    /// A page listing bank items; where the user may accept new values, a checkbox per item sets
    /// its MarkedForSaving and the form's MarkedForSavingCount.
    /// </summary>
    public abstract class SepaGenerationWizardResultPage : SepaGenerationWizardPageBase
    {
        private readonly bool _selectable;
        /// <summary>
        /// Chooses which manager list this page shows. It is called on every access, so the page
        /// always follows the manager that the form holds at that moment.
        /// </summary>
        private readonly Func<SepaBankDataManager, IList<IBankItem>> _bankItems;
        /// <summary>
        /// Set while InitializePage adds rows, so the CellValueChanged events raised by filling are
        /// ignored.
        /// </summary>
        private bool _filling;

        protected SepaGenerationWizardResultPage(string title, string text, bool selectable, Func<SepaBankDataManager, IList<IBankItem>> bankItems)
        {
            Title = title;
            _selectable = selectable;
            _bankItems = bankItems;
            Grid = new DataGridView
            {
                Dock = DockStyle.Fill,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                RowHeadersVisible = false,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect
            };
            // With a checkbox column the item columns move one place to the right.
            // InitializePage's value order and the handler's column-0 check depend on this.
            if (selectable)
            {
                Grid.Columns.Add(new DataGridViewCheckBoxColumn { Name = "Accept", HeaderText = "Übernehmen", FillWeight = 50 });
            }
            foreach (string header in new[] { "Art", "Kontoinhaber", "BLZ", "Kontonummer", "IBAN", "BIC" })
            {
                Grid.Columns[Grid.Columns.Add(header, header)].ReadOnly = true;
            }
            // A checkbox edit is committed only when the cell leaves edit mode. Committing on the
            // dirty state makes CellValueChanged fire right on the click.
            Grid.CurrentCellDirtyStateChanged += (sender, e) => Grid.CommitEdit(DataGridViewDataErrorContexts.Commit);
            Grid.CellValueChanged += OnGridCellValueChanged;
            Controls.Add(Grid);
            // On result pages print and export always include details and use the page title as
            // the list title.
            AddPrintAndExportButtons(() => GridViewOwnerCollection.Create(Title, BankItems), () => true);
            // Added last, so WinForms docks it first and it takes the top edge above the grid. The
            // Fill grid, added first, gets the space that remains.
            AddText(text, 48);
        }

        internal DataGridView Grid { get; private set; }

        private IList<IBankItem> BankItems
        {
            get { return _bankItems(WizardForm.SepaBankDataManager); }
        }

        public override void InitializePage()
        {
            _filling = true;
            // Rows are rebuilt on every visit, so checkbox states come from the items'
            // MarkedForSaving and not from earlier grid state.
            Grid.Rows.Clear();
            foreach (IBankItem item in BankItems)
            {
                List<object> values = new List<object> { GridViewOwnerCollection.OwnerText(item.Owner), item.Accountholder, item.BankCode, item.AccountNumber, item.Iban, item.Bic };
                if (_selectable)
                {
                    // Inserted at index 0 to match the checkbox column.
                    values.Insert(0, item.MarkedForSaving);
                }
                // The item rides in the row's Tag so the change handler can write back to it.
                Grid.Rows[Grid.Rows.Add(values.ToArray())].Tag = item;
            }
            _filling = false;
        }

        private void OnGridCellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // Skips events from filling, from pages without a checkbox, from other columns and
            // from the header row (-1). Otherwise the item's MarkedForSaving follows the cell, and
            // a null or any non-true value counts as unchecked.
            if (_filling || !_selectable || e.ColumnIndex != 0 || e.RowIndex < 0)
            {
                return;
            }
            ((IBankItem)Grid.Rows[e.RowIndex].Tag).MarkedForSaving = true.Equals(Grid.Rows[e.RowIndex].Cells[0].Value);
            // The count is recomputed over both selectable lists rather than incremented, so
            // repeated toggling cannot make it drift. For example, 2 marked new items and 1 marked
            // differing item give 3.
            SepaBankDataManager manager = WizardForm.SepaBankDataManager;
            WizardForm.MarkedForSavingCount = manager.BankListIbanBicClearResults.Count(item => item.MarkedForSaving)
                + manager.BankListIbanBicCorrectedResult.Count(item => item.MarkedForSaving);
        }
    }

    public class SepaGenerationWizardPageWelcome : SepaGenerationWizardPageBase
    {
        public SepaGenerationWizardPageWelcome()
        {
            Title = "Willkommen";
            Companies = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true };
            Companies.Columns.Add("Firma", 300);
            Companies.Columns.Add("Zuletzt geprüft", 130);
            Companies.Columns.Add("Mit IBAN/BIC", 110);
            Companies.Columns.Add("Bankverbindungen", 130);
            Controls.Add(Companies);
            AddText("Dieser Assistent ermittelt IBAN und BIC der Bankverbindungen in Ihren Anwendungen aus Kontonummer und "
                + "Bankleitzahl und übernimmt die Werte, die Sie bestätigen. Stand der Firmen:", 48);
        }

        internal ListView Companies { get; private set; }

        public override void InitializePage()
        {
            Companies.Items.Clear();
            foreach (ISepaCompanyInfo company in WizardForm.SepaCompanyInfoList)
            {
                // DateTime.MinValue means the company was never checked. Then the date shows "noch
                // nicht" and both counts stay empty.
                bool checkedBefore = company.LastChecked != DateTime.MinValue;
                Companies.Items.Add(new ListViewItem(new[]
                {
                    company.CurrentCompany ? company.Name + " (aktuelle Firma)" : company.Name,
                    checkedBefore ? company.LastChecked.ToString("dd.MM.yyyy", CultureInfo.CurrentCulture) : "noch nicht",
                    checkedBefore ? company.SepaRecords.ToString(CultureInfo.CurrentCulture) : string.Empty,
                    checkedBefore ? company.TotalRecords.ToString(CultureInfo.CurrentCulture) : string.Empty
                }));
            }
        }
    }

    public class SepaGenerationWizardPageOverview : SepaGenerationWizardPageBase
    {
        public SepaGenerationWizardPageOverview()
        {
            Title = "SEPA-Informationen";
            ReadCheckBox = new CheckBox { Text = "Ich habe die Informationen gelesen.", Dock = DockStyle.Top, Height = 30 };
            // ConditionsRead is a static member of the form type, so the confirmation lasts for
            // the process, beyond this page instance.
            ReadCheckBox.CheckedChanged += (sender, e) => SepaGenerationWizardForm.ConditionsRead = ReadCheckBox.Checked;
            Controls.Add(ReadCheckBox);
            AddText("Im SEPA-Zahlungsverkehr werden Bankverbindungen mit IBAN und BIC statt mit Kontonummer und Bankleitzahl "
                + "angegeben. Der Assistent rechnet Kontonummer und Bankleitzahl in die IBAN um und ermittelt den BIC aus dem "
                + "Bankenverzeichnis.\n\nFür manche Banken gelten besondere Umrechnungsregeln. Prüfen Sie die ermittelten Werte, "
                + "bevor Sie sie übernehmen, und fragen Sie im Zweifel Ihren Geschäftspartner nach seiner IBAN.", 140);
        }

        internal CheckBox ReadCheckBox { get; private set; }

        public override void InitializePage()
        {
            // Restores the checkbox when the page is entered again. Setting Checked raises
            // CheckedChanged, which writes the same value back.
            ReadCheckBox.Checked = SepaGenerationWizardForm.ConditionsRead;
        }
    }

    public class SepaGenerationWizardPageGenerateData : SepaGenerationWizardPageBase
    {
        public SepaGenerationWizardPageGenerateData()
        {
            Title = "IBAN und BIC ermitteln";
            AddText("Die Bankverbindungen werden aus den Anwendungen geladen, IBAN und BIC werden ermittelt. Bitte warten Sie ...", 60);
        }
    }

    public class SepaGenerationWizardPageExistingData : SepaGenerationWizardResultPage
    {
        public SepaGenerationWizardPageExistingData()
            : base("Vorhandene IBAN/BIC", "Diese Bankverbindungen haben bereits IBAN und BIC.", false, manager => manager.BankListIbanBicExistingData)
        {
        }
    }

    public class SepaGenerationWizardPageClearResults : SepaGenerationWizardResultPage
    {
        public SepaGenerationWizardPageClearResults()
            : base("Neue IBAN/BIC", "Für diese Bankverbindungen wurden IBAN und BIC ermittelt. Wählen Sie die Werte aus, die übernommen werden sollen.", true, manager => manager.BankListIbanBicClearResults)
        {
        }
    }

    public class SepaGenerationWizardPageCorrectedResults : SepaGenerationWizardResultPage
    {
        public SepaGenerationWizardPageCorrectedResults()
            : base("Abweichende IBAN/BIC", "Bei diesen Bankverbindungen weichen die gespeicherten IBAN/BIC von den ermittelten ab. Wählen Sie aus, was übernommen werden soll.", true, manager => manager.BankListIbanBicCorrectedResult)
        {
        }
    }

    public class SepaGenerationWizardPageDataTransfer : SepaGenerationWizardPageBase
    {
        private readonly Label _text;

        public SepaGenerationWizardPageDataTransfer()
        {
            Title = "Übernahme";
            _text = AddText(string.Empty, 60);
        }

        public override void InitializePage()
        {
            // MarkedForSavingCount is kept up to date by the checkboxes of the result pages. For
            // example, 0 gives the "no selection" text instead of a count.
            _text.Text = WizardForm.MarkedForSavingCount > 0
                ? string.Format(CultureInfo.CurrentCulture, "{0} ausgewählte Bankverbindungen werden in die Anwendungen übernommen.", WizardForm.MarkedForSavingCount)
                : "Es wurden keine Werte zur Übernahme ausgewählt.";
        }
    }

    public class SepaGenerationWizardPageUnclearResults : SepaGenerationWizardResultPage
    {
        public SepaGenerationWizardPageUnclearResults()
            : base("Nicht umsetzbar", "Für diese Bankverbindungen konnten IBAN und BIC nicht ermittelt werden. Bitte erfragen Sie sie beim Kontoinhaber.", false, manager => manager.BankListIbanBicUnclearResults)
        {
        }
    }

    public class SepaGenerationWizardPageSummary : SepaGenerationWizardPageBase
    {
        private readonly Label _text;
        private readonly CheckBox _details;

        public SepaGenerationWizardPageSummary()
        {
            Title = "Zusammenfassung";
            // Checked by default, so the summary export lists single items unless the user clears
            // the box.
            _details = new CheckBox { Text = "Mit Einzelaufstellung", Dock = DockStyle.Bottom, Checked = true };
            Controls.Add(_details);
            AddPrintAndExportButtons(() => AllLists(), () => _details.Checked);
            _text = AddText(string.Empty, 160);
        }

        public override void InitializePage()
        {
            SepaBankDataManager manager = WizardForm.SepaBankDataManager;
            // {7} inserts the resource text of the save button, so the hint names the button the
            // user actually sees.
            _text.Text = string.Format(
                CultureInfo.CurrentCulture,
                "Bankverbindungen: {0}\nMit vorhandener IBAN/BIC: {1}\nNeue IBAN/BIC übernommen: {2}, nicht übernommen: {3}\n"
                + "Abweichungen übernommen: {4}, nicht übernommen: {5}\nNicht umsetzbar: {6}\n\nMit \"{7}\" wird der Stand der Firma gespeichert.",
                manager.BankItemTotalCount,
                manager.BankListIbanBicExistingData.Count,
                manager.BankListGeneratedAndSavedData.Count,
                manager.BankListGeneratedButNotSavedData.Count,
                manager.BankListCorrectedAndSavedData.Count,
                manager.BankListCorrectedButNotSavedData.Count,
                manager.BankListIbanBicUnclearResults.Count,
                Properties.Resources.SaveButtonText);
        }

        private IList<GridViewOwnerCollection> AllLists()
        {
            SepaBankDataManager manager = WizardForm.SepaBankDataManager;
            // Joins the six lists in this fixed order, with owners ordered within each list by
            // Create. Empty lists add nothing, so a summary without details has one row per
            // non-empty list and owner pair.
            return GridViewOwnerCollection.Create("Vorhandene IBAN/BIC", manager.BankListIbanBicExistingData)
                .Concat(GridViewOwnerCollection.Create("Neue IBAN/BIC übernommen", manager.BankListGeneratedAndSavedData))
                .Concat(GridViewOwnerCollection.Create("Neue IBAN/BIC nicht übernommen", manager.BankListGeneratedButNotSavedData))
                .Concat(GridViewOwnerCollection.Create("Abweichungen übernommen", manager.BankListCorrectedAndSavedData))
                .Concat(GridViewOwnerCollection.Create("Abweichungen nicht übernommen", manager.BankListCorrectedButNotSavedData))
                .Concat(GridViewOwnerCollection.Create("Nicht umsetzbar", manager.BankListIbanBicUnclearResults))
                .ToList();
        }
    }
}
