/*
 * View model for an interruption-of-play pitch event; it adds no behaviour of its own and only
 * hands the navigation state provider to the shared base.
 */
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Model.Games;
using Pelberia.Common;

namespace Pelberia.Baseball.Core.ViewModels.Games;

public sealed class InterruptionOfPlayViewModel : PitchEventViewModelBase<InterruptionOfPlay>
{
    #region Constructor

    public InterruptionOfPlayViewModel(INavigationStateProvider navigationStateProvider)
        :
        base(navigationStateProvider)
    {
    }

    #endregion
}
