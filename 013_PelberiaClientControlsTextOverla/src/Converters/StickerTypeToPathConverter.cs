using System;
using System.Globalization;
using Avalonia.Data.Converters;
using Avalonia.Media;
using Pelberia.Client.Controls.TextOverlay.ViewModels.Helpers;
using Pelberia.Client.Skia.Shapes.Abstraction;
namespace Pelberia.Client.Controls.TextOverlay.Avalonia.Converters;

/// <summary>
/// Maps a sticker type to its icon shape, from the sticker's SVG path in StickersRepository.
/// </summary>
public class StickerTypeToPathConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        value is StickerTypes type && StickersRepository.StickerPaths.TryGetValue(type, out var data)
            ? StreamGeometry.Parse(data.SvgPath)
            : null;

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}

/// <summary>
/// Maps a sticker type to a brush of the sticker's colour in StickersRepository.
/// </summary>
public class StickerTypeToColorConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        value is StickerTypes type && StickersRepository.StickerPaths.TryGetValue(type, out var data)
            ? new SolidColorBrush(new Color(data.Color.Alpha, data.Color.Red, data.Color.Green, data.Color.Blue))
            : null;

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
