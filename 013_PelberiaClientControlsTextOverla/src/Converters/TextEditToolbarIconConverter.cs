/*
 * Picks the toolbar icon for a text-formatting option or a text alignment. It maps the value to a
 * resource key name and asks a shared StringToDynamicResourceConverter for a Geometry under that
 * key, returning null whenever no name applies.
 */
using System;
using System.Globalization;
using Avalonia.Data.Converters;
using Avalonia.Media;
using Pelberia.Client.Controls.TextOverlay.ViewModels.Enums;
using Pelberia.Themes.Avalonia.ValueConverters;
using SkiaSharp;

namespace Pelberia.Client.Controls.TextOverlay.Avalonia.Converters;

public class TextEditToolbarIconConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        string name = null;
        // The switch is on the value's runtime type. Anything other than a TextEditFontStyleKind
        // or an SKTextAlign, including null, leaves name null.
        switch (value)
        {
            case TextEditFontStyleKind styleKind:
                // Enum members without an entry map to null, so they get no icon rather than an
                // error.
                name = styleKind switch
                {
                    TextEditFontStyleKind.Bold   => "TextBold",
                    TextEditFontStyleKind.Italic => "TextItalic",
                    TextEditFontStyleKind.Underline => "TextUnderline",
                    TextEditFontStyleKind.Stroked   => "TextStroked",
                    TextEditFontStyleKind.WrapText     => "TextWrap",
                    TextEditFontStyleKind.AutoShrinkText   => "TextShrink",
                    _ => null
                };
                break;
            case SKTextAlign alignKind:
                name = alignKind switch
                {
                    SKTextAlign.Left   => "AlignLeft",
                    SKTextAlign.Center => "AlignCenter",
                    SKTextAlign.Right  => "AlignRight",
                    _ => null
                };
                break;
        }

        if (name != null)
        {
            // The key is passed as the value with Geometry as the target type, while the caller's
            // parameter and culture pass through unchanged.
            return ResourceConverter.Convert(name, typeof(Geometry), parameter, culture);
        }

        return null;
    }
    
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Writing back is unsupported and throws.
        throw new NotSupportedException();
    }
    
    /// <summary>
    /// One static instance serves every conversion and every instance of this converter.
    /// </summary>
    private static readonly StringToDynamicResourceConverter ResourceConverter = new();
}
