/*
 * Declares the contracts for sorting and filtering item collections: a comparer usable through
 * both the non-generic and generic comparison interfaces with a direction flag, a filter
 * predicate, and per-column operator settings that raise a change event.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Pelberia.Controls;

public interface IComparer : System.Collections.IComparer, IComparer<object>
{
    bool Ascending { get; set; }
}

/// <summary>
/// Or and And have the explicit values 0 and 1, so the default value is Or.
/// </summary>
public enum FilterOperatorOption : int
{
    Or = 0,
    And = 1
}

public delegate bool ItemFilterDelegate(object item);

public interface IFilterableSource : IEnumerable
{
    ItemFilter Filter { get; }
    IEnumerable AllItems { get; }
}

public interface IFilterOperatorOptions
{
    FilterOperatorOption GetFilterOperatorOption(string columnId);
    void SetFilterOperatorOption(string columnId, FilterOperatorOption option);
    event EventHandler<FilterOperatorOptionChangedEventArgs> FilterOperatorOptionChanged;
}

public interface IFilterOptionsProvider
{
    IFilterOperatorOptions Current { get; }
}

public interface IFilterSuggestedValuesProvider
{
    IEnumerable<Pelberia.Controls.ViewModels.CollectionFilterValue> GetSuggestedValue(IEnumerable<Pelberia.Controls.ViewModels.CollectionFilterValue> values);
}
