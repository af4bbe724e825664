using System;
using System.Globalization;
using Avalonia.Data.Converters;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Model;

namespace Pelberia.Editor.View.Converters;

/// <summary>
/// The text of a live capture's edit choice: a new timeline, a new custom edit, or the capture
/// alone.
/// </summary>
public class CaptureActionEnumToStringConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) => value switch
    {
        CaptureAction.CreateTimeline => "New Timeline",
        CaptureAction.CreateCustomEdit => "New Custom Edit",
        CaptureAction.CaptureOnly => "Capture Only",
        _ => value?.ToString(),
    };

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
