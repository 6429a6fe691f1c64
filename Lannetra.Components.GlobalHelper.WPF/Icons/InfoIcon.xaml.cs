using System.Windows.Controls;

namespace Lannetra.Components.GlobalHelper.WPF.Icons
{
  /// <summary>
  /// Interaction logic for InfoIcon.xaml
  /// </summary>
  public partial class InfoIcon : UserControl
  {
    #region Constructors and Destructors

    /// <summary>
    /// Initializes a new instance of the <see cref="InfoIcon" /> class.
    /// </summary>
    public InfoIcon()
    {
      // Builds the visual tree from InfoIcon.xaml; call before touching named elements.
      this.InitializeComponent();
    }

    #endregion
  }
}
