using ReactiveUI;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.Services.StateProvider.Localization;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Filtering;

namespace Pelberia.Baseball.Core.ViewModels.DataFilters;

/// <summary>
/// Menu entry for the model's BattingPositionFilter; its facets are edited through the base class.
/// </summary>
public sealed class BattingPositionViewModel : DataFilterViewModelBase
{
    public BattingPositionViewModel(IDataFilterStateProvider stateProvider) : base(stateProvider)
    {
    }


    protected override void OnModelChanged()
    {
        base.OnModelChanged();
        // The columns are read from Filter on each access, so bindings re-read them when the model is replaced.
        this.RaisePropertyChanged(nameof(FirstPart));
        this.RaisePropertyChanged(nameof(SecondPart));
        this.RaisePropertyChanged(nameof(ThirdPart));
    }

    /// <summary>
    /// The positions in three columns of four, four and the rest, in the filter's order.
    /// </summary>
    public IEnumerable<IFilterFacet<IMultiGameAtBatEvent>> FirstPart => Filter?.AllFacets.Take(4) ?? Enumerable.Empty<IFilterFacet<IMultiGameAtBatEvent>>();

    public IEnumerable<IFilterFacet<IMultiGameAtBatEvent>> SecondPart => Filter?.AllFacets.Skip(4).Take(4) ?? Enumerable.Empty<IFilterFacet<IMultiGameAtBatEvent>>();

    public IEnumerable<IFilterFacet<IMultiGameAtBatEvent>> ThirdPart => Filter?.AllFacets.Skip(8) ?? Enumerable.Empty<IFilterFacet<IMultiGameAtBatEvent>>();

    internal override DataFilterMenuItem MenuItem => DataFilterMenuItem.ByPosition;
}
