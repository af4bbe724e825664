/*
 * Turns presses on a hardware remote into editor actions and keeps the remote's cut-up list LED in
 * step with editor state. The constructor hooks the remote's button and LED events. It also
 * subscribes to two observables: one refreshes the LED whenever CanAddToDestination changes, and
 * the other switches the service on or off from the CowboyRemoteEnabled option. While the service
 * is disabled, incoming events are ignored and no LED is set. When it is enabled, button presses
 * are mapped to ActionKeys and run on the main-thread scheduler inside a telemetry activity.
 */
using System;
using System.Diagnostics;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Serilog;
using Pelberia.Client;
using Pelberia.Client.CowboyRemote.Interfaces;
using Pelberia.Client.Skia.Services;
using Pelberia.Client.Telemetry;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.Model.Interfaces;
using Pelberia.Editor.Infrastructure.Telemetry;
using Pelberia.Editor.Services;
using Pelberia.Editor.Services.Interfaces;
using ReactiveUI;

namespace Pelberia.Editor.Infrastructure.Services.CowboyRemote;

public class CowboyRemoteService : ServiceWithEvents
{
    private readonly ICowboyRemote _remoteInstance;
    private readonly IMediaControlStateProvider _controlState;
    private readonly IAppActionService _appActionService;
    private readonly ISchedulerProvider _schedulerProvider;
    /// <summary>
    /// SetEnabled writes this flag from the task-pool scheduler, and every event handler reads it.
    /// It stays false until the option stream delivers true.
    /// </summary>
    private bool _isEnabled;

    public CowboyRemoteService(ICowboyRemote remoteInstance, IEventManager eventManager,
        IMediaControlStateProvider controlState, IAppActionService appActionService, ISchedulerProvider schedulerProvider, IOptionsProvider optionsProvider)
        : base(eventManager)
    {
        _remoteInstance = remoteInstance;
        _controlState = controlState;
        _appActionService = appActionService ?? throw new ArgumentNullException(nameof(appActionService));
        _schedulerProvider = schedulerProvider;
        _remoteInstance.ButtonDown += RemoteInstance_ButtonDown;
        _remoteInstance.LEDStateChanged += RemoteInstance_LEDStateChanged;

        // Both subscriptions go into Disposables, so they end with the service. The option stream
        // drops repeated values, so SetEnabled runs only on the first value and on each real
        // change.
        _controlState.WhenAnyValue(x => x.CanAddToDestination)
            .Subscribe(_ => UpdateCutupListLedState())
            .DisposeWith(Disposables);

        (optionsProvider ?? throw new ArgumentNullException(nameof(optionsProvider))).Current
            .WhenAnyValue(x => x.GeneralOptions.CowboyRemoteEnabled)
            .DistinctUntilChanged()
            .ObserveOn(_schedulerProvider.TaskPool)
            .Subscribe(SetEnabled)
            .DisposeWith(Disposables);
    }

    private void RemoteInstance_LEDStateChanged(object sender, CowboyRemoteLEDEventArgs e)
    {
        if (!_isEnabled)
        {
            return;
        }
        
        Log.Information("Cowboy remote button LED changed: {$LedButton} {$LedOldState} -> {$LedNewState}",
            e.LEDButton, e.LEDOldState, e.LEDNewState);
    }

    private void RemoteInstance_ButtonDown(object sender, CowboyRemoteButtonEventArgs e)
    {
        if (!_isEnabled)
        {
            return;
        }
        
        Log.Information("Cowboy remote key press {$Button}", e.Button);

        // Each listed button maps to one action. Any other button yields default, which the check
        // below treats as nothing to do.
        ActionKeys action = e.Button switch
        {
            CowboyRemoteButton.Rewind => ActionKeys.Previous,
            CowboyRemoteButton.FastForward => ActionKeys.Next,
            CowboyRemoteButton.Play => ActionKeys.PlayPreview,
            CowboyRemoteButton.Pause => ActionKeys.Pause,
            CowboyRemoteButton.Stop => ActionKeys.Stop,
            CowboyRemoteButton.Export => ActionKeys.TranscodeSlide,
            CowboyRemoteButton.Cut => ActionKeys.MarkAsCut,
            CowboyRemoteButton.SlowPlay => ActionKeys.Play,
            CowboyRemoteButton.ForwardOne => ActionKeys.AddReferenceFrame,
            CowboyRemoteButton.BackOne => ActionKeys.AddToDestination,
            CowboyRemoteButton.CutupList => ActionKeys.AddSelectedPlaylistItemsToTheDestinations,
            CowboyRemoteButton.PrintOff => ActionKeys.ToggleCowboyRemoteLed,
            _ => default
        };

        if (action == default)
        {
            return;
        }

        // Observable.Start schedules the action right away on the main-thread scheduler, so the
        // remote's event thread does not wait for the action to run.
        Observable
            .Start(() => ExecuteActivity(action, e), _schedulerProvider.MainThread);
    }

    private void SetEnabled(bool isEnabled)
    {
        // The flag is set before the LED refresh below, because that refresh returns early unless
        // the flag is already true.
        _isEnabled = isEnabled;
        
        // Only the wrapper takes an enabled switch, and it creates its underlying device lazily
        // when enabled.
        if (_remoteInstance is CowboyRemoteWrapper wrapper)
        {
            wrapper.SetEnabled(isEnabled);
        }

        // Syncs the LED right after a toggle, because CanAddToDestination changes made while the
        // service was disabled were skipped.
        UpdateCutupListLedState();
    }

    private void UpdateCutupListLedState()
    {
        if (!_isEnabled)
        {
            return;
        }
        
        var ledState = _controlState.CanAddToDestination ? CowboyRemoteLEDState.On : CowboyRemoteLEDState.Off;
        _remoteInstance.SetLEDState(CowboyRemoteButton.CutupList, ledState);
    }

    private void ExecuteActivity(ActionKeys action, CowboyRemoteButtonEventArgs args)
    {
        // The activity may be null, hence the null-conditional calls. The status is set to Ok only
        // when Execute returns; if Execute throws, the using block still ends the activity.
        using (var activity = OpenTelemetryClient.Instance.StartActivity(Keys.Activities.CowboyRemote.ButtonPressed))
        {
            activity?.SetTag(Keys.Properties.Description, args.Button);
            _appActionService.Execute(action, HotKey.None);
            activity?.SetStatus(ActivityStatusCode.Ok);
        }
    }

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);

        // Event unhooking and disposing of the remote happen only on an explicit Dispose call.
        if (!disposing)
        {
            return;
        }

        _remoteInstance.ButtonDown -= RemoteInstance_ButtonDown;
        _remoteInstance.LEDStateChanged -= RemoteInstance_LEDStateChanged;
        _remoteInstance.Dispose();
    }
}
