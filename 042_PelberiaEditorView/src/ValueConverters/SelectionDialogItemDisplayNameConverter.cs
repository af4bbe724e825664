/*
 * Takes an item as the first binding value and a selection tab as the second, and returns the
 * tab's display text for that item. The text goes through OrDefaultIfNullOrEmpty with "(empty)",
 * and a missing tab yields null.
 */
using System;
using Avalonia.Data.Converters;
using System.Collections.Generic;
using System.Globalization;
using Pelberia.Client;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.ViewModel.Dialogs;

namespace Pelberia.Editor.View.ValueConverters
{
    public class SelectionDialogItemDisplayNameConverter : IMultiValueConverter
    {
        public object? Convert(IList<object?> values, Type targetType, object? parameter, CultureInfo culture)
        {
            // values[1] is indexed directly, so the binding must supply at least two values.
            if (values[1] is not ISelectionTabViewModel selectionTab)
                return null;

            return selectionTab.GetDisplayText(values[0]).OrDefaultIfNullOrEmpty("(empty)");
        }

        public object[]? ConvertBack(object? value, Type[] targetTypes, object? parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
