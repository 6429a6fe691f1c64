using System.Windows.Controls;

namespace Lannetra.Components.GlobalHelper.WPF.Icons
{
  /// <summary>
  ///   Interaction logic for OkIcon.xaml
  /// </summary>
  public partial class OkIcon : UserControl
  {
    #region Constructors and Destructors

    /// <summary>
    ///   Initializes a new instance of the <see cref="OkIcon" /> class.
    /// </summary>
    public OkIcon()
    {
      // Builds the visual tree from OkIcon.xaml; call before touching named elements.
      this.InitializeComponent();
    }

    #endregion
  }
}
