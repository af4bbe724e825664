using ReactiveUI;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.Services.StateProvider.Localization;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Filtering;

namespace Pelberia.Baseball.Core.ViewModels.DataFilters;

/// <summary>
/// Menu entry for the model's BaserunnersFilter; its facets are edited through the base class.
/// </summary>
public sealed class BaserunnersDataFilterViewModel : DataFilterViewModelBase
{
    public BaserunnersDataFilterViewModel(IDataFilterStateProvider stateProvider) : base(stateProvider)
    {
    }

    protected override void OnModelChanged()
    {
        base.OnModelChanged();
        // The facets are looked up in the model's filter on each read, so bindings re-read them when the model is replaced.
        foreach (var name in new[] { nameof(None), nameof(Risp), nameof(OnBase), nameof(Singles), nameof(Doubles), nameof(Others) })
            this.RaisePropertyChanged(name);
    }

    public IValueFilterFacet<IMultiGameAtBatEvent, BaserunnersOption>? None => Facet(BaserunnersOption.None);

    public IValueFilterFacet<IMultiGameAtBatEvent, BaserunnersOption>? Risp => Facet(BaserunnersOption.RISP);

    public IValueFilterFacet<IMultiGameAtBatEvent, BaserunnersOption>? OnBase => Facet(BaserunnersOption.OnBase);

    /// <summary>One runner on one base.</summary>
    public IEnumerable<IValueFilterFacet<IMultiGameAtBatEvent, BaserunnersOption>> Singles =>
        Facets(BaserunnersOption.OnFirst, BaserunnersOption.OnSecond, BaserunnersOption.OnThird);

    /// <summary>Runners on two bases.</summary>
    public IEnumerable<IValueFilterFacet<IMultiGameAtBatEvent, BaserunnersOption>> Doubles =>
        Facets(BaserunnersOption.FirstAndSecond, BaserunnersOption.FirstAndThird, BaserunnersOption.SecondAndThird);

    public IEnumerable<IValueFilterFacet<IMultiGameAtBatEvent, BaserunnersOption>> Others => Facets(BaserunnersOption.BasesLoaded);

    private IValueFilterFacet<IMultiGameAtBatEvent, BaserunnersOption>? Facet(BaserunnersOption option) =>
        Model?.BaserunnersFilter.ContainsFacet(option) == true ? Model.BaserunnersFilter.GetFacet(option) : null;

    private IEnumerable<IValueFilterFacet<IMultiGameAtBatEvent, BaserunnersOption>> Facets(params BaserunnersOption[] options) =>
        options.Select(Facet).Where(f => f is not null).Select(f => f!).ToList();

    internal override DataFilterMenuItem MenuItem => DataFilterMenuItem.RunnersOnBase;
}
