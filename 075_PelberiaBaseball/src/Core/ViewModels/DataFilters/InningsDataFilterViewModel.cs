using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.Services.StateProvider.Localization;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Filtering;

namespace Pelberia.Baseball.Core.ViewModels.DataFilters;

/// <summary>
/// Menu entry for the model's InningsFilter; its facets are edited through the base class, its custom
/// ranges (added, removed and checked for validity) through the range base.
/// </summary>
public sealed class InningsDataFilterViewModel : RangeDataFilterViewModelBase<int>
{
    public InningsDataFilterViewModel(IDataFilterStateProvider stateProvider) : base(stateProvider)
    {
    }

    internal override DataFilterMenuItem MenuItem => DataFilterMenuItem.Innings;

    protected override RangeFilterFacetGroup<int>? RangesParent => Model?.InningsFilter.InningCustomRanges;
}
