using System.Windows.Controls;

namespace Lannetra.Components.GlobalHelper.WPF.Icons
{
  /// <summary>
  // Interaction logic for HomeIcon.xaml
  /// </summary>
  public partial class HomeIcon : UserControl
  {
    #region Constructors and Destructors

    /// <summary>
    ///   Initializes a new instance of the <see cref="HomeIcon" /> class.
    /// </summary>
    public HomeIcon()
    {
      // Builds the visual tree from HomeIcon.xaml; call before touching named elements.
      this.InitializeComponent();
    }

    #endregion
  }
}
