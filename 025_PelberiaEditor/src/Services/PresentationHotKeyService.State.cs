using System.Reactive.Disposables;
using System.Threading;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.Model.Interfaces;
using Pelberia.Editor.Services.Interfaces;

namespace Pelberia.Editor.Services
{
    /// <summary>
    /// The service's state: the pending press, the held action and its running speed action,
    /// guarded by _sync, and the hold timer. It takes the three presentation actions from the app
    /// action service for as long as it lives.
    /// </summary>
    public partial class PresentationHotKeyService
    {
        private static readonly ActionKeys[] PresentationActions =
        [
            ActionKeys.HandPickPresentationFaster,
            ActionKeys.HandPickPresentationSlower,
            ActionKeys.HandPickPresentationFastBackward
        ];

        private readonly object _sync = new();
        private readonly IAppActionService _appActionService;
        private readonly IDispatcher _dispatcher;
        private readonly Timer _holdTimer;

        private ActionKeys _pendingAction;
        private ActionKeys _heldAction;
        private ActionKeys _activeHoldSpeedAction;

        public PresentationHotKeyService(IAppActionService appActionService, IDispatcher dispatcher)
        {
            _appActionService = appActionService ?? throw new ArgumentNullException(nameof(appActionService));
            _dispatcher = dispatcher ?? throw new ArgumentNullException(nameof(dispatcher));
            _holdTimer = new Timer(OnHoldTimerElapsed, null, Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);
            AddChildDisposable(_holdTimer);

            appActionService.Register(this, PresentationActions);
            AddChildDisposable(Disposable.Create(() => appActionService.Unregister(this, PresentationActions)));
        }
    }
}
