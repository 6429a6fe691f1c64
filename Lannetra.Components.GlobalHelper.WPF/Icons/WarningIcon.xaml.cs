using System.Windows.Controls;

namespace Lannetra.Components.GlobalHelper.WPF.Icons
{
  /// <summary>
  ///  Interaction logic for WarningIcon.xaml
  /// </summary>
  public partial class WarningIcon : UserControl
  {
    #region Constructors and Destructors

    /// <summary>
    ///   Initializes a new instance of the <see cref="WarningIcon" /> class.
    /// </summary>
    public WarningIcon()
    {
      // Builds the visual tree from WarningIcon.xaml; named elements exist only after this call.
      this.InitializeComponent();
    }

    #endregion
  }
}
