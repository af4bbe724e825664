/*
 * Closes BoolToValueConverter over several Avalonia value types, so each can be created as a
 * non-generic converter; only the double variant sets defaults.
 */
using Avalonia.Layout;
using Avalonia.Media;
using Pelberia.Themes.Avalonia.ValueConverters;

namespace Pelberia.Editor.View.ValueConverters
{
    public class BoolToStringConverter : BoolToValueConverter<string> { }
    public class BoolToFontWeightConverter : BoolToValueConverter<FontWeight> { }
    public class BoolToDoubleConverter : BoolToValueConverter<double>
    {
        public BoolToDoubleConverter()
        {
            // Defaults map true to 1.0 and false to 0.5; values set later, for example from
            // markup, replace them.
            TrueValue = 1.0;
            FalseValue = 0.5;
        }
    }

    public class HorizontalAlignmentToDoubleConverter : BoolToValueConverter<HorizontalAlignment> { }
    public class BoolToBrushConverter : BoolToValueConverter<IBrush> { }
    public class BoolToThicknessConverter : BoolToValueConverter<global::Avalonia.Thickness> { }
}
