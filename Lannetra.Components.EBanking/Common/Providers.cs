using Lannetra.Components.EBanking.Interface;
using System.Windows;

namespace Lannetra.Components.EBanking.Common;

public class MessageBoxProvider : IMessageBoxService
{
    public MessageBoxResult Show(string text, string caption, MessageBoxImage image, MessageBoxButton button) =>
        MessageBox.Show(text, caption, button, image);
}

public class OpenFileDialogProvider : IOpenFileDialogService
{
    public string ShowFileDialog(string filter)
    {
        var dialog = new Microsoft.Win32.OpenFileDialog { Filter = filter };
        return dialog.ShowDialog() == true ? dialog.FileName : null;
    }
}
