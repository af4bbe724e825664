/*
 * Maps bool to 1.0 or 0.0, and any non-bool input to 0.0.
 */
using Avalonia.Data;
using Avalonia.Data.Converters;

namespace TelvaRia.Controls.Converters;

public class BoolToDoubleConverter : BoolToValueConverter<double>
{
    public BoolToDoubleConverter()
    {
        TrueValue = 1.0;
        FalseValue = 0.0;
        DefaultValue = 0.0;
    }
}
