/*
 * Vertical break filter per pitch type that builds one rounded facet group per pitch type option
 * and keeps its selected ranges in the VerticalBreakRanges slot of the selection state.
 */
using Pelberia.Baseball.Model.DataFilters.Persistance;
using Pelberia.Baseball.Model.Persistance;
using Pelberia.Baseball.Resources.Model.MultiGame;
using DataFilterResources = Pelberia.Baseball.Resources.Model.MultiGame.DataFilter;

namespace Pelberia.Baseball.Model.DataFilters;

public sealed class PitchTypeVerticalBreakFilter : PitchTypeFilterBase<double> {
    /// <summary>
    /// Prefixes the base summary with a newline and the localized vertical break label.
    /// </summary>
    public override string Summary => $"\n{DataFilterResources.VerticalBreak}: {base.Summary}";

    protected override PitchTypeFilterFacetGroup<double> CreateFacetGroup(FilterPitchTypeOptions pitchType) => new PitchTypeVerticalBreakFilterFacetGroup(this, pitchType);

    protected override IDictionary<FilterPitchTypeOptions, RangeData<double>[]> LoadFromInternal(IDataFilterSelectionSource source) => source.State.VerticalBreakRanges;

    protected override void SaveSelectionState(DataFilterSelectionState state, IDictionary<FilterPitchTypeOptions, RangeData<double>[]> rangesToSave) => state.VerticalBreakRanges = rangesToSave;
}
