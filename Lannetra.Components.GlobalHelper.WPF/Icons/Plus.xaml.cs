using System.Windows.Controls;

namespace Lannetra.Components.GlobalHelper.WPF.Icons
{
  /// <summary>
  ///   Interaction logic for Plus.xaml
  /// </summary>
  public partial class Plus : UserControl
  {
    #region Constructors and Destructors

    /// <summary>
    ///   Initializes a new instance of the <see cref="Plus" /> class.
    /// </summary>
    public Plus()
    {
      // Builds the visual tree from Plus.xaml; call before touching named elements.
      this.InitializeComponent();
    }

    #endregion
  }
}
