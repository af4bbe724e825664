/*
 * A facet group over the half-court defense values HardDouble and Trap, reporting IsServerFilter
 * as false. Each facet is checked against a shot with the predicate given to Init, and facets are
 * ordered by enum value. The selection is saved as an array of enum values under
 * DefenseHalfCourt.DoubleTrap in the selection state, and it is restored from there by matching
 * those values to facets.
 */
using TelvaRia.Model.DataFilters.Persistance;
using TelvaRia.Model.Utils;

namespace TelvaRia.Model.DataFilters.DefenseHalfCourt;

/************************************************************************
 * DataFilterKey defines alias name which used when this facet group has to be 
 * serialized/deserialized to/from json. Empty key values are not allowed.
 * Dublicated values are not allowed. These values should be defined as 
 * immutable constants.
 ************************************************************************/
[DataFilterKey("DefenseHalfCourtDoubleTrapFilter")]
public class DoubleTrapFilter : DataFilterValueFacetGroup<DoubleTrapFilter, EnumEntity<FiltrationDefenseHalfCourt>>
{
    /************************************************************************
     * Constructs double/trap filter facet group
     ************************************************************************/
    public DoubleTrapFilter() : base(CreateModelComparer())
    {
        // The predicate takes a shot s and a facet pd. A HardDouble facet with a shot whose
        // bHardDoubled is true returns false. With bHardDoubled false the guard fails, control
        // leaves the switch, and the predicate returns true.
        Init((s, pd) =>
        {
            switch (pd.Value)
            {
                // Both labels share the one return false, each only when its own guard holds; any
                // other value, or a failed guard, reaches return true.
                case FiltrationDefenseHalfCourt.HardDouble when s.bHardDoubled: 
                case FiltrationDefenseHalfCourt.Trap when s.IsTrap:
                    return false;
            }

            return true;
        });
    }


    /************************************************************************
     * See IFilter
     ************************************************************************/
    public override string Name => "Double / Trap";

    /************************************************************************ 
     * See IFilter
     ************************************************************************/
    public override bool IsServerFilter => false;


    public override ISelectionState? GetFilterSelectionState(DataFiltersSelectionState filtersState)
    {
        // Returns null when the selection state has no DefenseHalfCourt section.
        return filtersState.DefenseHalfCourt?.DoubleTrap;
    }

    /************************************************************************
     * See IDataFilter
     ************************************************************************/
    protected override void LoadSelection(DataFiltersSelectionState source)
    {
        // If the section or its DoubleTrap entry is missing, loading returns early and leaves the
        // current selection unchanged.
        if (source.DefenseHalfCourt?.DoubleTrap is not { })
        {
            return;
        }

        var filtrationItems = source.DefenseHalfCourt.DoubleTrap.FiltrationItems;

        // Stored values are matched to facets by their enum Value.
        SelectFrom(filtrationItems, d => d.Value);
    }

    /************************************************************************
     * See IDataFilter
     ************************************************************************/
    protected override void TrueSaveSelectionState(DataFiltersSelectionState selectionState)
    {
        // Writes into the existing DefenseHalfCourt object, which must be non-null here. Only
        // DoubleTrap is replaced, and the section's other members keep their values.
        selectionState.DefenseHalfCourt.DoubleTrap = new DefenseHalfCourtFilterSelectionState
        {
            FiltrationItems = Selected.Select(d => d.Value)
                                      .ToArray()
        };
    }
    
    /************************************************************************
     * <summary>
     * creates comparer for model type <see cref="EnumEntity{TValue}"/>
     * </summary>
     * <returns>result comparer</returns>
     ************************************************************************/
    private static IComparer<EnumEntity<FiltrationDefenseHalfCourt>> CreateModelComparer()
    {
        // Orders facets by their enum value.
        return EntityComparer.NewComparerForEnumEntityByValue<FiltrationDefenseHalfCourt>(false);
    }
}
