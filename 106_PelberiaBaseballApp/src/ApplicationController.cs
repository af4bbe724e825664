/*
 * Keeps the app's online/offline mode in step with a JSON state file in the offline-state folder.
 * A file watcher, armed only while a user is set, feeds an Rx pipeline that rereads the file on
 * each change, turns its mode into an offline flag and, when that differs from the current state,
 * runs the switch on the UI thread. A switch publishes a "switching" state, reconfigures the data
 * provider, then publishes the final state.
 */
using System.IO;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using ReactiveUI;
using Pelberia.Baseball.Data;
using Pelberia.Baseball.Data.Offline;
using Pelberia.Baseball.Data.Provider;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Security;
using Pelberia.Common;
using Pelberia.Infrastructure.Telemetry;

namespace Pelberia.Baseball.App;

public sealed class ApplicationController : ApplicationControllerBase, IApplicationController
{
    /// <summary>
    /// The filter limits events to this one file name; Path is only set in ConfigureDataProvider,
    /// so nothing is raised before a user is configured.
    /// </summary>
    private readonly FileSystemWatcher _modeChangedWatcher = new FileSystemWatcher { Filter = "App.Offline.json" };

    public ApplicationController(
        Lazy<IBaseballDataProvider> dataProvider,
        IBaseballAuthenticationService bbAuthService,
        IOfflineConfiguration offlineConfig)
        : base(dataProvider, new Lazy<IBaseballAuthenticationService>(() => bbAuthService), offlineConfig)
    {
        _modeChangedWatcher.DisposeWith(_disposables);
        // The subscription is made up front and stays idle until the watcher is enabled; both are
        // released with the controller's disposables.
        ListenForOfflineStateFileChanges().DisposeWith(_disposables);
    }

    protected override async Task ConfigureDataProvider(User? user, bool offline, bool accessTokenExpired = false)
    {
        if (user is null)
        {
            // Events stop when no user is set; the pipeline also drops any event arriving while
            // State has no user.
            _modeChangedWatcher.EnableRaisingEvents = false;
        }

        await base.ConfigureDataProvider(user, offline);

        if (user is not null)
        {
            // The folder is created first because FileSystemWatcher rejects a Path that does not
            // exist.
            Directory.CreateDirectory(_offlineConfig.AppOfflineStateFolder);
            _modeChangedWatcher.Path = _offlineConfig.AppOfflineStateFolder;
            _modeChangedWatcher.EnableRaisingEvents = true;
        }
    }

    private IDisposable ListenForOfflineStateFileChanges()
    {
        // Both Concat steps run one async task at a time, in event order. A file that yields no
        // mode maps to null and is filtered out. DistinctUntilChanged drops repeats of one value,
        // so a save that raises several Changed events switches at most once.
        return Observable.FromEventPattern<FileSystemEventHandler, FileSystemEventArgs>(
                handler => _modeChangedWatcher.Changed += handler,
                handler => _modeChangedWatcher.Changed -= handler)
            .Where(_ => State.Current.User is not null)
            .Select(_ => Observable.FromAsync(cancellation =>
                OfflineSessionState.TryReadOfflineSessionState(_offlineConfig.AppOfflineStateFolder, 10, cancellation)))
            .Concat()
            .Select(f => f?.Mode.ToOffline())
            .DistinctUntilChanged()
            .Where(offline => offline.HasValue && offline.Value != State.Current.Offline)
            .ObserveOnUI()
            .Select(offline => Observable.FromAsync(() => ChangeOfflineMode(offline.GetValueOrDefault()), RxApp.MainThreadScheduler))
            .Concat()
            .ReportErrorAndRetry()
            .Subscribe();
    }

    private async Task SwitchToOffline()
    {
        // This guard turns a request for the mode already in effect into a no-op.
        if (State.Current.User is null || State.Current.Offline)
        {
            return;
        }

        NextAppOfflineState(offline: false, switchingToOffline: true,
            reason: ApplicationStateChangeReason.SwitchingToOffline);
        await ConfigureDataProvider(State.Current.User, true);
        NextAppOfflineState(offline: true,
            reason: ApplicationStateChangeReason.SwitchedToOffline);
    }

    private async Task SwitchToCloud()
    {
        if (State.Current.User is null || State.Current.Online)
        {
            return;
        }

        NextAppOfflineState(offline: true, switchingToCloud: true,
            reason: ApplicationStateChangeReason.SwitchingToCloud);

        User user;
        try
        {
            // Going online requires a fresh sign-in; any failure reports SwitchToCloudFailed and leaves
            // the client offline over the signed-in user's data (a sign-in under another account
            // has made that account's profile current).
            user = await LogInToGoOnline();
        }
        catch
        {
            await ConfigureDataProvider(State.Current.User, true);
            NextAppOfflineState(offline: true,
                reason: ApplicationStateChangeReason.SwitchToCloudFailed);
            return;
        }

        // The provider is configured for the user returned by the new sign-in, not the previous
        // State user.
        await ConfigureDataProvider(user, false);
        TelemetryAuthEvents.TrackLogin();
        NextAppOfflineState(offline: false,
            reason: ApplicationStateChangeReason.SwitchedToCloud);
    }

    private async Task ChangeOfflineMode(bool offline)
    {
        if (offline)
        {
            await SwitchToOffline();
        }
        else
        {
            await SwitchToCloud();
        }
    }
}
