using System;
using System.Collections.Generic;
using System.Globalization;
using Pelberia.Editor.ViewModel.Dialogs;
using Avalonia.Data.Converters;

namespace Pelberia.Editor.View.ValueConverters
{
    public class SelectionDialogItemIsSelectedConverter : IMultiValueConverter
    {
        public object? Convert(IList<object?> values, Type targetType, object? parameter, CultureInfo culture)
        {
            // values: the item, the tab that holds it, and the tab's result count (bound only so the
            // check is read again whenever the selection changes).
            return values.Count > 1 && values[1] is ISelectionTabViewModel tab && tab.GetIsSelected(values[0]);
        }
    }
}
