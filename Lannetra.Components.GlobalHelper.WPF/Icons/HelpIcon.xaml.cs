using System.Windows.Controls;

namespace Lannetra.Components.GlobalHelper.WPF.Icons
{
  /// <summary>
  ///   Interaction logic for HelpIcon.xaml
  /// </summary>
  public partial class HelpIcon : UserControl
  {
    #region Constructors and Destructors

    /// <summary>
    ///   Initializes a new instance of the <see cref="HelpIcon" /> class.
    /// </summary>
    public HelpIcon()
    {
      // Builds the visual tree from HelpIcon.xaml; call before touching named elements.
      this.InitializeComponent();
    }

    #endregion
  }
}
