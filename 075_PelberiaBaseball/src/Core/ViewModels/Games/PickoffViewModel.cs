/*
 * Presents an IPickOffEvent as a completed pickoff; the three pickoff view models differ only in
 * type.
 */
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Core.ViewModels.Games;

public sealed class PickoffViewModel : PitchEventViewModelBase<IPickOffEvent>
{
    public PickoffViewModel(INavigationStateProvider navigationStateProvider)
        : base(navigationStateProvider) { }
}
