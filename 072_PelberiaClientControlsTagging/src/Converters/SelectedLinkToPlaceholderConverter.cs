using System.Globalization;
using Avalonia.Data.Converters;

namespace Pelberia.Client.Controls.Tagging.Converters;

/// <summary>
/// The placeholder of a link list in the Links editor: a prompt while the list has no linked shape
/// (the names of the linked shapes are shown over the box otherwise). The parameter names the list:
/// Activates, Deactivates or Exclusive.
/// </summary>
public class SelectedLinkToPlaceholderConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value is string names && !string.IsNullOrEmpty(names))
            return string.Empty;

        return parameter as string switch
        {
            "Activates" => "Select shapes to activate",
            "Deactivates" => "Select shapes to deactivate",
            _ => "Select exclusive shapes",
        };
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
