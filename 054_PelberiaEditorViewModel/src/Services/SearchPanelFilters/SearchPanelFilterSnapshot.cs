/*
 * Converts the selected state of a FilterViewModelCollection into a map of FilterModel keyed by
 * property name, and applies such a map back by clearing every applied filter and then applying
 * each entry. A filter is captured only if it has a non-null Filter and at least one value whose
 * state is not None. Equality and hashing compare each entry's operator and its selections as
 * sorted pairs of state and string value. As a result, selection order and the runtime type of a
 * value do not matter as long as their string forms match.
 */
using Pelberia.Controls;
using Pelberia.Controls.ViewModels;

namespace Pelberia.Editor.ViewModel.Services.SearchPanelFilters
{
    /// <summary>
    /// Immutable snapshot of selected filter state for persistence and tab clone.
    /// Isolated from UI view models; safe to use when <see cref="FilterViewModelCollection"/> instances differ.
    /// </summary>
    public sealed class SearchPanelFilterSnapshot : IEquatable<SearchPanelFilterSnapshot>
    {
        public SearchPanelFilterSnapshot(IReadOnlyDictionary<string, FilterModel> filtersByPropertyName)
        {
            // The given dictionary is stored as is; null throws.
            FiltersByPropertyName = filtersByPropertyName ?? throw new ArgumentNullException(nameof(filtersByPropertyName));
        }

        public IReadOnlyDictionary<string, FilterModel> FiltersByPropertyName { get; }

        public bool IsEmpty => FiltersByPropertyName.Count == 0;

        public static SearchPanelFilterSnapshot FromFilterCollection(FilterViewModelCollection filters)
        {
            ArgumentNullException.ThrowIfNull(filters);

            var dict = new Dictionary<string, FilterModel>();
            foreach (var pf in filters)
            {
                // A property with no active predicate is skipped, even if some of its values hold
                // a state.
                if (pf.Filter == null)
                    continue;

                var model = CreatePersistedFilterModel(pf);
                if (model.Selections.Length == 0)
                    continue;

                // The indexer is used, so a later entry with the same PropertyName overwrites an
                // earlier one instead of throwing.
                dict[pf.PropertyName] = model;
            }

            return new SearchPanelFilterSnapshot(dict);
        }

        public static void ApplyToFilterCollection(FilterViewModelCollection filters, SearchPanelFilterSnapshot snapshot)
        {
            ArgumentNullException.ThrowIfNull(filters);
            // A null snapshot is treated as Empty, so applying null just clears all filters.
            snapshot ??= Empty;

            // Clearing first makes sure filters missing from the snapshot do not survive from the
            // previous state.
            filters.ClearAllAppliedFilters();

            foreach (var (propertyName, filterModel) in snapshot.FiltersByPropertyName)
                filters.ApplyPropertyFilter(propertyName, filterModel);
        }

        public static SearchPanelFilterSnapshot Empty { get; } =
            new SearchPanelFilterSnapshot(new Dictionary<string, FilterModel>());

        public bool Equals(SearchPanelFilterSnapshot? other)
        {
            if (other == null)
                return false;
            if (ReferenceEquals(this, other))
                return true;

            // The equal count together with every key being found in the other map proves both
            // hold the same key set.
            if (FiltersByPropertyName.Count != other.FiltersByPropertyName.Count)
                return false;

            foreach (var (key, left) in FiltersByPropertyName)
            {
                if (!other.FiltersByPropertyName.TryGetValue(key, out var right))
                    return false;

                if (!FilterModelsEqual(left, right))
                    return false;
            }

            return true;
        }

        public override bool Equals(object? obj) => Equals(obj as SearchPanelFilterSnapshot);

        public override int GetHashCode()
        {
            var hash = new HashCode();
            // Keys are sorted by ordinal order and selections are sorted too, so the hash does not
            // depend on enumeration order, matching Equals, which ignores order.
            foreach (var key in FiltersByPropertyName.OrderBy(x => x.Key, StringComparer.Ordinal))
            {
                hash.Add(key.Key, StringComparer.Ordinal);
                hash.Add(key.Value.FilterOperatorOption);
                foreach (var sel in GetOrderedSelectionKeys(key.Value))
                {
                    hash.Add(sel.State);
                    hash.Add(sel.Value, StringComparer.Ordinal);
                }
            }

            return hash.ToHashCode();
        }

        private static bool FilterModelsEqual(FilterModel left, FilterModel right)
        {
            if (left.FilterOperatorOption != right.FilterOperatorOption)
                return false;

            var a = GetOrderedSelectionKeys(left);
            var b = GetOrderedSelectionKeys(right);
            if (a.Length != b.Length)
                return false;

            for (var i = 0; i < a.Length; i++)
            {
                if (a[i].State != b[i].State || !string.Equals(a[i].Value, b[i].Value, StringComparison.Ordinal))
                    return false;
            }

            return true;
        }

        private static (FilterSelectionState State, string Value)[] GetOrderedSelectionKeys(FilterModel model)
        {
            // Sorting by state and then by ordinal string lets two models with the same selections
            // in different order produce identical arrays; a value of 5 and a value of "5" become
            // the same key.
            return model.Selections
                .Select(sel => (sel.State, NormalizeValue(sel.Value)))
                .OrderBy(x => x.State)
                .ThenBy(x => x.Item2, StringComparer.Ordinal)
                .ToArray();
        }

        /// <summary>
        /// Null becomes the empty string, so a null value and "" compare as equal.
        /// </summary>
        private static string NormalizeValue(object? value) => value?.ToString() ?? string.Empty;

        /// <summary>
        /// Builds the persisted filter model from all selected or excluded values.
        /// </summary>
        private static FilterModel CreatePersistedFilterModel(PropertyFilterViewModel filter)
        {
            // Values in the None state are dropped, so both selected and excluded values are kept
            // along with their state.
            var selections = filter.AllValues
                .Where(x => x.State != FilterSelectionState.None)
                .Select(x => new SelectionModel(GetPersistedSelectionValue(x), x.State))
                .ToArray();

            return new FilterModel(filter.FilterOperatorOption, selections);
        }

        private static object? GetPersistedSelectionValue(CollectionFilterValue value)
        {
            // Custom-display values are always saved by their display text.
            if (value is CustomDisplayCollectionFilterValue)
                return value.DisplayValue;

            // Example: Value 3 shown as "Period 3" is saved as "Period 3", while Value 3 shown as
            // "3" is saved as the raw value 3.
            if (!string.Equals(value.DisplayValue, value.Value?.ToString(), StringComparison.Ordinal))
                return value.DisplayValue;

            return value.Value;
        }
    }
}
