/*
 * Picks one tags view model out of a bound list by view type: the converter parameter's string
 * form is parsed as a TagViewType, and the first list entry whose ViewType matches is returned.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Avalonia;
using Avalonia.Collections;
using Avalonia.Data.Converters;
using Avalonia.Platform;
using Avalonia.Reactive;
using TelvaRia.Core.ViewModels;
using TelvaRia.Core.ViewModels.Tags;
using TelvaRia.Model.DataFilters;

namespace TelvaRia.App.Converters;

public class AllTagsToSingleViewModelConverter : AvaloniaObject, IValueConverter
{
    /// <inheritdoc/>
    public object? Convert(
        object value,
        Type targetType,
        object? parameter,
        CultureInfo? culture)
    {
        // The parameter must not be null. A parameter that doesn't parse, a value that isn't an
        // IList<ITagsViewModel<IDataFilter>>, or a list with no match all give null.
        if (value is IList<ITagsViewModel<IDataFilter>> items
            && Enum.TryParse(parameter!.ToString(), out TagViewType tagViewType))
        {
            return items.FirstOrDefault(tagsViewModel =>
                tagsViewModel.ViewType == tagViewType);
        }
        return null;
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
