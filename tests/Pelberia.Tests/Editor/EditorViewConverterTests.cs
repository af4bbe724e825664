/*
 * Tests two view converters: the text shown for an asset location status, and the default rounding
 * of a duration column.
 */
using System.Globalization;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.ViewModel;
using Pelberia.Editor.View.Converters;
using Pelberia.Editor.View.ValueConverters;

namespace Pelberia.Tests.Editor;

public class EditorViewConverterTests
{
    [Fact]
    public void An_asset_location_shows_text_only_while_it_is_not_ok()
    {
        var converter = new LocationStatusToStringConverter();

        // Ok converts to null, so a healthy location shows no text at all.
        Assert.Null(converter.Convert(LocationStatus.Ok, typeof(string), null, CultureInfo.InvariantCulture));
        Assert.Equal("Conversion failed", converter.Convert(LocationStatus.ConversionError, typeof(string), null, CultureInfo.InvariantCulture));
        Assert.Equal("Finalizing the operation", converter.Convert(LocationStatus.Finalizing, typeof(string), null, CultureInfo.InvariantCulture));
    }

    [Fact]
    public void A_duration_column_rounds_to_tenths_of_a_second_by_default()
    {
        var converter = new TimeSpanToStringConverter();
        var culture = CultureInfo.InvariantCulture;

        // Taken as milliseconds, 1200 and 1249 both round to 1.2 s, and 1250 rounds up to 1.3 s;
        // the last assert shows that the tenths really differ.
        Assert.Equal(converter.Convert(1200UL, culture), converter.Convert(1249UL, culture));
        Assert.Equal(converter.Convert(1300UL, culture), converter.Convert(1250UL, culture));
        Assert.NotEqual(converter.Convert(1200UL, culture), converter.Convert(1300UL, culture));
    }
}
