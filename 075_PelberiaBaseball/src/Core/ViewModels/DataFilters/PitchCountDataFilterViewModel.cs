/*
 * The range editor base adds and removes integer ranges on the pitch count filter and re-reads its
 * validity whenever the model changes.
 */
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.Services.StateProvider.Localization;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Filtering;

namespace Pelberia.Baseball.Core.ViewModels.DataFilters;

/// <summary>
/// Edits the ranges of the model's PitchCountFilter.
/// </summary>
public sealed class PitchCountDataFilterViewModel : RangeDataFilterViewModelBase<int>
{
    public PitchCountDataFilterViewModel(IDataFilterStateProvider stateProvider) : base(stateProvider)
    {
    }

    /// <summary>
    /// Null without a model, so the base commands then do nothing.
    /// </summary>
    protected override RangeFilterFacetGroup<int>? RangesParent => Model?.PitchCountFilter;

    internal override DataFilterMenuItem MenuItem => DataFilterMenuItem.PitchCount;
}
