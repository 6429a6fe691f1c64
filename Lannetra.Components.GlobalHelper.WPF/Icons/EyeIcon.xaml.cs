using System.Windows;
using System.Windows.Controls;

namespace Lannetra.Components.GlobalHelper.WPF.Icons
{
  /// <summary>
  ///  Interaction logic for EyeIcon.xaml
  /// </summary>
  public partial class EyeIcon : UserControl
  {
    #region Public Properties

    /// <summary>
    ///  Gets or sets a value indicating whether is closed.
    /// </summary>
    /// <value><c>true</c> if is closed; otherwise, <c>false</c>.</value>
    public bool IsClosed
    {
      get
      {
        // The cast always succeeds because the property is registered as bool and defaults to
        // false.
        return (bool)this.GetValue(IsClosedProperty);
      }
      
      set
      {
        // Bindings and styles set IsClosedProperty directly and skip this setter, so put no extra
        // logic here.
        this.SetValue(IsClosedProperty, value);
      }
    }

    #endregion

    #region Constructors and Destructors

    /// <summary>
    ///  Initializes a new instance of the <see cref="EyeIcon" /> class.
    /// </summary>
    public EyeIcon()
    {
      // Loads EyeIcon.xaml; IsClosed keeps its default of false until a value is set.
      this.InitializeComponent();
    }

    #endregion

    #region Methods

    /// <summary>
    /// The is closed property.
    /// </summary>
    public static readonly DependencyProperty IsClosedProperty = DependencyProperty.Register(
      "IsClosed", typeof(bool), typeof(EyeIcon), new PropertyMetadata(false));

    #endregion
  }
}
