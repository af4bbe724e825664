using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Baseball.App;
using Pelberia.Baseball.Configuration;
using Pelberia.Baseball.Data.Service;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.Persistance;
using Pelberia.Common;
using Pelberia.Client.Web.Exceptions;

namespace Pelberia.Baseball.Core.Services.ReportNotificationService;

/// <summary>
/// Polls the user's shared reports every 30 seconds while online and publishes how many are not yet
/// known, for the badge.
/// </summary>
public class ReportNotificationService : IReportNotificationService
{
    private const int ReloadIntervalSeconds = 30;
    private readonly Subject<int> _newReportsCountSubject = new Subject<int>();
    private Subject<Unit> _startOrResetTimerSubject;
    private Subject<string[]> _updateKnownReportIdsSubject = new Subject<string[]>();
    private readonly IDataService _dataProvider;
    private readonly IConfigurationProvider _configurationProvider;
    private readonly IApplicationStateProvider _appState;
    private string _currentUserId;
    private string[] _newReportIds;
    private string[] _knownReportsIds;
    private SharedReportNotificationStorage _sharedReportNotificationStorage;
    private CancellationTokenSource _currentLoadTokenSource;
    private IDisposable _disposableUpdateNewSharedReportsCount;
    private bool _isStopped;

    public ReportNotificationService(
        IApplicationStateProvider appState,
        IDataService dataProvider,
        IConfigurationProvider configurationProvider)
    {
        ArgumentNullException.ThrowIfNull(appState);
        ArgumentNullException.ThrowIfNull(dataProvider);
        ArgumentNullException.ThrowIfNull(configurationProvider);

        _dataProvider = dataProvider;
        _configurationProvider = configurationProvider;
        _appState = appState;

        // The user id is set on login and cleared by Cleanup when the online state changes.
        appState.LoggedIn.Subscribe(user => _currentUserId = user.Id);

        appState.Changed.Where(x => x.Reason == ApplicationStateChangeReason.Saved).Subscribe(_ => Save());
        // Runs on every online change, before the online/offline streams below react, so a
        // reconnect starts from a cleared state.
        appState.Changed.Where(x => x.Reason == ApplicationStateChangeReason.OnlineStateChanged).Subscribe(_ => Cleanup());

        // Each switch to online rebuilds the subjects and storage and restarts polling;
        // DistinctUntilChanged prevents a restart on repeated online events.
        appState.Changed.Select(x => x.New.Online)
            .StartWith(appState.Current.Online)
            .DistinctUntilChanged()
            .Where(loggedInOnline => loggedInOnline)
            .SubscribeAsync(async _ => await InitializeAsync(configurationProvider));

        // Set before the offline subscription so loads are blocked from the start when the app
        // begins offline.
        _isStopped = !appState.Current.Online;

        appState.Changed.Select(x => x.New.Online)
            .StartWith(appState.Current.Online)
            .DistinctUntilChanged()
            .Where(loggedInOnline => !loggedInOnline)
            .Subscribe(_ => Stop());
    }

    public IObservable<string[]> KnownReportIdsObservable => _updateKnownReportIdsSubject;

    public IObservable<int> NewReportsCountObservable => _newReportsCountSubject;

    public void UpdateKnownReport(string reportId)
    {
        if (reportId == null) return;

        _knownReportsIds = _knownReportsIds.Union(new[] { reportId })
            .ToArray();

        UpdateNewSharedReportsCount();
    }

    public async Task<IEnumerable<Report>> LoadReportsAsync(
        bool isInBackground = false,
        bool updateBadgeReportsCount = false,
        CancellationToken cancellationToken = default)
    {
        if (string.IsNullOrWhiteSpace(_currentUserId) || _isStopped)
        {
            return Enumerable.Empty<Report>();
        }

        Report[] reports = (await _dataProvider.Reports.LoadUserReports(_currentUserId, cancellationToken))
            .ToArray();

        string[] allReportIds = reports.Where(w => w.IsShared(_currentUserId, _configurationProvider.IsBaseball))
            .Select(s => s.Id)
            .ToArray();

        // Known ids no longer among the shared reports, e.g. known {a,b}, current {b,c} gives {a};
        // these are dropped from the known set.
        string[] newSeenReportsIds = _knownReportsIds.Except(allReportIds)
            .ToArray();

        switch (isInBackground)
        {
            case true:
                _knownReportsIds = _knownReportsIds.Except(newSeenReportsIds)
                    .ToArray();

                break;

            case false:
                if (updateBadgeReportsCount)
                {
                    _updateKnownReportIdsSubject.OnNext(_knownReportsIds);
                }

                // A foreground load with badge update marks every current shared report as known,
                // bringing the count to zero.
                _knownReportsIds = updateBadgeReportsCount
                    ? allReportIds
                    : _knownReportsIds.Except(newSeenReportsIds)
                        .ToArray();

                // A foreground load restarts the 30 second interval so a background poll does not
                // follow right after it.
                _startOrResetTimerSubject.OnNext(Unit.Default);

                break;
        }

        _newReportIds = allReportIds;
        UpdateNewSharedReportsCount();

        return reports;
    }

    public void Dispose()
    {
        // Set before Save and Cleanup so a poll arriving during teardown returns no reports.
        _isStopped = true;
        Save();
        Cleanup();
    }

    private async Task InitializeAsync(IConfigurationProvider configuration)
    {
        _isStopped = false;
        _startOrResetTimerSubject = new Subject<Unit>();
        _updateKnownReportIdsSubject = new Subject<string[]>();
        _knownReportsIds = new string[] { };
        _sharedReportNotificationStorage = new SharedReportNotificationStorage(configuration.SavedReportsNotificationFolder, _currentUserId);

        _currentLoadTokenSource = new CancellationTokenSource();

        LoadKnownReports();

        // Loads once immediately so the badge is filled before the first interval tick.
        await LoadReportsInBackgroundAsync();

        // Switch drops the previous interval each time the subject fires, so only the latest timer
        // polls.
        _disposableUpdateNewSharedReportsCount = _startOrResetTimerSubject
            .Select(_ => Observable.Interval(TimeSpan.FromSeconds(ReloadIntervalSeconds)))
            .Switch()
            .SubscribeAsync(LoadReportsInBackgroundAsync);

        _startOrResetTimerSubject.OnNext(Unit.Default);
    }

    private async Task LoadReportsInBackgroundAsync()
    {
        try
        {
            await LoadReportsAsync(true, cancellationToken: _currentLoadTokenSource.Token);
        }
        catch (WebClientException ex)
        {
            this.LogError(ex, "Loading the shared reports in the background failed");
        }
    }

    private void Save()
    {
        // Only saved while online, since Cleanup on an online change clears the known ids.
        if (_appState.Current.Online)
        {
            _sharedReportNotificationStorage?.Save(_knownReportsIds);
        }
    }

    private void Cleanup()
    {
        _currentUserId = null;
        Stop();
        _sharedReportNotificationStorage = null;
        _knownReportsIds = new string[] { };
        _startOrResetTimerSubject = null;
        _updateKnownReportIdsSubject = null;
    }

    private void Stop()
    {
        _isStopped = true;
        // Publishes zero so the badge is cleared when polling stops.
        _newReportsCountSubject.OnNext(0);
        _currentLoadTokenSource?.Cancel();
        _currentLoadTokenSource = null;

        _disposableUpdateNewSharedReportsCount?.Dispose();
        _disposableUpdateNewSharedReportsCount = null;
    }

    private void LoadKnownReports()
    {
        SharedReportNotificationModel sharedReportNotificationModel = _sharedReportNotificationStorage.Load();

        _knownReportsIds = sharedReportNotificationModel?.SharedReports ?? Array.Empty<string>();
        _newReportIds = _knownReportsIds;
    }

    private void UpdateNewSharedReportsCount()
    {
        // With no known ids every current shared report counts as new.
        int newSharedReportsCount = _knownReportsIds.Any()
            ? _newReportIds.Except(_knownReportsIds)
                .Count()
            : _newReportIds.Count();

        _newReportsCountSubject.OnNext(newSharedReportsCount);
    }
}
