/*
 * Filters pitch data by release height, one double range set per pitch type. It creates a
 * release-height facet group for each pitch type. It loads and saves its per-pitch-type ranges
 * through the ReleaseHeightRanges slot of the persisted selection state.
 */
using System.Collections.Generic;
using System.Reactive.Concurrency;
using System.Text.Json;
using ReactiveUI.SourceGenerators;
using Pelberia.Baseball.Model.DataFilters.Persistance;
using Pelberia.Baseball.Model.Persistance;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Resources.Model.MultiGame;
using DataFilterResources = Pelberia.Baseball.Resources.Model.MultiGame.DataFilter;

namespace Pelberia.Baseball.Model.DataFilters;

public partial class PitchTypeReleaseHeightFilter : PitchTypeFilterBase<double>
{
    /// <summary>
    /// The leading newline puts this filter's summary on its own line, labelled with the
    /// release-height resource, ahead of the base summary.
    /// </summary>
    public override string Summary => $"\n{DataFilterResources.ReleaseHeight}: " + base.Summary;

    protected override PitchTypeFilterFacetGroup<double> CreateFacetGroup(FilterPitchTypeOptions pitchType)
    {
        return new PitchTypeReleaseHeightFilterFacetGroup(this, pitchType);
    }

    /// <summary>
    /// Returns whatever ranges are stored in the state slot, which may be null.
    /// </summary>
    protected override IDictionary<FilterPitchTypeOptions, RangeData<double>[]>? LoadFromInternal(IDataFilterSelectionSource source)
    {
        return source.State.ReleaseHeightRanges;
    }

    /// <summary>
    /// Replaces the stored release-height ranges with the given dictionary.
    /// </summary>
    protected override void SaveSelectionState(DataFilterSelectionState state, IDictionary<FilterPitchTypeOptions, RangeData<double>[]> rangesToSave)
    {
        state.ReleaseHeightRanges = rangesToSave;
    }
}
