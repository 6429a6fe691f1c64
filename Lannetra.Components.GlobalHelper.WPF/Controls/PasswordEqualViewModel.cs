using System;

namespace Lannetra.Components.GlobalHelper.WPF.Controls
{
  /// <summary>
  /// A view model used to determine if the content of two <see cref="System.Windows.Controls.PasswordBox" />es is equal.
  /// </summary>
  internal class PasswordEqualViewModel : BaseViewModel
  {
    #region Attributes

    private bool _isPasswordEqual;

    #endregion

    #region Properties

    public bool IsPasswordEqual
    {
      get { return this._isPasswordEqual; }
      private set
      {
        // The event is raised on every call, even when the value has not changed.
        this._isPasswordEqual = value;
        this.OnPropertyChanged(nameof(IsPasswordEqual));
      }
    }

    #endregion

    public void Update(String password, String confirmationPassword)
    {
      // This is ordinal string equality. Two nulls count as equal, but null and an empty string do
      // not.
      this.IsPasswordEqual = password == confirmationPassword;
    }
  }
}
