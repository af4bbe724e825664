/*
 * Filters pitches by effective speed, with one facet group per pitch-type option and ranges stored
 * in the selection state's PitchTypeEffectiveVelocityRanges. Each group reads EffectiveSpeed,
 * leaves non-positive speeds out of both bound finding and metric counts, and widens its bounds
 * outward to whole numbers.
 */
using Pelberia.Baseball.Model.DataFilters.Persistance;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Model.Persistance;
using Pelberia.Baseball.Resources.Model.MultiGame;
using Pelberia.Common;
using System.Diagnostics.CodeAnalysis;
using DataFilterResources = Pelberia.Baseball.Resources.Model.MultiGame.DataFilter;

namespace Pelberia.Baseball.Model.DataFilters;

/// <summary>
/// Represents a filter for pitch types.
/// </summary>
public sealed class PitchTypeEffectiveVelocityFilter : PitchTypeFilterBase<double>, IVelocityDataFilter
{
    /// <summary>
    /// Starts with a line break so the label begins on its own line in the summary text.
    /// </summary>
    public string SummaryPrefix => "\n" + DataFilterResources.EffectiveVelocity;

    public override string Summary => $"{SummaryPrefix}: {base.Summary}";

    /// <inheritdoc/>
    protected override PitchTypeFilterFacetGroup<double> CreateFacetGroup(FilterPitchTypeOptions pitchType) => new PitchTypeEffectiveVelocityFilterFacetGroup(this, pitchType);

    /// <inheritdoc/>
    protected override IDictionary<FilterPitchTypeOptions, RangeData<double>[]> LoadFromInternal(IDataFilterSelectionSource source) => source.State.PitchTypeEffectiveVelocityRanges;

    /// <inheritdoc/>
    protected override void SaveSelectionState(DataFilterSelectionState state, IDictionary<FilterPitchTypeOptions, RangeData<double>[]> rangesToSave) => state.PitchTypeEffectiveVelocityRanges = rangesToSave;
}

public sealed class PitchTypeEffectiveVelocityFilterFacetGroup : VelocityFilterFacetGroup
{
    /// <inheritdoc/>
    internal PitchTypeEffectiveVelocityFilterFacetGroup(PitchTypeEffectiveVelocityFilter parent, FilterPitchTypeOptions filterPitchType, bool selected = false) : base(parent, filterPitchType, selected)
    {

    }

    protected override bool FixPrecision => false;

    /// <summary>
    /// A speed of zero or below counts as no reading, and the min/max and metric-count overrides
    /// below leave such events out.
    /// </summary>
    internal override double SelectPitchValue(IMultiGameAtBatEvent atBatEvent) => atBatEvent.EffectiveSpeed;

    /// <inheritdoc/>
    protected override IEnumerable<IMultiGameAtBatEvent> GetItemsForMinMax(IEnumerable<IMultiGameAtBatEvent> items) => items.Where(p => p.EffectiveSpeed > 0);

    /// <inheritdoc/>
    protected override bool IsExcludedFromMetricCount(IMultiGameAtBatEvent item) => item.EffectiveSpeed <= 0;

    /// <summary>
    /// Flooring the lower bound and ceiling the upper bound keeps every reading inside the range.
    /// For example, speeds of 87.6 and 93.2 give bounds of 87 and 94.
    /// </summary>
    protected override double SelectMinPitchValue(IMultiGameAtBatEvent atBatEvent) => Math.Floor(base.SelectMinPitchValue(atBatEvent));

    protected override double SelectMaxPitchValue(IMultiGameAtBatEvent atBatEvent) => Math.Ceiling(base.SelectMaxPitchValue(atBatEvent));
}
