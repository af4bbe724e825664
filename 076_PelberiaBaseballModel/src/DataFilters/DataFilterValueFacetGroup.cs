using Pelberia.Baseball.Model.DataFilters.Persistance;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Filtering;
using Pelberia.Common;
using ReactiveUI;

namespace Pelberia.Baseball.Model.DataFilters;

/// <summary>
/// A data filter whose facets are values taken from the at-bat events: the selected values are kept
/// in <see cref="Selected"/>, and the selection is saved to and loaded from the filter's state.
/// </summary>
public abstract class DataFilterValueFacetGroup<TValue> : ValueFilterFacetGroup<IMultiGameAtBatEvent, TValue>, IDataFilter
{
    protected DataFilterValueFacetGroup()
    {
        var comparer = CreateModelComparer();
        if (comparer != null)
            VisibleFacetsOrder = (f1, f2) => comparer.Compare(((ISelectableModel<TValue>)f1).Model, ((ISelectableModel<TValue>)f2).Model);

        Selected = _allFacets.CreateDerivedCollection(f => ((ISelectableModel<TValue>)f).Model, f => f.IsSelected,
            comparer != null ? new Func<TValue, TValue, int>(comparer.Compare) : null);
        Selected.Changed.Subscribe(_ => this.RaisePropertyChanged(nameof(IsEmpty)));
    }

    /// <summary>The order of the facets and of <see cref="Selected"/>; none keeps the order they come in.</summary>
    protected virtual IComparer<TValue>? CreateModelComparer() => null;

    /// <summary>Writes the selection of a filter that is not empty into the state.</summary>
    protected abstract void TrueSaveSelectionState(DataFilterSelectionState selectionState);

    /// <summary>Selects the facets the saved state names.</summary>
    protected abstract void LoadSelection(IDataFilterSelectionSource source);

    public IReadOnlyReactiveList<TValue> Selected { get; }

    public bool this[TValue model]
    {
        get => GetFacet(model).IsSelected;
        set => GetFacet(model).IsSelected = value;
    }

    public IFilterPredicate<IMultiGameAtBatEvent> FilterPredicate => this;

    public virtual bool IsServerFilter => false;

    public virtual bool IsValid => true;

    public virtual void Reset()
    {
        foreach (var facet in _allFacets)
            facet.IsSelected = false;
        Selected.Reset();
    }

    public void SaveSelectionState(DataFilterSelectionState selectionState)
    {
        ArgumentNullException.ThrowIfNull(selectionState);
        if (IsEmpty)
            return;
        TrueSaveSelectionState(selectionState);
    }

    public void LoadFrom(IDataFilterSelectionSource source)
    {
        ArgumentNullException.ThrowIfNull(source);
        LoadSelection(source);
        Selected.Reset();
    }

    /// <summary>Selects the facets of the given values that the filter has; a null list selects nothing.</summary>
    protected void SelectFrom(IEnumerable<TValue>? values)
    {
        if (values is null)
            return;
        foreach (var value in values)
        {
            if (ContainsFacet(value))
                GetFacet(value).IsSelected = true;
        }
    }
}
