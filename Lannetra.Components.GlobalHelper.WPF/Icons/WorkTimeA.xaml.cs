using System.Windows.Controls;

namespace Lannetra.Components.GlobalHelper.WPF.Icons
{
  /// <summary>
  /// Interaction logic for WorkTimeA.xaml
  /// </summary>
  public partial class WorkTimeA : UserControl
  {
    #region Constructors and Destructors

    /// <summary>
    /// Initializes a new instance of the <see cref="WorkTimeA" /> class.
    /// </summary>
    public WorkTimeA()
    {
      // Builds the visual tree from WorkTimeA.xaml; call before touching named elements.
      this.InitializeComponent();
    }

    #endregion
  }
}
