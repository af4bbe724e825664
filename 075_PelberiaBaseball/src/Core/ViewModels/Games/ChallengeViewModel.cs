/*
 * Challenge pitch event view model; it only passes the navigation state provider to the shared
 * pitch-event base class.
 */
using JetBrains.Annotations;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Core.ViewModels.Games;

[UsedImplicitly]
public sealed class ChallengeViewModel : PitchEventViewModelBase<Challenge>
{
    public ChallengeViewModel(INavigationStateProvider navigationStateProvider) : base(navigationStateProvider)
    {
    }
}
