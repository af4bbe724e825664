/*
 * Keeps per-pitch-type induced vertical break ranges in the selection state and builds one facet
 * group per pitch type through CreateFacetGroup.
 */
using System.Collections.Generic;
using Pelberia.Baseball.Model.DataFilters.Persistance;
using Pelberia.Baseball.Model.Persistance;
using Pelberia.Baseball.Resources.Model.MultiGame;
using DataFilterResources = Pelberia.Baseball.Resources.Model.MultiGame.DataFilter;

namespace Pelberia.Baseball.Model.DataFilters;

public sealed class PitchTypeInducedVerticalBreakFilter : PitchTypeFilterBase<double>
{
    /// <summary>
    /// The summary opens with a line break, then the localized label and a colon before the base
    /// text.
    /// </summary>
    public override string Summary => "\n" + DataFilterResources.InducedVerticalBreak + ": " + base.Summary;

    protected override PitchTypeFilterFacetGroup<double> CreateFacetGroup(FilterPitchTypeOptions pitchType)
        => new PitchTypeInducedVerticalBreakFilterFacetGroup(this, pitchType, false);

    protected override IDictionary<FilterPitchTypeOptions, RangeData<double>[]> LoadFromInternal(IDataFilterSelectionSource source)
    {
		// Returns the dictionary held by the state, the same property SaveSelectionState fills.
		return source.State.InducedVerticalBreakRanges;
    }

    protected override void SaveSelectionState(DataFilterSelectionState state,
		IDictionary<FilterPitchTypeOptions, RangeData<double>[]> rangesToSave)
	{
		state.InducedVerticalBreakRanges = rangesToSave;
	}
}
