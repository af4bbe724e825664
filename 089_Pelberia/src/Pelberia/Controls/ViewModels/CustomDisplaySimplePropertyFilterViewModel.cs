/*
 * Property filter that shows each value under the text of a second display property while still
 * keying on the filtered property. Distinct entries are built per display label. Item matching
 * accepts either an equal label or an equal key. Restoring saved selections looks up entries by
 * label first and then by key. Where no entry matches, it creates an always-available placeholder,
 * and once loading ends it moves selections held by plain values onto the labelled entry with the
 * same text.
 */
using Pelberia.Client;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Pelberia.Controls.ViewModels;

public class CustomDisplaySimplePropertyFilterViewModel : SimplePropertyFilterViewModel
{
    private readonly string _displayPropertyName;

    public CustomDisplaySimplePropertyFilterViewModel(IEnumerable source, string propertyName, string displayPropertyName, IFilterOptionsProvider filterOptionsProvider)
        : base(source, propertyName, filterOptionsProvider)
    {
        _displayPropertyName = displayPropertyName ?? throw new ArgumentNullException(nameof(displayPropertyName));

        // Values are rebuilt here, after _displayPropertyName is assigned, because
        // GetDistinctValuesInternal reads that field.
        UpdateValues();
    }

    /// <summary>
    /// Builds one entry per source item, holding the item's PropertyName value as key and its
    /// display property text as label, with a null or empty label replaced by EmptyString.
    /// </summary>
    protected override IEnumerable GetDistinctValuesInternal()
    {
        List<CustomDisplayCollectionFilterValue> values = new();
        IEnumerator sourceItemsEnumerator = Source.GetEnumerator();

        while (sourceItemsEnumerator.MoveNext())
        {
            object item = sourceItemsEnumerator.Current;
            string? displayKey = item.GetPropertyValue(_displayPropertyName)?.ToString();
            string displayKeyToUse = string.IsNullOrEmpty(displayKey) ? CollectionFilterValue.EmptyString : displayKey;
            CustomDisplayCollectionFilterValue value = new CustomDisplayCollectionFilterValue(
                item.GetPropertyValue(PropertyName),
                displayKeyToUse);

            values.Add(value);
        }

        // DistinctBy keeps the first entry for each label, so different keys sharing a label
        // collapse: keys 1 and 2 both labelled "A" give one entry holding key 1.
        return values
            .DistinctBy(x => x.DisplayValue)
            .ToList();
    }

    /// <summary>
    /// The item's label is normalised the same way as in GetDistinctValuesInternal, so an empty
    /// label compares equal to the EmptyString entry.
    /// </summary>
    protected override bool ItemConforms(object item, IList<CollectionFilterValue> filterValues, FilterOperatorOption option)
    {
        object? filterKey = item.GetPropertyValue(PropertyName);
        string? displayKey = item.GetPropertyValue(_displayPropertyName)?.ToString();
        string displayKeyToUse = string.IsNullOrEmpty(displayKey) ? CollectionFilterValue.EmptyString : displayKey;

        //It is ok also to filter with the filterKey. When the displayKey does not match, we try to match the filterkey. If this does not help, we will have a bad time.
        // We use the fact that even if displaykeys are very different, filterkeys could be unique or at least of unique name. If this is not the case we still can not reliably filter.
        return filterValues.Conforms(option, fv =>
        {
            // A labelled entry matches on equal label (ordinal) or equal key; a plain entry
            // matches on key only. Conforms combines the results per the operator option.
            return fv is CustomDisplayCollectionFilterValue customFv
                ? string.Equals(customFv.DisplayValue, displayKeyToUse, StringComparison.Ordinal) || customFv.HasSameValue(filterKey)
                : fv.HasSameValue(filterKey);
        });
    }

    /// <summary>
    /// Lookup order for a saved selection: exact label, then key compared by text, then the empty
    /// entry when the saved text is empty or EmptyString; if nothing matches, the result is null.
    /// </summary>
    protected override CollectionFilterValue FindSelectionMatchForRestore(object? selectionValue)
    {
        if (selectionValue == null)
        {
            // This searches all values, not only labelled ones, and only then falls back to the
            // labelled entry shown as EmptyString.
            CollectionFilterValue? matchByActualValue = AllValues.FirstOrDefault(x => x.Value == null);

            matchByActualValue ??= AllValues.OfType<CustomDisplayCollectionFilterValue>()
                .FirstOrDefault(x => x.DisplayValue == CollectionFilterValue.EmptyString);

            return matchByActualValue!;
        }

        string selectionText = selectionValue.ToString() ?? string.Empty;
        List<CustomDisplayCollectionFilterValue> displayMatches = AllValues.OfType<CustomDisplayCollectionFilterValue>().ToList();
        CustomDisplayCollectionFilterValue? directDisplayMatch = displayMatches.FirstOrDefault(x => string.Equals(x.DisplayValue, selectionText, StringComparison.Ordinal));
        if (directDisplayMatch != null)
            return directDisplayMatch;

        CustomDisplayCollectionFilterValue? valueMatch = displayMatches.FirstOrDefault(x => x.HasSameValue(selectionValue, false));
        if (valueMatch != null)
            return valueMatch;

        if (string.IsNullOrEmpty(selectionText) || string.Equals(selectionText, CollectionFilterValue.EmptyString, StringComparison.Ordinal))
            return displayMatches.FirstOrDefault(x => x.DisplayValue == CollectionFilterValue.EmptyString)!;

        return null!;
    }

    /// <summary>
    /// Builds a placeholder for a saved selection absent from the current values. It is labelled
    /// with the saved value's text, or EmptyString for null or empty text, and marked
    /// IsAlwaysAvailable.
    /// </summary>
    protected override CollectionFilterValue? CreateOrphanSelectionForRestore(SelectionModel selectionModel)
    {
        if (selectionModel.Value == null)
            return new CustomDisplayCollectionFilterValue(null, CollectionFilterValue.EmptyString)
            {
                IsAlwaysAvailable = true
            };

        string displayText = selectionModel.Value.ToString() ?? CollectionFilterValue.EmptyString;
        if (string.IsNullOrEmpty(displayText) || string.Equals(displayText, CollectionFilterValue.EmptyString, StringComparison.Ordinal))
            return new CustomDisplayCollectionFilterValue(selectionModel.Value, CollectionFilterValue.EmptyString)
            {
                IsAlwaysAvailable = true
            };

        return new CustomDisplayCollectionFilterValue(selectionModel.Value, displayText)
        {
            IsAlwaysAvailable = true
        };
    }

    protected override void NormalizeRestoredSelectionsAfterLoad()
    {
        // ToList snapshots the selected values before any state is changed inside the loop.
        foreach (CollectionFilterValue selected in AllValues.Where(x => x.State != FilterSelectionState.None).ToList())
        {
            if (selected is CustomDisplayCollectionFilterValue)
                continue;

            string? displayLabel = ResolveDisplayLabel(selected);
            if (string.IsNullOrEmpty(displayLabel))
                continue;

            CustomDisplayCollectionFilterValue? displayMatch = AllValues
                .OfType<CustomDisplayCollectionFilterValue>()
                .FirstOrDefault(x => string.Equals(x.DisplayValue, displayLabel, StringComparison.Ordinal));

            // The state moves rather than being copied, so the same label is never selected twice.
            if (displayMatch != null && displayMatch != selected)
            {
                FilterSelectionState state = selected.State;
                selected.State = FilterSelectionState.None;
                displayMatch.State = state;
            }
        }
    }

    /// <summary>
    /// Label resolution order: the entry's own custom label, then a string value itself, then the
    /// display property read from the value object, then the base display text.
    /// </summary>
    private string? ResolveDisplayLabel(CollectionFilterValue selected)
    {
        if (selected is CustomDisplayCollectionFilterValue customSelected)
            return customSelected.DisplayValue;

        if (selected.Value is string literal)
            return string.IsNullOrEmpty(literal) ? CollectionFilterValue.EmptyString : literal;

        string? propertyDisplay = selected.Value?.GetPropertyValue(_displayPropertyName)?.ToString();
        if (!string.IsNullOrEmpty(propertyDisplay))
            return propertyDisplay;

        // Base text counts only if it differs from the value's ToString. A value of 5 showing "5"
        // gives null and is skipped, while a null value shows EmptyString against a null ToString,
        // so EmptyString is returned.
        return string.Equals(selected.DisplayValue, selected.Value?.ToString(), StringComparison.Ordinal)
            ? null
            : selected.DisplayValue;
    }
}
