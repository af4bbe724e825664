/*
 * Balk pitch event view model; all behaviour comes from the shared pitch-event base class.
 */
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Core.ViewModels.Games;

public sealed class BalkViewModel : PitchEventViewModelBase<Balk>
{
    public BalkViewModel(INavigationStateProvider navigationStateProvider) : base(navigationStateProvider)
    {
    }
}
