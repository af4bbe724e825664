/*
 * Presents a RunnerLeftEarly event, relying entirely on the base class for highlighting and at-bat
 * video navigation.
 */
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Core.ViewModels.Games;

public sealed class RunnerLeftEarlyViewModel : PitchEventViewModelBase<RunnerLeftEarly>
{
    public RunnerLeftEarlyViewModel(INavigationStateProvider navigationStateProvider)
        : base(navigationStateProvider) { }
}
