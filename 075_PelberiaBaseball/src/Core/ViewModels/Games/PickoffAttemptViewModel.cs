/*
 * Presents an IPickOffEvent as a pickoff attempt, reusing the base class for highlighting and
 * video navigation.
 */
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Core.ViewModels.Games;

public sealed class PickoffAttemptViewModel : PitchEventViewModelBase<IPickOffEvent>
{
    public PickoffAttemptViewModel(INavigationStateProvider navigationStateProvider)
        : base(navigationStateProvider) { }
}
