/*
 * Presents a pick-off event through the shared pitch-event base, which receives only the
 * navigation state provider.
 */
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Core.ViewModels.Games;

public sealed class PickOffErrorViewModel : PitchEventViewModelBase<IPickOffEvent>
{
    public PickOffErrorViewModel(INavigationStateProvider navigationStateProvider, IGameStateProvider gameStateProvider)
      : base(navigationStateProvider)
    { }
}
