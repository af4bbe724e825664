/*
 * Filters pitch data by horizontal release side, with one double range set per pitch type. It
 * creates a release-side facet group for each pitch type. It reads and writes its ranges through
 * the ReleaseSideRanges slot of the persisted selection state.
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

public sealed partial class PitchTypeReleaseSideFilter : PitchTypeFilterBase<double>
{
    /// <summary>
    /// The leading newline starts this summary on a new line under the release-side label.
    /// </summary>
    public override string Summary => $"\n{DataFilterResources.ReleaseSide}: " + base.Summary;

    protected override PitchTypeFilterFacetGroup<double> CreateFacetGroup(FilterPitchTypeOptions pitchType)
    {
        return new PitchTypeReleaseSideFilterFacetGroup(this, pitchType);
    }

    /// <summary>
    /// Returns the stored release-side ranges, which may be null.
    /// </summary>
    protected override IDictionary<FilterPitchTypeOptions, RangeData<double>[]>? LoadFromInternal(IDataFilterSelectionSource source)
    {
        return source.State.ReleaseSideRanges;
    }

    /// <summary>
    /// Overwrites the release-side slot with the ranges being saved.
    /// </summary>
    protected override void SaveSelectionState(DataFilterSelectionState state, IDictionary<FilterPitchTypeOptions, RangeData<double>[]> rangesToSave)
    {
        state.ReleaseSideRanges = rangesToSave;
    }
}
