/*
 * View model for an intentional-walk pitch event; it adds nothing and only passes the navigation
 * state provider to the shared base.
 */
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Model.Games;


namespace Pelberia.Baseball.Core.ViewModels.Games;

public sealed class IntentionalWalkViewModel : PitchEventViewModelBase<IntentionalWalk>
{
    #region Constructor

    public IntentionalWalkViewModel(INavigationStateProvider navigationStateProvider)
        :
        base(navigationStateProvider)
    {
    }

    #endregion
}
