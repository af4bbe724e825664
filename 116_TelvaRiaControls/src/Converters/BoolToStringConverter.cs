/*
 * Maps bool to a string; all three values stay null until set.
 */
namespace TelvaRia.Controls.Converters;

public class BoolToStringConverter : BoolToValueConverter<string>
{
    public BoolToStringConverter()
    {
    }
}
