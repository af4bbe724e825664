/*
 * Velocity filter for pitch types that creates one velocity facet group per pitch type option and
 * reads and writes its selected ranges through the PitchTypeVelocityRanges slot of the selection
 * state.
 */
using Pelberia.Baseball.Model.DataFilters.Persistance;
using Pelberia.Baseball.Model.Persistance;
using Pelberia.Baseball.Resources.Model.MultiGame;
using DataFilterResources = Pelberia.Baseball.Resources.Model.MultiGame.DataFilter;

namespace Pelberia.Baseball.Model.DataFilters;

public sealed class PitchTypeVelocityFilter : PitchTypeFilterBase<double>, IVelocityDataFilter {
    /// <summary>
    /// The leading newline puts the localized label on a fresh line wherever this prefix, or the
    /// Summary built from it, is appended.
    /// </summary>
    public string SummaryPrefix => $"\n{DataFilterResources.PitchTypeVelocity}";

    public override string Summary => $"{SummaryPrefix}: {base.Summary}";

    protected override PitchTypeFilterFacetGroup<double> CreateFacetGroup(FilterPitchTypeOptions filterPitchType) => new PitchTypeVelocityFilterFacetGroup(this, filterPitchType);

    protected override IDictionary<FilterPitchTypeOptions, RangeData<double>[]> LoadFromInternal(IDataFilterSelectionSource source) => source.State.PitchTypeVelocityRanges;

    protected override void SaveSelectionState(DataFilterSelectionState state, IDictionary<FilterPitchTypeOptions, RangeData<double>[]> rangesToSave) => state.PitchTypeVelocityRanges = rangesToSave;
}
