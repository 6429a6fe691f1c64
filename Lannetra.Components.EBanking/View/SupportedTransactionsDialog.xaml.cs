/*
 * Window listing which catalogue features an account supports: the constructor binds a
 * SupportedTransactionsViewModel built from the library account, and the button handler only
 * closes the window.
 */
using DDBAC.Net;
using Lannetra.Components.EBanking.ViewModel;
using System.Windows;

namespace Lannetra.Components.EBanking.View;

public partial class SupportedTransactionsDialog : Window
{
    private readonly SupportedTransactionsViewModel _viewModel;

    public SupportedTransactionsDialog(BACAccount account)
    {
        InitializeComponent();

        _viewModel = new SupportedTransactionsViewModel(account);
        DataContext = _viewModel;
    }

    private void Button_Click(object sender, RoutedEventArgs e)
    {
        Close();
    }
}
