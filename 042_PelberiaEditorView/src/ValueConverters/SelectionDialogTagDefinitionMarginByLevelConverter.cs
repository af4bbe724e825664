using System;
using System.Globalization;
using Avalonia;
using Avalonia.Data.Converters;

namespace Pelberia.Editor.View.ValueConverters
{
    /// <summary>
    /// Indents a tag definition's name in the selection lists by its level in the hierarchy: one
    /// step per level, none for the top level or an unknown level.
    /// </summary>
    public class SelectionDialogTagDefinitionMarginByLevelConverter : IValueConverter
    {
        private const double IndentPerLevel = 15;

        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            var level = value is IConvertible convertible and not string ? convertible.ToInt32(CultureInfo.InvariantCulture) : 0;
            return new Thickness(Math.Max(0, level) * IndentPerLevel, 0, 0, 0);
        }

        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
