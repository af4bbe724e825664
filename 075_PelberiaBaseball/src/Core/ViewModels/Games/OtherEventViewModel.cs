/*
 * Gives an OtherEvent the shared pitch-event behaviour: highlighting and a command that opens its
 * at-bat video.
 */
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Core.ViewModels.Games;

public sealed class OtherEventViewModel : PitchEventViewModelBase<OtherEvent>
{
    public OtherEventViewModel(INavigationStateProvider navigationStateProvider)
        : base(navigationStateProvider) { }
}
