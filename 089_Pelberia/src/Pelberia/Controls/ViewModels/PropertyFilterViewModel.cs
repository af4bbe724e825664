/*
 * Builds a filter over one property of the items in a source collection. It collects the
 * property's distinct values into _allValues and shows the values that current items actually have
 * in _filterableValues. The user marks each value included or excluded, and Apply turns a snapshot
 * of those marks plus the operator into the Filter delegate. SetFilter raises Applied, rebuilds
 * the visible list and saves a FilterModel. Each time IsOpen becomes true, both lists are rebuilt
 * and that saved model is loaded again. Derived classes supply the distinct values, the values of
 * a single item and the matching rule.
 */
using System.Collections;
using System.Collections.ObjectModel;
using System.Reactive.Linq;
using System.Reflection;
using System.Windows.Input;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using Splat;
using Pelberia.Client;

namespace Pelberia.Controls.ViewModels;

public abstract partial class PropertyFilterViewModel : ReactiveObject
{
    /// <summary>
    /// Current may be null; the operator option is read from it and written to it, keyed by
    /// PropertyName.
    /// </summary>
    private readonly IFilterOptionsProvider _filterOptionsProvider;
    private readonly ObservableAsPropertyHelper<bool> _isFilterApplied;
    /// <summary>
    /// Last saved selection state. UpdateValues reloads it on every open, so marks changed and then
    /// dismissed without Apply are reset.
    /// </summary>
    private FilterModel _filterModel;
    private FilterOperatorOption _filterOperatorOption;

    /// <summary>
    /// One shared comparer orders every sorted insert into both value lists.
    /// </summary>
    private static readonly CollectionFilterComparer _filterComparer = new();
    /// <summary>
    /// While a value sits in this list it is subscribed to IsSelectedChanged. Add and remove only
    /// through InsertIntoFilterableValues and RemoveFilterableValue so subscriptions stay balanced.
    /// </summary>
    private readonly ObservableCollection<CollectionFilterValue> _filterableValues = [];

    /// <summary>
    /// All the known allowed values
    /// </summary>
    protected ObservableCollection<CollectionFilterValue> _allValues = [];

    /// <summary>
    /// The abstract members are called from here through UpdateValues, before a derived constructor
    /// body runs. Overrides must not depend on state set in that body.
    /// </summary>
    public PropertyFilterViewModel(
        IEnumerable source, string propertyName, IFilterOptionsProvider filterOptionsProvider)
    {
        Source = source ?? throw new ArgumentNullException(nameof(source));
        PropertyName = propertyName ?? throw new ArgumentNullException(nameof(propertyName));
        _filterOptionsProvider = filterOptionsProvider ?? throw new ArgumentNullException(nameof(filterOptionsProvider));

        // Because of this, IsFilterApplied is true exactly while Filter is non-null.
        _isFilterApplied = this.WhenAnyValue(vm => vm.Filter)
                               .Select(filter => filter != null)
                               .ToProperty(this, vm => vm.IsFilterApplied);

        // Apply is enabled only while some enabled value has a non-None state. Remove is enabled
        // only while a filter is applied.
        ApplyCommand = ReactiveCommand.Create(Apply, this.WhenAnyValue(vm => vm.IsAnySelected));
        RemoveCommand = ReactiveCommand.Create(DoRemove, this.WhenAnyValue(vm => vm.IsFilterApplied));
        DismissCommand = ReactiveCommand.Create(() => { IsOpen = false; });
        SetOperatorOptionCommand = ReactiveCommand.Create<FilterOperatorOption>(option => FilterOperatorOption = option);
        // Falls back to Or when the provider has no Current. The setter then writes the value back
        // to the provider.
        FilterOperatorOption = _filterOptionsProvider.Current?.GetFilterOperatorOption(PropertyName) ?? FilterOperatorOption.Or;
        // The empty starting model carries the operator just read, so the first LoadFilter keeps
        // that operator rather than resetting it.
        _filterModel = new FilterModel(FilterOperatorOption, Array.Empty<SelectionModel>());

        // WhenAnyValue emits the current IsOpen (false) at once, so this is the only refresh
        // during construction.
        UpdateValues();
        this.WhenAnyValue(x => x.IsOpen)
            .Subscribe(isOpen =>
            {
                if (isOpen)
                    UpdateValues();
            });
    }

    /// <summary>
    /// The order matters. Rebuilding can replace the value objects, which drops their states, and
    /// LoadFilter then restores the states from the saved model onto the fresh objects.
    /// </summary>
    public void UpdateValues()
    {
        RefreshValuesFromSource(); // Sets \_allValues
        LoadFilter(_filterModel); // Sets IsSelected, State, FilterOperatorOption, notify

        this.RaisePropertyChanged([nameof(AreAllIncluded), nameof(AreAllExcluded), nameof(AreNotAll)]);
    }

    public void RefreshValuesFromSource()
    {
        UpdateAllValues();
        UpdateFilterableValues();
    }

    public IEnumerable Source { get; }

    public string PropertyName { get; }

    public string? ColumnHeaderName { get; set; }

    public event EventHandler? Applied;

    /// <summary>
    /// Every set is also pushed to the provider, even when the value is unchanged, so the choice is
    /// stored per property name.
    /// </summary>
    public FilterOperatorOption FilterOperatorOption
    {
        get => _filterOperatorOption;
        set
        {
            this.RaiseAndSetIfChanged(ref _filterOperatorOption, value);
            _filterOptionsProvider.Current?.SetFilterOperatorOption(PropertyName, _filterOperatorOption);
        }
    }

    public IEnumerable<CollectionFilterValue> AllValues => _allValues;

    [Reactive]
    public partial bool IsOpen { get; set; }

    [Reactive]
    public partial ItemFilterDelegate? Filter { get; private set; }

    public ICommand ApplyCommand { get; private set; }
    public ICommand RemoveCommand { get; private set; }
    public ICommand DismissCommand { get; private set; }

    public IEnumerable<CollectionFilterValue> FilterableValues => _filterableValues;

    /// <summary>
    /// Subset of FilterableValues that are fixed :)
    /// </summary>
    public IEnumerable<CollectionFilterValue> FilterableValuesFixed => _filterableValues.Where(x => x.IsFixed);

    /// <summary>
    /// Subset of FilterableValues that are not fixed :)
    /// </summary>
    public IEnumerable<CollectionFilterValue> FilterableValuesNotFixed => _filterableValues.Where(x => !x.IsFixed);

    /// <summary>
    /// Virtual, so derived classes can narrow what the bulk select and deselect members act on.
    /// </summary>
    public virtual IEnumerable<CollectionFilterValue> SelectableValues => _filterableValues;

    /// <summary>
    /// Yields an empty sequence when no suggestion provider is set.
    /// </summary>
    public IEnumerable<CollectionFilterValue> SuggestedValues =>
        FilterSuggestedValuesProvider?.GetSuggestedValue(FilterableValues) ?? [];

    /// <summary>
    /// Reads AllValues rather than the visible list, so marks on values hidden by a grid-level
    /// filter still enable Apply.
    /// </summary>
    public bool IsAnySelected => AllValues.Any(x => x.IsEnabled && x.State != FilterSelectionState.None);

    public bool AreAllIncluded
    {
        get => SelectableValues.AllAndNotEmpty(x => x.IsIncluded);
        set
        {
            // Setting false clears IsIncluded only, and only on the selectable values.
            foreach (var selectableValue in SelectableValues)
                selectableValue.IsIncluded = value;
            this.RaisePropertyChanged(nameof(AreAllIncluded));
            this.RaisePropertyChanged([nameof(AreAllExcluded), nameof(AreNotAll)]);
        }
    }

    public bool AreAllExcluded
    {
        get => SelectableValues.AllAndNotEmpty(x => x.IsExcluded);
        set
        {
            // Mirrors the AreAllIncluded setter for the excluded mark.
            foreach (var selectableValue in SelectableValues)
                selectableValue.IsExcluded = value;
            this.RaisePropertyChanged(nameof(AreAllExcluded));
            this.RaisePropertyChanged([nameof(AreAllIncluded), nameof(AreNotAll)]);
        }
    }

    public bool AreNotAll => !AreAllIncluded && !AreAllExcluded;

    /// <summary>
    /// Values to be displayed for the property filter on grid level.
    /// May differ from <see cref="_filterableValues"/> with every filter applied.
    /// </summary>
    public void UpdateFilterableValues(ItemFilterDelegate? filter = null)
    {
        // Snapshot taken before clearing. While a filter is applied, the marked values stay
        // visible even when no remaining item carries them.
        var included = _filterableValues.Where(x => x.State != FilterSelectionState.None).ToList();
        ClearFilterableValues();
        // With no filter given, every source item counts.
        ItemFilterDelegate f = filter ?? (_ => true);
        // Two attempts at most. When both fail the set is empty and only IsAlwaysAvailable values
        // are shown.
        var fromSource = TryGetFilteredValues(f, 2);
        // HashSet lookup uses Equals and GetHashCode on Value. An item valued 3 matches an entry
        // of 3, but an int 3 does not match a long 3.
        foreach (CollectionFilterValue value in _allValues.OrderBy(x => x.Order).ThenBy(x => x.DisplayValue, StringComparer.Ordinal))
        {
            if (value.IsAlwaysAvailable || fromSource.Contains(value.Value))
                InsertIntoFilterableValues(value);
        }

        // Re-adds the snapshot objects themselves, compared by Value with Equals, so their states
        // survive the rebuild.
        if (Filter != null && included.Any())
            foreach (var item in included)
                if (_filterableValues.All(x => !Equals(x.Value, item.Value)))
                    InsertIntoFilterableValues(item);

        this.RaisePropertyChanged([nameof(FilterableValues), nameof(FilterableValuesFixed), nameof(FilterableValuesNotFixed), nameof(SuggestedValues)]);
    }

    /// <summary>
    /// Each caught exception uses one attempt. The HashSet constructor enumerates the query inside
    /// the try, so errors during that enumeration are caught here. Starting at 2 gives at most two
    /// tries.
    /// </summary>
    private HashSet<object?> TryGetFilteredValues(ItemFilterDelegate filterToUse, int retryCount)
    {
        if (retryCount == 0)
            return [];

        try
        {
            return new(
                Source.OfType<object>()
                    .Where(x => filterToUse(x))
                    .SelectMany(GetValuesForItem)
                    .Distinct());
        }
        catch (TargetInvocationException)
        {
            // When a grid filter is applied while the view is merely cancelled, the UI temporarily becomes disabled.
            // This causes values in PropertyFilters to temporarily become empty. For reasons unknown to me,
            // this sometimes causes problems enumerating the source (throwing a TargetInvocationException),
            // which we can effectively circumvent by retrying until we get lucky :)
            return TryGetFilteredValues(filterToUse, retryCount - 1);
        }
        catch (InvalidOperationException)
        {
            // Might have to do with the same problem outlined above.
            return TryGetFilteredValues(filterToUse, retryCount - 1);
        }
    }

    private void InsertIntoFilterableValues(CollectionFilterValue value)
    {
        _filterableValues.InsertIntoSortedList(value, _filterComparer);
        value.IsSelectedChanged += FilterValue_IsSelectedChanged;
    }

    private void ClearFilterableValues()
    {
        // Walks backwards so that removing items does not shift indices still to be visited.
        for (int i = _filterableValues.Count - 1; i >= 0; i--)
        {
            RemoveFilterableValue(_filterableValues[i]);
        }
    }

    private void RemoveFilterableValue(CollectionFilterValue value)
    {
        value.IsSelectedChanged-= FilterValue_IsSelectedChanged;
        _filterableValues.Remove(value);
    }

    /// <summary>
    /// Those four members depend on the value states, so any state change must refresh them.
    /// </summary>
    private void FilterValue_IsSelectedChanged(object? sender, EventArgs e)
    {
        this.RaisePropertyChanged([nameof(IsAnySelected), nameof(AreAllIncluded), nameof(AreAllExcluded), nameof(AreNotAll)]);
    }

    /// <summary>
    /// Update <see cref="_allValues"/> with the values we receive from <see cref="GetDistinctValues"/>
    /// </summary>
    private void UpdateAllValues()
    {
        var distinctValues = GetDistinctValues();

        // Every existing entry is dropped. New objects are built unless GetDistinctValues yields
        // CollectionFilterValue instances itself.
        for (int i = _allValues.Count - 1; i >= 0; i--)
        {
            _allValues.RemoveAt(i);
        }

        foreach (var value in distinctValues)
        {
            // Example: a raw value 5 becomes new CollectionFilterValue(5) and is placed by the
            // shared comparer.
            var item = value is CollectionFilterValue cfv ? cfv : new CollectionFilterValue(value);
            _allValues.InsertIntoSortedList(item, _filterComparer);
        }

        this.RaisePropertyChanged(nameof(IsEmpty));
    }

    protected abstract IEnumerable GetDistinctValues();

    protected abstract bool ItemConforms(object item, IList<CollectionFilterValue> filterValues, FilterOperatorOption option);

    protected abstract object?[] GetValuesForItem(object item);

    public bool IsEmpty => !_allValues.Any();

    public bool IsFilterApplied => _isFilterApplied?.Value ?? false;

    public void Apply()
    {
        if (IsAnySelected)
        {
            // The list and operator are read once when Apply is called, so selections changed
            // later do not affect this filter.
            var valuesIncluded = _allValues
                .Where(x => x.IsEnabled && x.State != FilterSelectionState.None)
                .ToList();
            // The operator is captured with the values, so changing it later has no effect until
            // the next Apply.
            var operatorOption = FilterOperatorOption;
            SetFilter(obj =>
            {
                return ItemConforms(obj, valuesIncluded, operatorOption);
            });
        }
        else
        {
            // Resetting the filter is like Remove, but sans deselecting your options
            SetFilter(null);
        }
        // Closing runs after the filter is set, so the next open reloads the model saved by
        // SetFilter.
        IsOpen = false;
    }

    /// <summary>
    /// This command resets the entire filter,
    /// and deselects all its Items beforehand.
    /// </summary>
    private void DoRemove()
    {
        // Clears every known value, including those hidden from the visible list.
        foreach (var i in _allValues)
        {
            i.IsIncluded =  false;
            i.IsExcluded = false;
        }
        SetFilter(null);
        IsOpen = false;
    }

    /// <summary>
    /// Filter is set first so UpdateFilterableValues sees it and keeps the marked values. Applied
    /// handlers run before the list is rebuilt. The model is saved last, from the final states.
    /// </summary>
    private void SetFilter(ItemFilterDelegate? filter)
    {
        Filter = filter;
        Applied?.Invoke(this, EventArgs.Empty);
        UpdateFilterableValues();
        _filterModel = SaveFilter();
        
        this.RaisePropertyChanged([nameof(AreAllIncluded), nameof(AreAllExcluded), nameof(AreNotAll)]);
    }

    /// <summary>
    /// Sets the state of the selectable filter values. Used to select/deselect all items in the filter grid.
    /// </summary>
    /// <param name="filterSelectionState"></param>
    internal void SetSelectableValuesState(FilterSelectionState filterSelectionState)
    {
        // Goes straight to State with no property-change notice of its own.
        foreach (var value in SelectableValues)
        {
            value.State = filterSelectionState;
        }
    }

    /// <summary>
    /// Returns an object containing the relevant data to restore
    /// the current state of the filter.
    /// </summary>
    public FilterModel SaveFilter()
    {
        // Only marked values are saved, whether or not they are enabled, together with the current
        // operator.
        var s = _allValues
            .Where(x => x.State != FilterSelectionState.None)
            .Select(x => new SelectionModel(x.Value, x.State))
            .ToArray();
        return new(FilterOperatorOption, s);
    }

    /// <inheritdoc cref="SaveFilter"/>
    public void LoadFilter(FilterModel model)
    {
        // Unselect all.
        foreach (var value in AllValues)
            value.State = FilterSelectionState.None;

        // A null model becomes an empty Or model, and RestoreFilter then sets the operator to Or.
        _filterModel = model ?? new FilterModel(FilterOperatorOption.Or, Array.Empty<SelectionModel>());
        RestoreFilter();
        NormalizeRestoredSelectionsAfterLoad();
    }

    protected virtual void NormalizeRestoredSelectionsAfterLoad()
    {
    }

    private void RestoreFilter()
    {
        // Goes through the property setter, so the restored operator is also written to the
        // provider.
        this.FilterOperatorOption = _filterModel.FilterOperatorOption;
        foreach (var selection in _filterModel.Selections)
            this.RestoreSelection(selection);
    }

    private void RestoreSelection(SelectionModel selectionModel)
    {
        if (selectionModel.State == FilterSelectionState.None)
            return;

        // Looks up an existing value first. If none is found, the derived class may create an
        // orphan; a null result drops that saved selection.
        var item = this.FindSelectionMatchForRestore(selectionModel.Value) ?? this.CreateOrphanSelectionForRestore(selectionModel);
        if (item == null)
            return; // nothing to restore

        // The orphan must be in _allValues, or SaveFilter would lose it on the next save.
        this.EnsureSelectionPresentInAllValues(item);
        // A selection that is no longer enabled normalizes to none.
        item.State = item.IsEnabled ? selectionModel.State : FilterSelectionState.None;
    }

    /// <summary>
    /// Invoked by <see cref="RestoreSelection"/> whenever <see cref="FindSelectionMatchForRestore"/>
    /// returns null. Creates an always-available value for a null or persistable saved value.
    /// </summary>
    protected virtual CollectionFilterValue? CreateOrphanSelectionForRestore(SelectionModel selectionModel)
    {
        // Example: a saved string "abc" with no match comes back as an always-available value. A
        // saved object of a custom class gets null and is dropped.
        var orphanValue = selectionModel.Value;

        if (orphanValue == null)
        {
            return new CollectionFilterValue(null) { IsAlwaysAvailable = true };
        }

        if (!IsPersistedFilterValue(orphanValue))
            return null;

        return new CollectionFilterValue(orphanValue) { IsAlwaysAvailable = true };
    }

    private void EnsureSelectionPresentInAllValues(CollectionFilterValue item)
    {
        // Matches by reference or by value, so restoring the same selection twice adds it once.
        if (_allValues.Any(existing => ReferenceEquals(existing, item) || RepresentsSameFilterValue(existing, item)))
            return;

        _allValues.InsertIntoSortedList(item, _filterComparer);
        this.RaisePropertyChanged([nameof(IsEmpty), nameof(AllValues)]);
    }

    private static bool RepresentsSameFilterValue(CollectionFilterValue left, CollectionFilterValue right)
    {
        // Two custom-display values count as equal when their display text matches ordinally. All
        // others compare through HasSameValue with false.
        if (left is CustomDisplayCollectionFilterValue leftCustom &&
            right is CustomDisplayCollectionFilterValue rightCustom)
        {
            return string.Equals(leftCustom.DisplayValue, rightCustom.DisplayValue, StringComparison.Ordinal);
        }

        return left.HasSameValue(right.Value, false);
    }

    /// <summary>
    /// Lookup order: a null selection takes the first null value. Next comes a custom-display value
    /// whose text matches, then a display-text match on a persistable value, and last an Equals or
    /// ToString match. Example: a saved string "5" matches an int 5 in the last step, since
    /// 5.ToString() is "5" and int is primitive.
    /// </summary>
    protected virtual CollectionFilterValue? FindSelectionMatchForRestore(object? selectionValue)
    {
        if (selectionValue == null)
            return _allValues.FirstOrDefault(x => x.Value == null);

        var selectionText = selectionValue.ToString();

        var customMatch = _allValues.OfType<CustomDisplayCollectionFilterValue>()
            .FirstOrDefault(x => string.Equals(x.DisplayValue, selectionText, StringComparison.Ordinal));
        if (customMatch != null)
            return customMatch;

        var persistedDisplayMatch = _allValues.FirstOrDefault(
            x => string.Equals(x.DisplayValue, selectionText, StringComparison.Ordinal) &&
                 (x is CustomDisplayCollectionFilterValue || IsPersistedFilterValue(x.Value)));
        if (persistedDisplayMatch != null)
            return persistedDisplayMatch;

        return _allValues.FirstOrDefault(x => Equals(selectionValue, x.Value) || (selectionText == x.Value?.ToString() && IsPersistedFilterValue(x.Value)));
    }

    /// <summary>
    /// Only null, string, primitive types, enums and decimal qualify. A DateTime is not primitive,
    /// so it is not treated as persisted.
    /// </summary>
    private static bool IsPersistedFilterValue(object? value)
    {
        return value == null ||
               value is string ||
               value.GetType().IsPrimitive ||
               value is Enum ||
               value is decimal;
    }

    public ICommand SetOperatorOptionCommand { get; }

    public IFilterSuggestedValuesProvider? FilterSuggestedValuesProvider { get; set; }

    /// <summary>
    /// Whether the operator is currently selectable.
    /// </summary>
    public virtual bool CanSelectedFilterOperator => false;
}

/// <summary>
/// A saved selection of a single filter value and its state.
/// </summary>
public record SelectionModel(object? Value, FilterSelectionState State);
