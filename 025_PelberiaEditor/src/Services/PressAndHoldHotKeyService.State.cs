using System.Reactive.Disposables;
using Pelberia.Editor.Model.Interfaces;
using Pelberia.Editor.Services.Interfaces;

namespace Pelberia.Editor.Services
{
    /// <summary>
    /// The service's state: the coordinator over the press and hold profiles. The service takes
    /// the profiles' trigger actions from the app action service for as long as it lives.
    /// </summary>
    public sealed partial class PressAndHoldHotKeyService
    {
        private readonly PressAndHoldHotKeyCoordinator _coordinator;

        public PressAndHoldHotKeyService(
            IAppActionService appActionService,
            TimeProvider timeProvider,
            IDispatcher dispatcher,
            ISessionPlaybackRateToggle sessionPlaybackRateToggle)
        {
            var profiles = BuildProfiles(sessionPlaybackRateToggle);
            _coordinator = new PressAndHoldHotKeyCoordinator(appActionService, timeProvider, dispatcher, profiles);

            var triggers = profiles.Keys.ToList();
            appActionService.Register(this, triggers);
            AddChildDisposable(Disposable.Create(() => appActionService.Unregister(this, triggers)));
        }
    }
}
