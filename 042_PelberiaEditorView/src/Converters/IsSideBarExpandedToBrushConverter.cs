using System;
using System.Globalization;
using Avalonia.Data.Converters;
using Avalonia.Media;

namespace Pelberia.Editor.View.Converters;

/// <summary>
/// The player canvas's border brush: yellow while the drawing side bar is expanded (the canvas is
/// being edited), transparent otherwise.
/// </summary>
public class IsSideBarExpandedToBrushConverter : IValueConverter
{
    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        => value is true ? Brushes.Yellow : Brushes.Transparent;

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        => throw new NotSupportedException();
}
