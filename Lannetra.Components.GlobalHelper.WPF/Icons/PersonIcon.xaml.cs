using System.Windows.Controls;

namespace Lannetra.Components.GlobalHelper.WPF.Icons
{
  /// <summary>
  ///   Interaction logic for PersonIcon.xaml
  /// </summary>
  public partial class PersonIcon : UserControl
  {
    #region Constructors and Destructors

    /// <summary>
    ///   Initializes a new instance of the <see cref="PersonIcon" /> class.
    /// </summary>
    public PersonIcon()
    {
      // Builds the visual tree from PersonIcon.xaml; named elements exist only after this call.
      this.InitializeComponent();
    }

    #endregion
  }
}
