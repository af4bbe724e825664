/*
 * Filters pitch data by time to home plate, with TimeSpan ranges per pitch type. It creates a
 * time-to-home-plate facet group for each pitch type. It reads and writes its ranges through the
 * TimeToHomePlateRanges slot of the persisted selection state.
 */
using System.Collections.Generic;
using System.Reactive.Concurrency;
using System.Text.Json;
using ReactiveUI.SourceGenerators;
using Pelberia.Baseball.Model.DataFilters.Persistance;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Model.Persistance;
using Pelberia.Baseball.Resources.Model.MultiGame;
using DataFilterResources = Pelberia.Baseball.Resources.Model.MultiGame.DataFilter;

namespace Pelberia.Baseball.Model.DataFilters;

public sealed partial class PitchTypeTimeToHomePlateFilter : PitchTypeFilterBase<TimeSpan>
{
    /// <summary>
    /// The leading newline starts this summary on a new line under the time-to-home-plate label.
    /// </summary>
    public override string Summary => $"\n{DataFilterResources.TimeToHomePlate}: " + base.Summary;

    protected override PitchTypeFilterFacetGroup<TimeSpan> CreateFacetGroup(FilterPitchTypeOptions pitchType)
    {
        return new PitchTypeTimeToHomePlateFilterFacetGroup(this, pitchType);
    }

    /// <summary>
    /// Returns the stored ranges, which may be null.
    /// </summary>
    protected override IDictionary<FilterPitchTypeOptions, RangeData<TimeSpan>[]>? LoadFromInternal(IDataFilterSelectionSource source)
    {
        return source.State.TimeToHomePlateRanges;
    }
    
    /// <summary>
    /// Overwrites the time-to-home-plate slot with the ranges being saved.
    /// </summary>
    protected override void SaveSelectionState(DataFilterSelectionState state, IDictionary<FilterPitchTypeOptions, RangeData<TimeSpan>[]> rangesToSave)
    {
        state.TimeToHomePlateRanges = rangesToSave;
    }
}
