/*
 * Maps the view model's flag-style selection mode onto Avalonia's SelectionMode for one-way
 * binding; converting back is not supported.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Pelberia.Editor.ViewModel.ViewModel.Dialogs.Selection;
using System;
using System.Globalization;

namespace Pelberia.Editor.View.Infrastructure.ValueConverters
{
    public class CommonToAvaloniaSelectionModeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any value that is not a CommonSelectionMode leaves the target property unset.
            if (value is not CommonSelectionMode mode)
            {
                return AvaloniaProperty.UnsetValue;
            }

            // Starting from Single, each flag found is ORed in, so Multiple together with Toggle
            // yields Single | Multiple | Toggle.
            var selectionMode = SelectionMode.Single;

            if (mode.HasFlag(CommonSelectionMode.Multiple))
            {
                selectionMode |= SelectionMode.Multiple;
            }

            if (mode.HasFlag(CommonSelectionMode.Toggle))
            {
                selectionMode |= SelectionMode.Toggle;
            }

            return selectionMode;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
