/*
 * Filters pitches by release extension in feet, with one rounded facet group per pitch-type option
 * and ranges saved in ExtensionFeetRanges. Groups skip events whose extension is zero or below,
 * both when finding bounds and when counting metrics.
 */
using Pelberia.Baseball.Model.DataFilters.Persistance;
using System.Collections.Generic;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Model.Persistance;
using Pelberia.Baseball.Resources.Model.MultiGame;
using DataFilterResources = Pelberia.Baseball.Resources.Model.MultiGame.DataFilter;

namespace Pelberia.Baseball.Model.DataFilters;

public sealed class PitchTypeExtensionFeetFilter : PitchTypeFilterBase<double>
{
    public override string Summary
    => $"{Environment.NewLine}{DataFilterResources.Extension}: {base.Summary}";
    

    protected override PitchTypeFilterFacetGroup<double> CreateFacetGroup(FilterPitchTypeOptions pitchType)
    => new PitchTypeExtensionFeetFilterFacetGroup(this, pitchType, false);

    protected override IDictionary<FilterPitchTypeOptions, RangeData<double>[]> LoadFromInternal(IDataFilterSelectionSource source)
    => source.State.ExtensionFeetRanges;

    protected override void SaveSelectionState(DataFilterSelectionState state, IDictionary<FilterPitchTypeOptions, RangeData<double>[]> rangesToSave)
    => state.ExtensionFeetRanges = rangesToSave;
}

internal sealed class PitchTypeExtensionFeetFilterFacetGroup
    (PitchTypeExtensionFeetFilter parent, FilterPitchTypeOptions filterPitchType, bool selected = false) :
    DoubleRoundedFilterFacetGroup(parent, filterPitchType, selected)
{
    /// <summary>
    /// Facet names round both bounds to one decimal, so 5.83 to 6.47 is shown as "5.8 - 6.5"; the
    /// facet's Minimum and Maximum themselves are not rounded.
    /// </summary>
    protected override int Precision => 1;

    /// <summary>
    /// Leaving out events with no positive extension stops a missing reading from pulling the lower
    /// bound down to zero.
    /// </summary>
    protected override IEnumerable<IMultiGameAtBatEvent> GetItemsForMinMax(IEnumerable<IMultiGameAtBatEvent> items)
    => items.Where(p => p.ExtensionFeet > 0);

    protected override bool IsExcludedFromMetricCount(IMultiGameAtBatEvent item) => item.ExtensionFeet <= 0;

    internal override double SelectPitchValue(IMultiGameAtBatEvent atBatEvent)
    => atBatEvent.ExtensionFeet;
}
