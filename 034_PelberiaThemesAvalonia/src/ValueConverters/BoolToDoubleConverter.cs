/*
 * Bool-to-double converter whose constructor presets the two results to 1.0 and 0.5.
 */
namespace Pelberia.Themes.Avalonia.ValueConverters;

public class BoolToDoubleConverter : BoolToValueConverter<double>
{
    public BoolToDoubleConverter()
    {
        TrueValue = 1.0;
        FalseValue = 0.5;
    }
}
