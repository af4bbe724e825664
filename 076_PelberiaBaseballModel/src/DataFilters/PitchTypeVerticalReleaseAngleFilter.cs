/*
 * Vertical release angle filter per pitch type that creates one rounded facet group per pitch type
 * option and loads and saves its selected ranges through the VerticalReleaseAngleRanges slot of
 * the selection state.
 */
using Pelberia.Baseball.Model.DataFilters.Persistance;
using Pelberia.Baseball.Model.Persistance;
using Pelberia.Baseball.Resources.Model.MultiGame;
using DataFilterResources = Pelberia.Baseball.Resources.Model.MultiGame.DataFilter;

namespace Pelberia.Baseball.Model.DataFilters;

public sealed class PitchTypeVerticalReleaseAngleFilter : PitchTypeFilterBase<double> {
    /// <summary>
    /// Prefixes the base summary with a newline and the localized vertical release angle label.
    /// </summary>
    public override string Summary => $"\n{DataFilterResources.VerticalReleaseAngle}: {base.Summary}";

    protected override PitchTypeFilterFacetGroup<double> CreateFacetGroup(FilterPitchTypeOptions pitchType) => new PitchTypeVerticalReleaseAngleFilterFacetGroup(this, pitchType);

    protected override IDictionary<FilterPitchTypeOptions, RangeData<double>[]> LoadFromInternal(IDataFilterSelectionSource source) => source.State.VerticalReleaseAngleRanges;

    protected override void SaveSelectionState(DataFilterSelectionState state, IDictionary<FilterPitchTypeOptions, RangeData<double>[]> rangesToSave) => state.VerticalReleaseAngleRanges = rangesToSave;
}
