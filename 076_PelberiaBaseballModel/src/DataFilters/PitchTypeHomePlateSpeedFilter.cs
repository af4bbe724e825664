/*
 * Filters pitches by speed at home plate in mph, per pitch-type option, saving ranges in
 * HomePlateSpeedRanges. Each facet group reads PlateSpeedMph and treats zero or below as missing,
 * both for bound finding and for metric counts. It rounds the lower bound down and the upper bound
 * up to whole mph.
 */
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.DataFilters.Persistance;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Model.Persistance;
using Pelberia.Baseball.Resources.Model.MultiGame;
using System.Diagnostics.CodeAnalysis;
using DataFilterResources = Pelberia.Baseball.Resources.Model.MultiGame.DataFilter;

namespace Pelberia.Baseball.Model.DataFilters;

/// <summary>
/// Represents a filter for pitch types.
/// </summary>
public sealed class PitchTypeHomePlateSpeedFilter : PitchTypeFilterBase<double>, IVelocityDataFilter
{
    /// <summary>
    /// Prefixed with a line break so the label starts on a new line in Summary.
    /// </summary>
    public string SummaryPrefix => "\n" + DataFilterResources.HomePlateSpeed;

    public override string Summary => $"{SummaryPrefix}: {base.Summary}";

    /// <inheritdoc/>
    protected override PitchTypeFilterFacetGroup<double> CreateFacetGroup(FilterPitchTypeOptions pitchType) => new PitchTypeHomePlateSpeedFilterFacetGroup(this, pitchType);

    /// <inheritdoc/>
    protected override IDictionary<FilterPitchTypeOptions, RangeData<double>[]> LoadFromInternal(IDataFilterSelectionSource source) => source.State.HomePlateSpeedRanges;

    /// <inheritdoc/>
    protected override void SaveSelectionState(DataFilterSelectionState state, IDictionary<FilterPitchTypeOptions, RangeData<double>[]> rangesToSave) => state.HomePlateSpeedRanges = rangesToSave;
}

/// <inheritdoc />
public sealed class PitchTypeHomePlateSpeedFilterFacetGroup : VelocityFilterFacetGroup
{
    internal PitchTypeHomePlateSpeedFilterFacetGroup(PitchTypeHomePlateSpeedFilter parent, FilterPitchTypeOptions filterPitchType, bool selected = false) : base(parent, filterPitchType, selected)
    {

    }

    protected override bool FixPrecision => false;

    internal override double SelectPitchValue(IMultiGameAtBatEvent atBatEvent) => atBatEvent.PlateSpeedMph;

    /// <summary>
    /// Only positive readings count toward the bounds, so events that lack a plate speed cannot
    /// drag the minimum down to zero.
    /// </summary>
    protected override IEnumerable<IMultiGameAtBatEvent> GetItemsForMinMax(IEnumerable<IMultiGameAtBatEvent> items) => items.Where(p => p.PlateSpeedMph > 0);

    protected override bool IsExcludedFromMetricCount(IMultiGameAtBatEvent item) => item.PlateSpeedMph <= 0;

    /// <summary>
    /// Floor and ceiling widen the range outward, so the extreme pitches stay inside it. For
    /// example, 84.3 and 91.1 mph become 84 and 92.
    /// </summary>
    protected override double SelectMinPitchValue(IMultiGameAtBatEvent atBatEvent) => Math.Floor(base.SelectMinPitchValue(atBatEvent));

    protected override double SelectMaxPitchValue(IMultiGameAtBatEvent atBatEvent) => Math.Ceiling(base.SelectMaxPitchValue(atBatEvent)); 
}
