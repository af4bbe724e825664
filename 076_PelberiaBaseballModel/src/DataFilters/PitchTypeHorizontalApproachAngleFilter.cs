/*
 * Filters pitches by horizontal approach angle, with one facet group per pitch-type option and
 * ranges read from and saved to HorizontalApproachAngleRanges in the selection state.
 */
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.DataFilters.Persistance;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Model.Persistance;
using Pelberia.Baseball.Resources.Model.MultiGame;
using DataFilterResources = Pelberia.Baseball.Resources.Model.MultiGame.DataFilter;

namespace Pelberia.Baseball.Model.DataFilters;

public sealed class PitchTypeHorizontalApproachAngleFilter : PitchTypeFilterBase<double>
{
    /// <summary>
    /// Places the localized label on a new line ahead of the base summary.
    /// </summary>
    public override string Summary
    => $"{Environment.NewLine}{DataFilterResources.HorizontalApproachAngle}: {base.Summary}";


    /// <summary>
    /// Each pitch-type option gets its own group, and every group starts unselected.
    /// </summary>
    protected override PitchTypeFilterFacetGroup<double> CreateFacetGroup(FilterPitchTypeOptions pitchType)
    => new PitchTypeHorizontalApproachAngleFilterFacetGroup(this, pitchType, false);

    protected override IDictionary<FilterPitchTypeOptions, RangeData<double>[]> LoadFromInternal(IDataFilterSelectionSource source)
    => source.State.HorizontalApproachAngleRanges;

    protected override void SaveSelectionState(DataFilterSelectionState state, IDictionary<FilterPitchTypeOptions, RangeData<double>[]> rangesToSave)
    => state.HorizontalApproachAngleRanges = rangesToSave;
}
