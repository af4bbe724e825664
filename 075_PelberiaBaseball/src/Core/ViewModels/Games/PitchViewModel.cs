/*
 * Pitch view model that adds a selected viewpoint and an order-visibility flag, both raising
 * change notifications so bound views refresh.
 */
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Model.Games;
using ReactiveUI;
namespace Pelberia.Baseball.Core.ViewModels.Games;

public sealed class PitchViewModel : PitchEventViewModelBase<Pitch>
{
    private PitchViewPoint _pitchViewPoint;
    private bool _isOrderVisible;

    public PitchViewModel(INavigationStateProvider navigationStateProvider)
        : base(navigationStateProvider) { }

    public PitchViewPoint PitchViewPoint
    {
        get => _pitchViewPoint;
        set => this.RaiseAndSetIfChanged(ref _pitchViewPoint, value);
    }

    public bool IsOrderVisible
    {
        get => _isOrderVisible;
        // Only code in this assembly can change order visibility; views can read it but cannot set
        // it.
        internal set => this.RaiseAndSetIfChanged(ref _isOrderVisible, value);
    }
}
