/*
 * Base for view models that raise PropertyChanged; derived setters call OnPropertyChanged, which
 * uses the caller's member name when no name is passed.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Lannetra.Components.GlobalHelper.WPF.Controls
{
  /// <summary>
  /// A base class which implements <see cref="INotifyPropertyChanged"/>.
  /// </summary>
  internal class BaseViewModel : INotifyPropertyChanged
  {
    #region Methods

    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
      // Does nothing while no handler is subscribed.
      this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    #endregion

    #region Events

    public event PropertyChangedEventHandler PropertyChanged;

    #endregion
  }
}
