using System;
using System.Windows;

namespace Lannetra.Components.EBanking.Interface;

/// <summary>The e-banking flags in the registry.</summary>
public interface IEbankingRegistryHelper
{
    bool UseMt940ForAccountMovements();

    bool DeactivateVopEnabled();

    bool IsDdbacNetActivated();
}

public interface IMessageBoxService
{
    MessageBoxResult Show(string text, string caption, MessageBoxImage image, MessageBoxButton button);
}

public interface IOpenFileDialogService
{
    /// <summary>The chosen file, or null when cancelled.</summary>
    string ShowFileDialog(string filter);
}

/// <summary>A dialog's view model whose OK, cancel and help the window carries out.</summary>
public interface IEBankingWindow
{
    Action<bool> OkAction { get; set; }

    Action<bool> CancelAction { get; set; }

    Action<bool> HelpAction { get; set; }
}
