/*
 * Shows a popup beside a confirmation password box that reports whether its content matches a main
 * password box. Setting either box, or loading the popup, hooks password-changed and
 * keyboard-focus events on the boxes and on a "plainTextBox" part of their templates. Each of
 * these events calls Update, which passes both passwords to the PasswordEqualViewModel used as
 * DataContext and opens or closes the popup. The popup is placed against the confirmation box and
 * re-placed, with its pointer arrow, when the hosting window moves or resizes. Handlers added on
 * Loaded are removed on Unloaded.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Lannetra.Components.GlobalHelper.WPF.Controls
{
  /// <summary>
  /// A popup used to display if the content of two <see cref="PasswordBox"/>es is equal.
  /// </summary>
  public partial class PasswordEqualPopup
  {
    /// <summary>
    /// Both box properties share one change callback, so changing either one re-targets the popup
    /// at the confirmation box.
    /// </summary>
    public static readonly DependencyProperty ConfirmationPasswordBoxProperty =
      DependencyProperty.Register(
        nameof(ConfirmationPasswordBox),
        typeof(PasswordBox),
        typeof(PasswordEqualPopup),
        new PropertyMetadata(OnPasswordBoxChanged));

    public static readonly DependencyProperty MainPasswordBoxProperty = DependencyProperty.Register(
      nameof(MainPasswordBox),
      typeof(PasswordBox),
      typeof(PasswordEqualPopup),
      new PropertyMetadata(OnPasswordBoxChanged));

    /// <summary>
    /// Confirmation box whose events OnPasswordBoxChanged hooked, kept so they can be unhooked
    /// later.
    /// </summary>
    private PasswordBox _passwordBox;

    public PasswordBox ConfirmationPasswordBox
    {
      get => (PasswordBox)GetValue(ConfirmationPasswordBoxProperty);
      set => SetValue(ConfirmationPasswordBoxProperty, value);
    }

    public PasswordBox MainPasswordBox
    {
      get => (PasswordBox)GetValue(MainPasswordBoxProperty);
      set => SetValue(MainPasswordBoxProperty, value);
    }

    private PasswordEqualViewModel ViewModel => DataContext as PasswordEqualViewModel;

    public PasswordEqualPopup()
    {
      this.InitializeComponent();
      DataContext = new PasswordEqualViewModel();

      if (DesignerProperties.GetIsInDesignMode(this))
        return;

      Loaded += this.Popup_Loaded;
      Unloaded += this.Popup_Unloaded;
    }

    private void Popup_Loaded(object sender, RoutedEventArgs e)
    {
      // Without a confirmation box, or outside a WPF window, there is no window to follow.
      var container = this.ConfirmationPasswordBox != null ? Window.GetWindow(this.ConfirmationPasswordBox) : null;
      if (container != null)
      {
        container.LocationChanged += this.Window_LocationChanged;
        container.SizeChanged += this.Window_LocationChanged;
      }
      // Registering here picks up the template's plain text box, which FindName only finds once
      // the template is applied; RegisterEvents unhooks first, so handlers the property callback
      // already added are not doubled.
      RegisterEvents(this.ConfirmationPasswordBox);
      RegisterEvents(this.MainPasswordBox);
      Update();
    }

    private void Popup_Unloaded(object sender, RoutedEventArgs e)
    {
      var container = this.ConfirmationPasswordBox != null ? Window.GetWindow(this.ConfirmationPasswordBox) : null;
      if (container != null)
      {
        container.LocationChanged -= this.Window_LocationChanged;
        container.SizeChanged -= this.Window_LocationChanged;
      }
      UnregisterEvents(this.ConfirmationPasswordBox);
      UnregisterEvents(this.MainPasswordBox);
    }

    /// <summary>
    /// Removes this popup's handlers before adding them, so repeated calls for one box leave a
    /// single subscription per event.
    /// </summary>
    private void RegisterEvents(PasswordBox passwordBox)
    {
      UnregisterEvents(passwordBox);

      if (passwordBox != null)
      {
        passwordBox.PasswordChanged += this.PasswordBox_PasswordChanged;
        passwordBox.IsKeyboardFocusedChanged += this.PasswordBox_IsKeyboardFocusedChanged;
      }

      var plainTextBox = GetPlainTextBox(passwordBox);
      if (plainTextBox != null)
      {
        plainTextBox.TextChanged += this.PasswordBox_PasswordChanged;
        plainTextBox.IsKeyboardFocusedChanged += this.PasswordBox_IsKeyboardFocusedChanged;
      }
    }

    private void UnregisterEvents(PasswordBox passwordBox)
    {
      if (passwordBox != null)
      {
        passwordBox.PasswordChanged -= this.PasswordBox_PasswordChanged;
        passwordBox.IsKeyboardFocusedChanged -= this.PasswordBox_IsKeyboardFocusedChanged;
      }

      var plainTextBox = GetPlainTextBox(passwordBox);
      if (plainTextBox != null)
      {
        plainTextBox.TextChanged -= this.PasswordBox_PasswordChanged;
        plainTextBox.IsKeyboardFocusedChanged -= this.PasswordBox_IsKeyboardFocusedChanged;
      }
    }

    private static void OnPasswordBoxChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
    {
      if (sender is PasswordEqualPopup popup)
        popup.OnPasswordBoxChanged();
    }

    /// <summary>
    /// Unhooks the previously tracked box, then points PlacementTarget and _passwordBox at the
    /// current confirmation box and forces a re-placement; the main box's handlers are not touched
    /// here.
    /// </summary>
    private void OnPasswordBoxChanged()
    {
      if (this._passwordBox != null)
        UnregisterEvents(this._passwordBox);

      PlacementTarget = ConfirmationPasswordBox;
      this._passwordBox = ConfirmationPasswordBox;

      if (ConfirmationPasswordBox != null)
        RegisterEvents(ConfirmationPasswordBox);

      Reposition();
    }

    private void Window_LocationChanged(object sender, EventArgs e)
    {
      Reposition();
    }

    private void PasswordBox_IsKeyboardFocusedChanged(object sender,
      DependencyPropertyChangedEventArgs e)
    {
      Update();
    }

    private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
    {
      Update();
    }

    protected override void OnOpened(EventArgs e)
    {
      UpdatePointerPosition();
      base.OnOpened(e);
    }

    private void Update()
    {
      ViewModel?.Update(MainPasswordBox.Password, GetConfirmationPassword());
      // && binds tighter than ||, so the popup opens when the confirmation box has focus, or when
      // its plain text box has focus and the text is non-empty.
      IsOpen = ConfirmationPasswordBox?.IsKeyboardFocused == true ||
               GetPlainTextBox(ConfirmationPasswordBox)?.IsKeyboardFocused == true &&
               GetConfirmationPassword().Length > 0;
    }

    /// <summary>
    /// Reads whichever of the two inputs has focus, since that one holds the current text; with
    /// neither focused it falls back to Password, and with no confirmation box it returns null.
    /// </summary>
    private string GetConfirmationPassword()
    {
      if (ConfirmationPasswordBox == null)
        return null;

      if (ConfirmationPasswordBox.IsKeyboardFocused)
        return ConfirmationPasswordBox.Password;

      var plainTextBox = GetPlainTextBox(ConfirmationPasswordBox);
      return plainTextBox?.IsKeyboardFocused == true ? plainTextBox.Text : ConfirmationPasswordBox.Password;
    }

    private static TextBox GetPlainTextBox(PasswordBox passwordBox)
    {
      // Null when the box is null, has no template, or its template has no TextBox named
      // "plainTextBox".
      return passwordBox?.Template?.FindName("plainTextBox", passwordBox) as TextBox;
    }

    private void Reposition()
    {
      var offset = this.HorizontalOffset;
      // Changing HorizontalOffset makes the Popup recompute its placement; restoring the old value
      // keeps the offset but leaves the new position.
      this.HorizontalOffset = offset + 1; // Trigger a reposition
      this.HorizontalOffset = offset;
      UpdatePointerPosition();
    }

    /// <summary>
    /// Candidate placements, tried in order: right of the target, else left of it. arrowY raises
    /// the popup by the InfoBox top margin plus 6; with Margin.Top 10 and offset.Y 0 it is -16.
    /// </summary>
    public CustomPopupPlacement[] PlacePopup(
      Size popupSize,
      Size targetSize,
      Point offset)
    {
      var arrowY = -InfoBox.Margin.Top - 6 + offset.Y;

      return new[]
      {
        new CustomPopupPlacement(new Point(targetSize.Width, arrowY), PopupPrimaryAxis.Vertical),
        new CustomPopupPlacement(new Point(-popupSize.Width, arrowY), PopupPrimaryAxis.Horizontal)
      };
    }

    private void UpdatePointerPosition()
    {
      if (ConfirmationPasswordBox == null)
        return;

      // The confirmation box's top-left corner in InfoBox coordinates: X tells which side the
      // popup landed on, Y where the box sits vertically.
      var popupOrigin = ConfirmationPasswordBox.TranslatePoint(new Point(0, 0), InfoBox);
      var minPointerY = InfoBox.Margin.Top + ConfirmationPasswordBox.ActualHeight / 2 - 2;
      var maxPointerY = InfoBox.ActualHeight - InfoBox.Margin.Bottom - 4;
      // Example: box height 30, InfoBox Margin.Top 10 and origin Y 0 give pointerY 17 and
      // minPointerY 23, so both arrows are hidden.
      var pointerY = popupOrigin.Y + ConfirmationPasswordBox.ActualHeight / 2 + 2;

      if (pointerY < minPointerY || pointerY > maxPointerY)
      {
        this.PopupPointerLeft.Visibility = Visibility.Hidden;
        this.PopupPointerRight.Visibility = Visibility.Hidden;
      }
      else
      {
        // A positive X means the box starts right of the InfoBox's left edge, so the popup sits to
        // its left and the right arrow is shown.
        var left = popupOrigin.X > 0;
        this.PopupPointerLeft.Visibility = left ? Visibility.Hidden : Visibility.Visible;
        this.PopupPointerRight.Visibility = left ? Visibility.Visible : Visibility.Hidden;
      }

      Canvas.SetTop(this.PopupPointerLeft, pointerY);
      Canvas.SetTop(this.PopupPointerRight, pointerY);
    }
  }
}
