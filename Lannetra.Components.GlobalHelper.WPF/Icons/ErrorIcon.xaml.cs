using System.Windows;
using System.Windows.Controls;

namespace Lannetra.Components.GlobalHelper.WPF.Icons
{
  /// <summary>
  /// Interaction logic for ErrorIcon.xaml
  /// </summary>
  public partial class ErrorIcon : UserControl
  {
    #region Constructors and Destructors

    /// <summary>
    ///   Initializes a new instance of the <see cref="ErrorIcon" /> class.
    /// </summary>
    public ErrorIcon()
    {
      // Builds the visual tree from ErrorIcon.xaml; named elements exist only after this call.
      this.InitializeComponent();
    }

    #endregion
  }
}
