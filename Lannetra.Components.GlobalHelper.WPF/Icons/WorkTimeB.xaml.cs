using System.Windows.Controls;

namespace Lannetra.Components.GlobalHelper.WPF.Icons
{
  /// <summary>
  ///   Interaction logic for WorkTimeB.xaml
  /// </summary>
  public partial class WorkTimeB : UserControl
  {
    #region Constructors and Destructors

    /// <summary>
    ///   Initializes a new instance of the <see cref="WorkTimeB" /> class.
    /// </summary>
    public WorkTimeB()
    {
      // Builds the visual tree from WorkTimeB.xaml; named elements exist only after this call.
      this.InitializeComponent();
    }

    #endregion
  }
}
