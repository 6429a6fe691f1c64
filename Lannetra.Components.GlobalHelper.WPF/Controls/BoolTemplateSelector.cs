using System.Windows;
using System.Windows.Controls;

namespace Lannetra.Components.GlobalHelper.WPF.Controls
{
  /// <summary>
  /// A <see cref="DataTemplateSelector"/> which can select templates based on booleans.
  /// </summary>
  internal class BoolTemplateSelector : DataTemplateSelector
  {
    public override DataTemplate SelectTemplate(object item, DependencyObject container)
    {
      // Null and non-bool items get no template, which leaves the choice to WPF's default.
      if (!(item is bool value))
        return null;

      // An unset template also yields null.
      return value ? this.TrueTemplate : this.FalseTemplate;
    }

    public DataTemplate FalseTemplate { get; set; }

    public DataTemplate TrueTemplate { get; set; }
  }
}
