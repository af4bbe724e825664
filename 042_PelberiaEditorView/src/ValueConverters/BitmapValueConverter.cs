using System;
using System.Globalization;
using System.IO;
using Avalonia.Data.Converters;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using SkiaSharp;
using Pelberia.Editor.ViewModel.Services.Tagging;

namespace Pelberia.Editor.View.ValueConverters;

/// <summary>
/// Makes an image source of a bitmap the view models hold: an image as it is, a file path (or a
/// thumbnail's path) that exists, encoded bytes, or a Skia bitmap; anything else shows nothing.
/// </summary>
public class BitmapValueConverter : IValueConverter
{
    public static readonly BitmapValueConverter Instance = new();

    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        switch (value)
        {
            case IImage image:
                return image;
            case Thumbnail thumbnail:
                return FromFile(thumbnail.Path);
            case string path:
                return FromFile(path);
            case byte[] bytes when bytes.Length > 0:
                return new Bitmap(new MemoryStream(bytes));
            case SKBitmap skBitmap:
                using (var data = skBitmap.Encode(SKEncodedImageFormat.Png, 100))
                    return new Bitmap(data.AsStream());
            default:
                return null;
        }
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();

    private static Bitmap? FromFile(string? path) =>
        !string.IsNullOrEmpty(path) && File.Exists(path) ? new Bitmap(path) : null;
}
