using System.Windows.Controls;

namespace Lannetra.Components.GlobalHelper.WPF.Icons
{
  /// <summary>
  ///  Interaction logic for Leave.xaml
  /// </summary>
  public partial class Leave : UserControl
  {
    #region Constructors and Destructors

    /// <summary>
    ///  Initializes a new instance of the <see cref="Leave" /> class.
    /// </summary>
    public Leave()
    {
      // Builds the visual tree from Leave.xaml; call before touching named elements.
      this.InitializeComponent();
    }

    #endregion
  }
}
