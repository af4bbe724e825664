using ReactiveUI;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.Services.StateProvider.Localization;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Filtering;

namespace Pelberia.Baseball.Core.ViewModels.DataFilters;

/// <summary>
/// Menu entry for the model's PickoffAttemptsFilter; its facets are edited through the base class.
/// </summary>
public sealed class PickoffAttemptsFilterViewModel : DataFilterViewModelBase
{
    public PickoffAttemptsFilterViewModel(IDataFilterStateProvider stateProvider, IConfigurationProvider configurationProvider) : base(stateProvider)
    {
        IsBaseball = configurationProvider.IsBaseball;
    }

    internal override DataFilterMenuItem MenuItem => DataFilterMenuItem.PickoffAttempts;

    /// <summary>The pitcher's pickoffs are offered in baseball only.</summary>
    public bool IsBaseball { get; }

    public IEnumerable<Pickoff.PickoffBases> PickoffAttemptsPitcher => ByOutcome(Model?.PickoffAttemptsFilter.PickoffAttemptsPitcher);

    public IEnumerable<Pickoff.PickoffBases> PickoffAttemptsCatcher => ByOutcome(Model?.PickoffAttemptsFilter.PickoffAttemptsCatcher);

    protected override void OnModelChanged()
    {
        base.OnModelChanged();
        this.RaisePropertyChanged(nameof(PickoffAttemptsPitcher));
        this.RaisePropertyChanged(nameof(PickoffAttemptsCatcher));
    }

    // The player's options run in blocks of four (all bases, first, second, third) in the outcomes' order.
    private static IEnumerable<Pickoff.PickoffBases> ByOutcome(IFilterFacetGroup<IMultiGameAtBatEvent>? player) =>
        player is null ? [] : Enum.GetValues<Pickoff.Pickoff>().Select((outcome, i) => new Pickoff.PickoffBases(outcome, player.AllFacets.Skip(4 * i).Take(4).ToArray())).ToArray();
}
