/*
 * Vertical approach angle filter per pitch type that builds one rounded facet group per pitch type
 * option and stores its selected ranges in the VerticalApproachAngleRanges slot of the selection
 * state.
 */
using Pelberia.Baseball.Model.DataFilters.Persistance;
using Pelberia.Baseball.Model.Persistance;
using Pelberia.Baseball.Resources.Model.MultiGame;
using DataFilterResources = Pelberia.Baseball.Resources.Model.MultiGame.DataFilter;

namespace Pelberia.Baseball.Model.DataFilters;

public sealed class PitchTypeVerticalApproachAngleFilter : PitchTypeFilterBase<double> {
    /// <summary>
    /// Prefixes the base summary with a newline and a localized label.
    /// </summary>
    public override string Summary => $"\n{DataFilterResources.VerticalReleaseAngle}: {base.Summary}";

    protected override PitchTypeFilterFacetGroup<double> CreateFacetGroup(FilterPitchTypeOptions pitchType) => new PitchTypeVerticalApproachAngleFilterFacetGroup(this, pitchType);

    protected override IDictionary<FilterPitchTypeOptions, RangeData<double>[]> LoadFromInternal(IDataFilterSelectionSource source) => source.State.VerticalApproachAngleRanges;

    protected override void SaveSelectionState(DataFilterSelectionState state, IDictionary<FilterPitchTypeOptions, RangeData<double>[]> rangesToSave) => state.VerticalApproachAngleRanges = rangesToSave;
}
