/*
 * Italicises selection-dialog items whose display text, taken from the tab in the second binding
 * value, is null or empty; these are the same items the display-name converter labels "(empty)".
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.ViewModel.Dialogs;
using Avalonia.Data.Converters;
using Avalonia.Media;

namespace Pelberia.Editor.View.ValueConverters
{
    public class SelectionDialogItemFontStyleConverter : IMultiValueConverter
    {
        public object? Convert(IList<object?> values, Type targetType, object? parameter, CultureInfo culture)
        {
            // If the second value is not a selection tab, the ?. chain yields null, which also
            // counts as empty and gives Italic.
            var multiTerm = string.IsNullOrEmpty((values[1] as ISelectionTabViewModel)?.GetDisplayText(values[0]));
            return multiTerm ? FontStyle.Italic : FontStyle.Normal;
        }

        public object[]? ConvertBack(object? value, Type[] targetTypes, object? parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
