/*
 * Picks one of two brushes for a rate slider segment by comparing the slider value with the
 * segment index given as the converter parameter.
 */
using System.ComponentModel;
using Avalonia.Data.Converters;
using Avalonia.Media;

namespace Pelberia.Editor.View.ValueConverters;

public class RateSliderValueToBackgroundColorConverter : IValueConverter
{
    private const int RateSliderMaximum = 14;
    private const int RateSliderHalfMaximum = 7;

    public SolidColorBrush ActiveBrush { get; set; }
    public SolidColorBrush NonActiveBrush { get; set; }

    public object Convert(object value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
    {
        var sliderValue = (double)value;
        // The parameter must be a string holding an integer.
        var valueToConvert = int.Parse((string)parameter);

        // Segments light up only on the slider's side of 7: below it, segments at or above the
        // value (3 lights "5"); from 7 up, segments below it (10 lights "8", not "12").
        return (sliderValue < RateSliderHalfMaximum && valueToConvert < RateSliderHalfMaximum && sliderValue <= valueToConvert) ||
               (sliderValue >= RateSliderHalfMaximum && valueToConvert >= RateSliderHalfMaximum && sliderValue > valueToConvert)
            ? ActiveBrush
            : NonActiveBrush;
    }

    public object ConvertBack(object value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
