using System;
using System.Globalization;
using Avalonia;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Media;

namespace Pelberia.Editor.View.ValueConverters
{
    /// <summary>
    /// The foreground of a team member's name by whether the member is checked: the theme's
    /// highlighted text brush (P9T1) when checked, its dimmed one (P9T2) when not.
    /// </summary>
    public class IsCheckedToPermissionForegroundConverter : IValueConverter
    {
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            if (value is not bool isChecked)
                return BindingOperations.DoNothing;

            var key = isChecked ? "P9T1" : "P9T2";
            var application = Application.Current;
            return application != null && application.TryGetResource(key, application.ActualThemeVariant, out var brush) && brush is IBrush
                ? brush
                : AvaloniaProperty.UnsetValue;
        }

        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
