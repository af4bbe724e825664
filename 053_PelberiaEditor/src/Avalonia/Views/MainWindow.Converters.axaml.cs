/*
 * Holds static converters shared by MainWindow bindings. They map booleans to font scale, theme
 * brushes and grid lengths, and convert rectangles and resource-key strings.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using Pelberia.Editor.View.ValueConverters;
using ThemeConverters = Pelberia.Themes.Avalonia.ValueConverters;

namespace Pelberia.Editor.Avalonia.Views
{
    public partial class MainWindow
    {
        private static readonly ThemeConverters.BoolToValueConverter<double> TreeViewFontSizeConverter = new()
        {
            FalseValue = 0.0,
            TrueValue = 1.0
        };

        /// <summary>
        /// The brushes are looked up once, when the static fields initialize. If
        /// Application.Current is null or a key is not a brush, that value is null.
        /// </summary>
        private static readonly BoolToBrushConverter ColorSelectedConverter = new()
        {
            FalseValue = FindBrush("P9"),
            TrueValue = FindBrush("S9")
        };

        private static readonly BoolToBrushConverter ColorSelectedUnsyncConverter = new()
        {
            FalseValue = FindBrush("P8"),
            TrueValue = FindBrush("S8")
        };

        private static readonly ThemeConverters.SystemRectToAvRectConverter SystemRectConverter = new();

        private static readonly ThemeConverters.StringToDynamicResourceConverter StringToResourceConverter = new();

        /// <summary>
        /// False collapses the panel to 0 pixels, while true gives it one star share of the
        /// remaining space.
        /// </summary>
        private static readonly ThemeConverters.BoolToValueConverter<GridLength> PanelLengthConverter = new()
        {
            FalseValue = new GridLength(0.0, GridUnitType.Pixel),
            TrueValue = new GridLength(1.0, GridUnitType.Star)
        };

        private static IBrush FindBrush(string key)
        {
            return Application.Current?.FindResource(key) as IBrush;
        }
    }
}
