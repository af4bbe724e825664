/*
 * Keeps track of which edits the user wants available offline and drives their download. Edit
 * additions and changes from the data aggregator are checked against the stored offline records.
 * Edits that need work are marked Pending and queued in a scheduled collection, whose action runs
 * the edit-level sync and then records Synced or Failed. Every state change goes through
 * ReportAvailableOfflineState, which writes the local store, pushes the per-edit subject and
 * publishes the states of all stored records. After user data loads, a timer requeues failed
 * edits. Start must be called before any change is handled or any queued item runs.
 */
using Serilog;
using Pelberia.Client;
using Pelberia.Client.Media.Core;
using Pelberia.Data;
using Pelberia.Data.Commands;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Infrastructure.Mvvm;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Services;
using LanvaLix;
using System.Collections.Concurrent;
using ReactiveUI;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Pelberia.Editor.Infrastructure.Interfaces;

namespace Pelberia.Editor.Infrastructure.Services.Media.Local;

public class EditAvailableOfflineService : ServiceWithEvents, IEditAvailableOfflineService
{
    /// <summary>
    /// Keys registered with the notification service; a shown notification carries one of them to
    /// pick which panel its button opens.
    /// </summary>
    private const string NotificationsCustomEdits = "custom_edits";
    private const string NotificationsSourceEdits = "source_edits";

    private readonly IDataAggregator _dataAggregator;
    private readonly IUserContext _userContext;
    private readonly LocalAvailableOfflineInfoStore _localAvailableEditsInfoStore;
    private readonly FetchedEditsInfoStore _fetchedEditsInfoStore;
    private readonly IEditLevelSyncService _editLevelSyncService;
    private readonly IUnseenEditsMarkerService _unseenEditsMarkerService;
    private readonly ISchedulerProvider _schedulerProvider;
    private readonly ISystemNotificationService _systemNotificationService;
    /// <summary>
    /// The retry timer subscription; it is disposed and replaced on each user data load, so only
    /// one timer runs at a time.
    /// </summary>
    private IDisposable _failedSchedule;
    private readonly TimeSpan _syncDelay = TimeSpan.FromSeconds(30);
    private readonly Subject<EditAvailableOfflineState[]> _syncStatusChangedSubject = new();
    /// <summary>
    /// Per-edit state subjects, created on first request or first report and never removed; a reset
    /// edit keeps its subject, holding NotAvailableOffline.
    /// </summary>
    private readonly ConcurrentDictionary<string, BehaviorSubject<EditAvailableOfflineState>> _editIdToAvailableOfflineStateMapping = new();

    /// <summary>
    /// Queue of edit ids whose action is StartSyncProcess, built with the 30 second _syncDelay.
    /// </summary>
    protected internal IScheduledCollection<string> EditsToSyncScheduler;

    public EditAvailableOfflineService(
        IEventManager eventManager,
        IDataAggregator dataAggregator,
        IUserContext userContext,
        LocalAvailableOfflineInfoStore localAvailableEditsInfoStore,
        FetchedEditsInfoStore fetchedEditsInfoStore,
        IEditLevelSyncService editLevelSyncService,
        IUnseenEditsMarkerService unseenEditsMarkerService,
        ISchedulerProvider schedulerProvider,
        ISystemNotificationService systemNotificationService) : base(eventManager)
    {
        _dataAggregator = dataAggregator;
        _userContext = userContext;
        _localAvailableEditsInfoStore = localAvailableEditsInfoStore;
        _fetchedEditsInfoStore = fetchedEditsInfoStore;
        _editLevelSyncService = editLevelSyncService;
        _unseenEditsMarkerService = unseenEditsMarkerService;
        _schedulerProvider = schedulerProvider;
        _systemNotificationService = systemNotificationService;

        // Built here but not started; Start calls its Start.
        EditsToSyncScheduler = new ScheduledCollection<string>(
            action: StartSyncProcess,
            delay: _syncDelay,
            timeProvider: TimeProvider.System
        ).DisposeWith(Disposables);

        // Subscribe to UserDataLoaded event
        Observable.FromEvent(h => _localAvailableEditsInfoStore.UserDataLoaded += h,
                    h => _localAvailableEditsInfoStore.UserDataLoaded -= h)
                .Subscribe(_ => UserDataLoaded())
                .DisposeWith(Disposables);
        // Both button actions ignore their argument and only raise the panel-selection event once
        // the app is initialized.
        _systemNotificationService.RegisterButtonAction(NotificationsCustomEdits,
            (_) => EventsManager.RaiseWhenAppInitialized<SelectMainWindowTopRightPanelEvent, SelectMainWindowTopRightPanelEventArgs>(new SelectMainWindowTopRightPanelEventArgs(SelectMainWindowTopRightPanelEventArgs.MainWindowTopRightPanels.CustomEdits)));
        _systemNotificationService.RegisterButtonAction(NotificationsSourceEdits,
            (_) => EventsManager.RaiseWhenAppInitialized<SelectMainWindowTopRightPanelEvent, SelectMainWindowTopRightPanelEventArgs>(new SelectMainWindowTopRightPanelEventArgs(SelectMainWindowTopRightPanelEventArgs.MainWindowTopRightPanels.SourceEdits)));
    }

    internal void UserDataLoaded()
    {
        // Newly loaded data may hold different states, so observers get the full array again.
        NotifySyncStatusChanged();
        _failedSchedule?.Dispose();
        // First tick after 30 seconds, then every 15 minutes; only the first tick (iteration 0)
        // also requeues Pending records, so edits stored as Pending before the load are retried
        // once.
        _failedSchedule = Observable.Timer(TimeSpan.FromMinutes(0.5), TimeSpan.FromMinutes(15), _schedulerProvider.TaskPool)
            .Subscribe((iteration) => RescheduleFailed(iteration == 0));
        // Also tied to service disposal, in addition to being replaced on the next load.
        _failedSchedule.DisposeWith(Disposables);
    }

    public void Start()
    {
        // Arrangement changes carry added edits or removed ids; plain edit changes only trigger
        // the resync check.
        _dataAggregator.EditArrangementChanges
            .Subscribe(HandleEditArrangementChanged)
            .DisposeWith(Disposables);

        _dataAggregator.EditChanges
            .Subscribe(HandleEditChanged)
            .DisposeWith(Disposables);

        EditsToSyncScheduler.Start();
    }

    internal void RescheduleFailed(bool includePending)
    {
        // Failed records are always picked; Pending ones only when includePending is true.
        var failedEdits = _localAvailableEditsInfoStore
            .GetAvailableOfflineEdits()
            .Where(e => e.State == EditAvailableOfflineState.Failed || (includePending && e.State == EditAvailableOfflineState.Pending))
            .Select(e => e.EditId)
            .ToArray();

        if (failedEdits.Length > 0)
        {
            EditsToSyncScheduler.ScheduleItems(true, failedEdits);
        }
    }

    private void HandleEditArrangementChanged(CustomerEditOperation operation)
    {
        switch (operation.Action)
        {
            // Order matters: received edits are stored as Pending before
            // HandleEditsAvailableOffline reads the store.
            case CustomerEditOperation.OperationState.AddData:
                var editData = operation.Edits.ToArray();
                HandleNewlyReceivedEdits(editData);
                HandleEditsAvailableOffline(editData);
                break;
            case CustomerEditOperation.OperationState.RemoveId:
                // Removed edits lose their offline record and have any running sync cancelled.
                ResetAvailableOffline(operation.EditIds);
                break;
            default:
                break;
        }
    }

    private void HandleEditChanged(CustomerEditState edit)
    {
        HandleEditsAvailableOffline([edit]);
    }

    private void HandleNewlyReceivedEdits(CustomerEditState[] edits)
    {
        // Without the fetched list every edit would look new, so before the store loads nothing is
        // marked, queued or notified here, and those edits are not revisited by this method.
        if (!_fetchedEditsInfoStore.IsLoaded)
        {
            // Skip the handling if the fetched edits store is not yet loaded
            return;
        }

        var fetchedEdits = _fetchedEditsInfoStore.GetFetchedEdits();
        var newEdits = edits
            .Where(e => !fetchedEdits.Contains(e.Data.Id))
            .ToArray();
        if (newEdits.Length == 0)
        {
            // If there are no new edits, there is no need to schedule any work
            return;
        }

        // All new ids are recorded as fetched, the user's own edits included, so none of them
        // counts as new again.
        _fetchedEditsInfoStore.AddFetchedEdits(newEdits.Select(e => e.Data.Id).ToArray());

        var currentUserId = _userContext.Current.UserId;
        // Only edits owned by another user count as shared with the current user.
        var receivedEdits = newEdits
            .Where(e => e.Data.User.Id != currentUserId)
            .ToArray();

        var receivedEditIds = receivedEdits.Select(e => e.Data.Id).ToArray();

        if (receivedEditIds.Any())
        {
            Log.Information("EditAvailableOfflineService: Synchronizing {Count} edits sent to me", receivedEditIds.Length);

            _unseenEditsMarkerService.MarkAsUnseen(receivedEditIds);
            receivedEditIds.ForEach(editId => { ReportAvailableOfflineState(editId, EditAvailableOfflineState.Pending); });
            EditsToSyncScheduler.ScheduleItems(true, receivedEditIds);

            // One notification per batch. For example, three received edits give a single
            // notification whose panel key and id come from the first edit.
            _systemNotificationService.Show(
                "New edit received",
                "A new edit has been shared with you.",
                "View Details",
                receivedEdits[0].Data.EditType == LanvaLix.Editor.EditType.Custom? NotificationsCustomEdits: NotificationsSourceEdits,
                receivedEditIds[0]);
        }
    }

    private void HandleEditsAvailableOffline(CustomerEditState[] edits)
    {
        // Keyed by edit id for lookup; ToDictionary throws if the store holds the same EditId
        // twice.
        var availableOffline = _localAvailableEditsInfoStore.GetAvailableOfflineEdits().ToDictionary(x => x.EditId, x => x);

        // Only edits that already have an offline record can pass CheckIfNeedsSync, so this
        // resyncs edits already kept offline and adds none.
        var needsSync = edits.Where(e => CheckIfNeedsSync(availableOffline.GetValueOrDefault(e.Data.Id), e)).ToArray();
        if (needsSync.Length == 0)
        {
            // If there are no edits that need syncing, there is no need to schedule any work
            return;
        }

        needsSync.ForEach(e =>
        {
            var id = e.Data.Id;
            var info = availableOffline.GetValueOrDefault(id);
            if (info == null)
            {
                ReportAvailableOfflineState(id, EditAvailableOfflineState.Pending);
            }
            else
            {
                // Carries the previous media patterns over while the edit waits, so
                // GetAvailableOfflineMediaPatterns still lists them; the last sync time is
                // cleared.
                ReportAvailableOfflineState(id, EditAvailableOfflineState.Pending, mediaPattern: info.MediaPatterns);
            }
        });

        EditsToSyncScheduler.ScheduleItems(false, needsSync.Select(x => x.Data.Id).ToArray());
    }

    /// <summary>
    /// Runs for each dequeued id. It waits for the sync service to report a finished result; null
    /// and unfinished results are skipped.
    /// </summary>
    protected internal async Task StartSyncProcess(string editId)
    {
        await _editLevelSyncService.ScheduleEditSyncProcess(editId);
        // FirstAsync throws if the result stream completes without a finished value.
        var syncResult = await _editLevelSyncService.GetEditSyncResultObservable(editId).FirstAsync(x => x?.HasFinished ?? false);
        var availableOffline = _localAvailableEditsInfoStore.GetAvailableOfflineEdits().FirstOrDefault(e => e.EditId == editId);
        // Continues only when a record still exists and is not NotAvailableOffline, so an edit
        // reset during its sync is not brought back.
        if (availableOffline is not { State: not EditAvailableOfflineState.NotAvailableOffline })
        {
            return;
        }

        if (syncResult.HasFailed)
        {
            ReportAvailableOfflineState(editId, EditAvailableOfflineState.Failed, syncResult.MediaPatterns);
        }
        else
        {
            // Stored in UTC; CheckIfNeedsSync later compares it with the edit's Updated time.
            ReportAvailableOfflineState(editId, EditAvailableOfflineState.Synced, syncResult.MediaPatterns, DateTime.UtcNow);
        }
    }


    /// <summary>
    /// Rules: no record or NotAvailableOffline gives false. Synced with a time gives true only if
    /// the edit changed after it, e.g. synced 10:00 and updated 10:05 gives true. Pending, Failed
    /// or Synced without a time give true.
    /// </summary>
    private static bool CheckIfNeedsSync(EditAvailableOfflineInfo availableOfflineInfo, CustomerEditState e)
    {
        if (availableOfflineInfo == null)
        {
            return false;
        }

        if (availableOfflineInfo.State == EditAvailableOfflineState.NotAvailableOffline)
        {
            return false;
        }

        if (availableOfflineInfo.LastSyncDateTime != null && availableOfflineInfo.State == EditAvailableOfflineState.Synced)
        {
            return availableOfflineInfo.LastSyncDateTime.Value < e.Data.Updated;
        }

        return true;
    }

    public async Task SetAvailableOffline(string[] editIds)
    {
        // Runs first; if it throws, nothing is queued or marked Pending.
        await _editLevelSyncService.FetchEditsAndClips(editIds);

        // Schedule the edits to download
        EditsToSyncScheduler.ScheduleItems(true, editIds);

        // Mark all the edits as pending for sync
        editIds.ForEach(editId => { ReportAvailableOfflineState(editId, EditAvailableOfflineState.Pending); });
    }

    public void ResetAvailableOffline(string[] editIds)
    {
        // Unscheduling first keeps queued ids from starting; a sync already running is cancelled,
        // and its result is discarded by the record check in StartSyncProcess.
        EditsToSyncScheduler.UnscheduleItems(editIds);
        editIds.ForEach(editId =>
        {
            ReportAvailableOfflineState(editId, EditAvailableOfflineState.NotAvailableOffline);
            _editLevelSyncService.CancelEditSyncProcess(editId);
        });
    }

    public EditAvailableOfflineState GetEditAvailableOfflineState(string editId)
    {
        // A subject holds the latest reported state; otherwise the store is read, and unknown ids
        // give NotAvailableOffline without creating a subject.
        if (_editIdToAvailableOfflineStateMapping.TryGetValue(editId, out var status))
        {
            return status.Value;
        }

        var editInfo = _localAvailableEditsInfoStore.GetAvailableOfflineEdits().FirstOrDefault(e => e.EditId == editId);
        return editInfo?.State ?? EditAvailableOfflineState.NotAvailableOffline;
    }

    /// <summary>
    /// The BehaviorSubject replays the current state to each new subscriber; on first request it is
    /// seeded from the store.
    /// </summary>
    public IObservable<EditAvailableOfflineState> GetEditAvailableOfflineStateObservable(string editId) =>
        _editIdToAvailableOfflineStateMapping.GetOrAdd(editId, (id) =>
        {
            var editInfo = _localAvailableEditsInfoStore.GetAvailableOfflineEdits().FirstOrDefault(e => e.EditId == id);
            return new BehaviorSubject<EditAvailableOfflineState>(editInfo?.State ?? EditAvailableOfflineState.NotAvailableOffline);
        });

    /// <summary>
    /// Each emission lists the states of all stored records, not just the changed one, and carries
    /// no edit ids.
    /// </summary>
    public IObservable<EditAvailableOfflineState[]> EditAvailableOfflineStateChangedObservable => _syncStatusChangedSubject.AsObservable();


    public string[] GetAvailableOfflineMediaPatterns()
    {
        // Flattens the patterns of all records that are not NotAvailableOffline and have patterns.
        return _localAvailableEditsInfoStore.GetAvailableOfflineEdits().Where(e => e.State != EditAvailableOfflineState.NotAvailableOffline && e.MediaPatterns != null).SelectMany(e => e.MediaPatterns).ToArray();
    }

    private void ReportAvailableOfflineState(string editId, EditAvailableOfflineState availableOffline, string[] mediaPattern = null, DateTime? lastSyncDateTime = null)
    {
        // NotAvailableOffline is stored as the absence of a record.
        if (availableOffline == EditAvailableOfflineState.NotAvailableOffline)
        {
            _localAvailableEditsInfoStore.RemoveAvailableOfflineEdits([editId]);
        }
        else
        {
            // The upsert replaces the whole record, so an omitted pattern list or sync time
            // becomes null.
            _localAvailableEditsInfoStore.UpsertAvailableOfflineEdits([
                new EditAvailableOfflineInfo
                {
                    EditId = editId,
                    State = availableOffline,
                    MediaPatterns = mediaPattern,
                    LastSyncDateTime = lastSyncDateTime
                }
            ]);
        }

        // Creates a subject if none exists, seeded with NotAvailableOffline, then moves it to the
        // new state right away.
        _editIdToAvailableOfflineStateMapping.GetOrAdd(editId, _ => new BehaviorSubject<EditAvailableOfflineState>(EditAvailableOfflineState.NotAvailableOffline))
            .OnNext(availableOffline);
        NotifySyncStatusChanged();
    }

    private void NotifySyncStatusChanged()
    {
        // Read back from the store after the write above, so it includes this change.
        _syncStatusChangedSubject.OnNext(_localAvailableEditsInfoStore.GetAvailableOfflineEdits().Select(x => x.State).ToArray());
    }
}
