using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Interfaces.Services;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Model.Extensions;
using Pelberia.Editor.Services;
using LanvaLix.Editor;

namespace Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Services.LiveCapture;

/// <summary>
/// Remembers which edits opened with assets and panes so captures can be checked or stopped when an
/// edit or pane closes.
/// </summary>
public sealed class LiveCaptureMonitoringService : ServiceWithEvents, ILiveCaptureMonitoringService
{
    private readonly ILiveCaptureService _liveCaptureCommunication;
    private readonly ILiveCaptureStateService _liveCaptureState;
    /// <summary>
    /// Keyed by edit ID; guarded by its own lock, while each entry's asset and placement sets use
    /// their own locks.
    /// </summary>
    private readonly Dictionary<string, EditInformation> _openedLiveCaptureEdits = new Dictionary<string, EditInformation>();

    public LiveCaptureMonitoringService(
        IEventManager eventsManager,
        ILiveCaptureService liveCaptureCommunication,
        ILiveCaptureStateService liveCaptureState) : base(eventsManager)
    {
        _liveCaptureCommunication = liveCaptureCommunication ?? throw new ArgumentNullException(nameof(liveCaptureCommunication));
        _liveCaptureState = liveCaptureState ?? throw new ArgumentNullException(nameof(liveCaptureState));

        Subscribe<NewEditCreatedEvent, EditPanelDataEventArgs>(OnNewEditCreated, ThreadOption.BackgroundThread);
        Subscribe<OpenEditEvent, OpenEditEventArgs>(OnOpenEditEvent, ThreadOption.BackgroundThread);
        Subscribe<EditViewChangedEvent, EditViewChangedEventArgs>(OnEditViewChanged, ThreadOption.BackgroundThread);
        Subscribe<AppendMediaToEditEvent, AppendMediaToEditEventArgs>(OnAppendMediaToEditEvent, ThreadOption.BackgroundThread);
    }

    /// <summary>
    /// Gets a value indicating whether a live capture session is currently running.
    /// </summary>
    /// <remarks>Use this property to determine if the application is actively performing a live capture operation.
    /// The value reflects the real-time state and may change as the capture session starts or ends.</remarks>
    public bool IsLiveCaptureRunning => _liveCaptureState.IsLiveCaptureRunning;

    /// <summary>
    /// Creates the entry on first sight of an edit, then records the asset and pane placement if
    /// given; empty edit IDs are ignored.
    /// </summary>
    private void AddEditInfo(string editId, string assetId = null, PanelPlacement? placement = default)
    {
        if (string.IsNullOrEmpty(editId))
            return;

        EditInformation editInformation;

        lock (_openedLiveCaptureEdits)
        {
            // The lookup and insert share one lock so concurrent background events for the same
            // edit create only one entry.
            if (!_openedLiveCaptureEdits.TryGetValue(editId, out editInformation))
            {
                editInformation = new EditInformation();
                _openedLiveCaptureEdits.Add(editId, editInformation);
            }
        }

        if (!string.IsNullOrEmpty(assetId))
        {
            // Sets are locked separately because handlers run on background threads; the HashSet
            // makes repeated assets or placements harmless.
            lock (editInformation.Assets)
            {
                editInformation.Assets.Add(assetId);
            }
        }

        if (placement != null)
        {
            lock (editInformation.Placements)
            {
                editInformation.Placements.Add(placement.Value);
            }
        }
    }

    private void OnNewEditCreated(EditPanelDataEventArgs args)
    {
        AddEditInfo(args.EditId, args.AssetId, null);
    }

    private void OnOpenEditEvent(OpenEditEventArgs args)
    {
        if (args.EditRef is EditAppendAssetReference appendAssetReference)
            AddEditInfo(appendAssetReference.EditId, appendAssetReference.AssetId, null);
    }

    private void OnAppendMediaToEditEvent(AppendMediaToEditEventArgs args)
    {
        AddEditInfo(args.EditId, args.AssetId, null);
    }

    private void OnEditViewChanged(EditViewChangedEventArgs args)
    {
        // Unload events remove the closed placement so only open panes stay recorded.
        if (args.IsUnloaded)
        {
            PanelPlacement? placement = args.Placement;
            if (string.IsNullOrEmpty(args.EditId) || placement == null)
                return;

            EditInformation editInformation;

            lock (_openedLiveCaptureEdits)
            {
                if (!_openedLiveCaptureEdits.TryGetValue(args.EditId, out editInformation))
                    return;
            }

            lock (editInformation.Placements)
                editInformation.Placements.Remove(placement.Value);

            return;
        }

        AddEditInfo(args.EditId, null, args.Placement);
    }

    /// <summary>
    /// Forgets the edit first, then stops only those of its assets that are currently running; a
    /// null edit or ID completes immediately.
    /// </summary>
    public Task StopRunningLiveCaptures(CustomerEdit edit)
    {
        if (edit?.Id == null)
            return Task.CompletedTask;

        lock (_openedLiveCaptureEdits)
            _openedLiveCaptureEdits.Remove(edit.Id);

        return StopLiveCaptures(edit.GetAssets().Select(a => a.AssetID));
    }

    private Task StopLiveCaptures(IEnumerable<string> assetIds)
    {
        // Filters on the state service's cached running list, so assets not running at that moment
        // are skipped rather than stopped.
        var stopTasks = assetIds.Where(_liveCaptureState.CheckIsLiveCaptureRunning)
            .Select(_liveCaptureCommunication.StopLiveCapture);

        return Task.WhenAll(stopTasks.ToArray());
    }

    /// <summary>
    /// Determines whether a live capture is currently running for the specified edit.
    /// </summary>
    /// <param name="editId">The unique identifier of the edit to check for an active live capture. Cannot be <see langword="null"/>.</param>
    /// <returns>
    /// <see langword="true"/> if a live capture is running for the specified edit; otherwise, <see langword="false"/>.
    /// </returns>
    public bool CheckIsLiveCaptureRunning(string editId)
    {
        if (editId == null)
            return false;

        EditInformation editInformation;

        lock (_openedLiveCaptureEdits)
        {
            if (!_openedLiveCaptureEdits.TryGetValue(editId, out editInformation))
                return false;
        }

        // True only if one of the edit's recorded assets is in the current running list.
        lock (editInformation.Assets)
            return editInformation.Assets.Any(_liveCaptureState.CheckIsLiveCaptureRunning);
    }

    /// <summary>
    /// Determines whether the specified edit pane placement is the last active edit pane for the given edit.
    /// </summary>
    /// <param name="editId">The unique identifier of the edit to check. Cannot be <see langword="null"/>.</param>
    /// <param name="placement">The placement of the edit pane to evaluate.</param>
    /// <returns>
    /// <see langword="true"/> if the specified placement is the only active edit pane for the edit; otherwise, <see langword="false"/>.
    /// </returns>
	public bool IsLastActiveEditPane(string editId, PanelPlacement placement)
    {
        if (editId == null)
            return false;

        EditInformation editInformation;

        lock (_openedLiveCaptureEdits)
        {
            if (!_openedLiveCaptureEdits.TryGetValue(editId, out editInformation))
                return false;
        }

        // True only when exactly one placement is recorded and it is the given one, e.g. {Left}
        // with Left is true, {Left, Right} is false.
        lock (editInformation.Placements)
            return editInformation.Placements.Count == 1 && editInformation.Placements.Contains(placement);
    }

    /// <summary>
    /// Stops all live captures that are currently tracked by the service and clears the list of monitored edit sessions.
    /// </summary>
    /// <returns>A task that represents the asynchronous operation of stopping all running live captures.</returns>
    public Task StopAllRunningLiveCaptures()
    {
        string[] assetIds;

        // Asset IDs are copied and the map cleared under one lock so edits added later are not
        // lost or stopped twice.
        lock (_openedLiveCaptureEdits)
        {
            assetIds = _openedLiveCaptureEdits.Values.SelectMany(i =>
            {
                lock (i.Assets)
                    return i.Assets.ToArray();
            }).ToArray();

            _openedLiveCaptureEdits.Clear();
        }

        return StopLiveCaptures(assetIds);
    }

    private sealed class EditInformation
    {
        internal ICollection<PanelPlacement> Placements { get; } = new HashSet<PanelPlacement>();
        internal ICollection<string> Assets { get; } = new HashSet<string>();
    }
}
