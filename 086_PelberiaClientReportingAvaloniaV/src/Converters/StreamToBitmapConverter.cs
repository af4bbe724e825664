using System;
using System.Globalization;
using System.IO;
using Avalonia;
using Avalonia.Data.Converters;
using Avalonia.Media.Imaging;

namespace Pelberia.Client.Reporting.Avalonia.Converters;

/// <summary>
/// Decodes a page image stream into a bitmap for an Image control; the stream is read from its
/// start each time.
/// </summary>
public class StreamToBitmapConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value is not Stream stream)
        {
            return AvaloniaProperty.UnsetValue;
        }

        if (stream.CanSeek)
        {
            stream.Position = 0;
        }

        return new Bitmap(stream);
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
