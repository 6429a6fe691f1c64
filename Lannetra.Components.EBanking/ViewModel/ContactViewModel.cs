/*
 * View model for the contact details window. It loads a Contact model by name, copies its
 * read-only values once, and forwards the editable name, security procedure and communication
 * address straight to the model. Three commands change the security file, show the selected
 * account's supported transactions, or change the protocol, each gated by a can-execute check. The
 * OK override validates the name length before saving and closing.
 */
using Lannetra.Components.EBanking.Interface;
using Lannetra.Components.EBanking.Model;
using Lannetra.Components.GlobalHelper.WPF;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Lannetra.Components.EBanking.ViewModel
{
    using Account = Lannetra.Components.EBanking.Model.Account;

    public class ContactViewModel : EBankingBaseViewModel
    {
        private readonly Contact _contactModel;
        private readonly IMessageBoxService _messageBoxService;
        private readonly IOpenFileDialogService _openFileDialogService;

        private Account? _selectedAccount;

        public ICommand SecurityProcedureCommand { get; set; }

        public ICommand BusinessTransactionsCommand { get; set; }

        public ICommand ProtocolCommand { get; set; }

        public ContactViewModel(IMessageBoxService messageBoxService, IOpenFileDialogService openFileDialogService, string contactName)
        {
            _messageBoxService = messageBoxService;
            _openFileDialogService = openFileDialogService;

            // All loading happens inside the Contact constructor, so the values read below are
            // already filled in.
            _contactModel = new Contact(contactName);

            Protocol = _contactModel.Protocol;
            BankCode = _contactModel.BankCode;
            UserId = _contactModel.UserId;
            CustomerId = _contactModel.CustomerId;
            CommunicationAdress = _contactModel.CommunicationAdress;
            // Accounts refers to the model's own list, and SelectedAccount starts at its first
            // entry, or null when the contact has no accounts.
            Accounts = _contactModel.Accounts;
            SelectedAccount = Accounts.FirstOrDefault();

            // Each can-execute lambda asks the matching method again, so the enabled state follows
            // the current media type and selection.
            SecurityProcedureCommand = new RelayCommand(ChangeSecurityProcedure, (_) => CanChangeSecurityProcedure());
            BusinessTransactionsCommand = new RelayCommand(ShowBusinessTransactions, (_) => CanShowBusinessTransactions());
            ProtocolCommand = new RelayCommand(ChangeProtocol, (_) => CanChangeProtocol());
        }

        public string ContactName
        {
            get => _contactModel.ContactName;
            set
            {
                _contactModel.ContactName = value;
                OnPropertyChanged();
            }
        }

        public string SecurityProcedure
        {
            get => _contactModel.SecurityProcedure;
            set
            {
                _contactModel.SecurityProcedure = value;
                OnPropertyChanged();
            }
        }

        public string CommunicationAdress
        {
            get => _contactModel.CommunicationAdress;
            set
            {
                _contactModel.CommunicationAdress = value;
                OnPropertyChanged();
            }
        }

        public Account? SelectedAccount
        {
            get => _selectedAccount;
            set => SetProperty(ref _selectedAccount, value);
        }

        /// <summary>
        /// These four are set only in the constructor, except Protocol, which ChangeProtocol
        /// refreshes and announces by hand.
        /// </summary>
        public string Protocol { get; set; }

        public string BankCode { get; set; }

        public string UserId { get; set; }

        public string CustomerId { get; set; }

        public List<Account> Accounts { get; set; }

        /// <summary>
        /// A valid name saves and closes through the base OK. Otherwise the user is asked, and only
        /// a No answer cancels the dialog, while Yes or Cancel leave it open so the name can be
        /// edited.
        /// </summary>
        internal override void Ok(object? parameter)
        {
            if (_contactModel.IsContactValid())
            {
                _contactModel.SaveChanges();
                base.Ok(parameter);
                return;
            }

            if (MessageBoxResult.No == _messageBoxService.Show("Kontaktname: dieser Kontaktname darf maximal 27 Zeichen lang sein.\n" +
                    "Wenn Sie dies nicht ändern, kann der Kontakt nicht übernommen werden.\n\n" +
                    "Wollen Sie den Kontaktnamen jetzt ändern (Empfohlen: Ja)?",
                    ContactName, MessageBoxImage.None, MessageBoxButton.YesNoCancel))
                base.Cancel(parameter);
        }

        internal void ChangeSecurityProcedure(object? parameter)
        {
            // Nothing changes when the file dialog service returns null. Otherwise the chosen
            // value becomes the media id, which also replaces the model's procedure text, and
            // bindings are told to reread SecurityProcedure.
            if (_openFileDialogService.ShowFileDialog("HBCI Sicherheitsdatei (*.rdh)|*.rdh" +
                                                      "|FST Sicherheitsdatei (*.fst)|*.fst" +
                                                      "|KEY Sicherheitsdatei(*.key)|*.key" +
                                                      "|Alle Sicherheitsdateien(*.rdh;*.key;*.fst)|*.rdh;*.key;*.fst" +
                                                      "|Alle Dateien (*.*)|*.*") is { } key)
            {
                _contactModel.SecurityMediaId = key;
                OnPropertyChanged(nameof(SecurityProcedure));
            }
        }

        internal void ShowBusinessTransactions(object? parameter)
        {
            // The can-execute check keeps SelectedAccount non-null here; the model finds the
            // library account by its account number.
            _contactModel.ShowBusinessTransactions(SelectedAccount);
        }

        internal bool CanChangeSecurityProcedure()
        {
            return _contactModel.CanChangeSecurityProcedure();
        }

        internal bool CanShowBusinessTransactions()
        {
            return SelectedAccount != null;
        }

        /// <summary>
        /// The model updates its protocol text only when the library reports OK, and copying it
        /// back and raising the change either way keeps the display in step.
        /// </summary>
        internal void ChangeProtocol(object? parameter)
        {
            _contactModel.ChangeProtocol();
            Protocol = _contactModel.Protocol;
            OnPropertyChanged(nameof(Protocol));
        }

        internal bool CanChangeProtocol()
        {
            return _contactModel.CanChangeProtocol();
        }
    }
}
