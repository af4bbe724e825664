/*
 * Presents an IPickOffEvent as a pickoff error, with all behaviour inherited from the base class.
 */
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Core.ViewModels.Games;

public sealed class PickoffErrorViewModel : PitchEventViewModelBase<IPickOffEvent>
{
    public PickoffErrorViewModel(INavigationStateProvider navigationStateProvider)
        : base(navigationStateProvider) { }
}
