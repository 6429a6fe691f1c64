using System.Windows.Controls;

namespace Lannetra.Components.GlobalHelper.WPF.Icons
{
  /// <summary>
  ///   Interaction logic for TrashBin.xaml
  /// </summary>
  public partial class TrashBin : UserControl
  {
    #region Constructors and Destructors

    /// <summary>
    ///   Initializes a new instance of the <see cref="TrashBin" /> class.
    /// </summary>
    public TrashBin()
    {
      // Builds the visual tree from TrashBin.xaml; call before touching named elements.
      this.InitializeComponent();
    }

    #endregion
  }
}
