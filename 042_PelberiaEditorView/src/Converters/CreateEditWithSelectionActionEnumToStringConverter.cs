using System;
using System.Globalization;
using Avalonia.Data.Converters;
using Pelberia.Editor.Model.Enums;

namespace Pelberia.Editor.View.Converters;

/// <summary>
/// The text of a "create with selection" choice: a new timeline or a new custom edit.
/// </summary>
public class CreateEditWithSelectionActionEnumToStringConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) => value switch
    {
        CreateEditWithSelectionAction.CreateTimeline => "New Timeline",
        CreateEditWithSelectionAction.CreateCustomEdit => "New Custom Edit",
        _ => value?.ToString(),
    };

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
