/*
 * Maps bool to a FontWeight; the constructor leaves all three values at their defaults.
 */
using Avalonia.Media;

namespace TelvaRia.Controls.Converters;

public class BoolToFontWeightConverter : BoolToValueConverter<FontWeight>
{
    public BoolToFontWeightConverter()
    {
    }
}
