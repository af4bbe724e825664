/*
 * Filters pitch data by tilt, with TimeSpan ranges per pitch type. It creates a tilt facet group
 * for each pitch type. It loads and saves its ranges through the TiltRanges slot of the persisted
 * selection state.
 */
using System.Collections.Generic;
using System.Reactive.Concurrency;
using System.Text.Json;
using ReactiveUI.SourceGenerators;
using Pelberia.Baseball.Model.DataFilters.Persistance;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Model.Persistance;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Resources.Model.MultiGame;
using DataFilterResources = Pelberia.Baseball.Resources.Model.MultiGame.DataFilter;

namespace Pelberia.Baseball.Model.DataFilters;

public sealed partial class PitchTypeTiltFilter : PitchTypeFilterBase<TimeSpan>
{
    /// <summary>
    /// The leading newline places this summary on its own line after the tilt label.
    /// </summary>
    public override string Summary => $"\n{DataFilterResources.Tilt}: " + base.Summary;

    protected override PitchTypeFilterFacetGroup<TimeSpan> CreateFacetGroup(FilterPitchTypeOptions pitchType)
    {
        return new PitchTypeTiltFilterFacetGroup(this, pitchType);
    }

    /// <summary>
    /// Returns the stored tilt ranges, which may be null.
    /// </summary>
    protected override IDictionary<FilterPitchTypeOptions, RangeData<TimeSpan>[]>? LoadFromInternal(IDataFilterSelectionSource source)
    {
        return source.State.TiltRanges;
    }

    /// <summary>
    /// Overwrites the tilt slot with the ranges being saved.
    /// </summary>
    protected override void SaveSelectionState(DataFilterSelectionState state, IDictionary<FilterPitchTypeOptions, RangeData<TimeSpan>[]> rangesToSave)
    {
        state.TiltRanges = rangesToSave;
    }
}
