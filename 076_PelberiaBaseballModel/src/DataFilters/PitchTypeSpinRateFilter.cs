/*
 * Filters pitch data by spin rate, with one double range set per pitch type. It creates a
 * spin-rate facet group for each pitch type. It reads and writes its ranges through the
 * SpinRateRanges slot of the persisted selection state.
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

public sealed partial class PitchTypeSpinRateFilter : PitchTypeFilterBase<double>
{
    /// <summary>
    /// The leading newline starts this summary on a new line under the spin-rate label.
    /// </summary>
    public override string Summary => $"\n{DataFilterResources.SpinRate}: " + base.Summary;

    protected override PitchTypeFilterFacetGroup<double> CreateFacetGroup(FilterPitchTypeOptions pitchType)
    {
        return new PitchTypeSpinRateFilterFacetGroup(this, pitchType);
    }

    /// <summary>
    /// Returns the stored spin-rate ranges, which may be null.
    /// </summary>
    protected override IDictionary<FilterPitchTypeOptions, RangeData<double>[]>? LoadFromInternal(IDataFilterSelectionSource source)
    {
        return source.State.SpinRateRanges;
    }

    /// <summary>
    /// Overwrites the spin-rate slot with the ranges being saved.
    /// </summary>
    protected override void SaveSelectionState(DataFilterSelectionState state, IDictionary<FilterPitchTypeOptions, RangeData<double>[]> rangesToSave)
    {
        state.SpinRateRanges = rangesToSave;
    }
}
