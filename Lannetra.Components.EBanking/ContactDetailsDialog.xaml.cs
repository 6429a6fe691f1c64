/*
 * Code-behind for the contact details window: the two-argument constructor builds a
 * ContactViewModel from the injected services and contact name, and once the window has loaded it
 * hooks the view model's OK, Cancel and Help actions. OK and Cancel set DialogResult and close the
 * window, while Help opens a help file.
 */
using System.Windows;
using Lannetra.Components.EBanking.Interface;

namespace Lannetra.Components.EBanking
{
    /// <summary>
    /// Interaction logic for ContactDetailsDialog.xaml
    /// </summary>
    public partial class ContactDetailsDialog : Window
    {
        public ContactDetailsDialog()
        {
            InitializeComponent();

            // Hooking up waits for Loaded because the two-argument constructor sets DataContext
            // only after this constructor has finished.
            Loaded += Window_Loaded;
        }

        public ContactDetailsDialog(IMessageBoxService messageBoxService, IOpenFileDialogService openFileDialogService, string contact)
            : this()
        {
            DataContext = new ViewModel.ContactViewModel(messageBoxService, openFileDialogService, contact);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (DataContext is IEBankingWindow window)
            {
                window.OkAction += (result) =>
                    {
                        DialogResult = result;
                        Close();
                    };

                window.CancelAction += (result) =>
                {
                    DialogResult = result;
                    Close();
                };

                window.HelpAction += (result) =>
                    {
                        OnHelp();
                    };
            }
        }

        private void OnHelp()
        {
            System.Windows.Forms.Help.ShowHelp(null, "DDBACCPL.CHM");
        }
    }
}
