/*
 * Combines child data filters into one filter whose predicate joins the predicates of the
 * non-empty children, using OR or AND as chosen at construction. Filters is a live view of the
 * facet groups, each cast to IDataFilter. EndEdit rebuilds the joined predicate, so changes made
 * to children are not reflected in FilterPredicate until EndEdit runs. Reset, SaveSelectionState
 * and LoadFrom pass the call to every child, while IsValid and IsServerFilter are computed from
 * the children on each read.
 */
using Pelberia.Baseball.Model.DataFilters.Persistance;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Common;
using Pelberia.Filtering;
using System.Linq.Expressions;
using System.Reactive.Linq;
using ReactiveUI;

namespace Pelberia.Baseball.Model.DataFilters;

public class CompositeDataFilter:CompositeEditableFilterFacetGroup<IMultiGameAtBatEvent>, IDataFilter
{
    /// <summary>
    /// Registers the two aggregated properties as calculated, since they have no backing field and
    /// change only when the children change.
    /// </summary>
    static CompositeDataFilter()
    {
        CalculatedProperties.Add("IsValid");
        CalculatedProperties.Add("IsServerFilter");
    }

    public CompositeDataFilter(bool useOr):base()
    {
        _filterPredicate = new CompositeFilterPredicate<IMultiGameAtBatEvent>();
        _filterPredicate.UseOr = useOr;
        // The flag is set on both the predicate and the group so that the two stay in agreement.
        UseOr = useOr;

        
        // Every facet group must implement IDataFilter, or the cast fails when the view is built;
        // change tracking makes item property changes visible through the view.
        Filters = FacetGroups.CreateDerivedCollection(fg=>(IDataFilter)fg);
        Filters.ChangeTrackingEnabled = true;
    }

    private readonly CompositeFilterPredicate<IMultiGameAtBatEvent> _filterPredicate;
    public IReadOnlyReactiveList<IDataFilter> Filters { get; }

    public IFilterPredicate<IMultiGameAtBatEvent> FilterPredicate => _filterPredicate;

    public virtual bool IsValid
    {
        // A composite with no children counts as valid.
        get { return !Filters.Any(f=>!f.IsValid); }
    }

    public bool IsServerFilter
    {
        get
        {
            // A composite with no children is never a server filter.
            return Filters.Any(f=>f.IsServerFilter);
        }
    }

    public void Reset()
    {
        foreach (var filter in Filters)
        {
            filter.Reset();
        }

        RaiseCalculatedPropertiesChanged();
    }

    public override void EndEdit()
    {
        base.EndEdit();

        var fp = _filterPredicate;
        // copy predicates from filters that have values
        fp.Predicates.Clear();
        // Empty children are skipped; for example, three children with one empty give two
        // predicates, and if all are empty the list stays empty.
        fp.Predicates.AddRange(
            Filters.Where(f=>!f.IsEmpty)
                .Select(f => 
                    f.FilterPredicate));
    }

    public virtual void SaveSelectionState(DataFilterSelectionState selectionState)
    {
        // if we are empty, don't save anything
        if (IsEmpty)
            return;

        foreach (var filter in Filters)
        {
            filter.SaveSelectionState(selectionState);
        }
    }

    /// <summary>
    /// Loading does not rebuild FilterPredicate; that happens only in EndEdit.
    /// </summary>
    public virtual void LoadFrom(IDataFilterSelectionSource source)
    {
        foreach (var filter in Filters)
        {
            filter.LoadFrom(source);
        }
    }
}
