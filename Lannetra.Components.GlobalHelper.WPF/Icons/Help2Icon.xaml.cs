using System.Windows.Controls;

namespace Lannetra.Components.GlobalHelper.WPF.Icons
{
  /// <summary>
  /// Interaction logic for Help2Icon.xaml
  /// </summary>
  public partial class Help2Icon : UserControl
  {
    #region Constructors and Destructors

    /// <summary>
    /// Initializes a new instance of the <see cref="Help2Icon" /> class.
    /// </summary>
    public Help2Icon()
    {
      // Builds the visual tree from Help2Icon.xaml; call before touching named elements.
      this.InitializeComponent();
    }

    #endregion
  }
}
