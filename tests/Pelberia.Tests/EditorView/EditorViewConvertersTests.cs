using System.Globalization;
using Avalonia.Media;
using Pelberia.Client.Controls.Avalonia.Converters;
using Pelberia.Editor.View.ValueConverters;

namespace Pelberia.Tests.EditorView;

public class EditorViewConvertersTests
{
    [Fact]
    public void A_segment_colour_string_paints_its_swatch_and_no_colour_paints_nothing()
    {
        var converter = new StringToBrushConverter();

        var brush = Assert.IsAssignableFrom<ISolidColorBrush>(converter.Convert("#FF336699", typeof(IBrush), null, CultureInfo.InvariantCulture));
        Assert.Equal(Color.FromRgb(0x33, 0x66, 0x99), brush.Color);
        Assert.Null(converter.Convert("", typeof(IBrush), null, CultureInfo.InvariantCulture));
    }

    [Fact]
    public void An_edit_without_download_progress_shows_an_empty_progress_bar()
    {
        var converter = new NullableIntToDoubleConverter();

        Assert.Equal(0d, converter.Convert(null, typeof(double), null, CultureInfo.InvariantCulture));
        Assert.Equal(42d, converter.Convert((int?)42, typeof(double), null, CultureInfo.InvariantCulture));
    }
}
