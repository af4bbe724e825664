/*
 * Maps bool to a Thickness; all three values start as the default Thickness.
 */
using Avalonia;

namespace TelvaRia.Controls.Converters;

public class BoolToThicknessConverter : BoolToValueConverter<Thickness>
{
    public BoolToThicknessConverter()
    {
    }
}
