/*
 * Saves a transient edit with its clips, routes share requests addressed to this panel, and keeps
 * high-priority media sync jobs in step with playback. DoSaveEdit creates the edit first so its
 * new id can be stamped on each clip before captured events, clips and text overlays are saved,
 * then announces the id change through the event manager. The share handler checks the panel
 * descriptor and permissions, and shows a warning when the edit has no id yet. Priority sync jobs
 * are swapped under _prioritySyncJobsLock on background tasks: the previous set is cancelled
 * before the new one is scheduled. Copy requests and text overlay loading and unloading are
 * published as events rather than handled here.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Pelberia.Data;
using Pelberia.Data.Utils;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Infrastructure.Mvvm;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Model.Tagging;
using Pelberia.Editor.Model.TextOverlay;
using Pelberia.Editor.Mvvm;
using Pelberia.Editor.Services;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Model;
using Pelberia.Editor.ViewModel.Panels.Timeline;
using Pelberia.Editor.ViewModel.Resources;
using Pelberia.Editor.ViewModel.Services.Export;
using Pelberia.Editor.ViewModel.Services.TempEditAutoSaving;
using LanvaLix;
using LanvaLix.Editor;
using LanvaLix.Tagging;
using Pelberia.Client.Media;
using Pelberia.Client.Media.Sync;
using EventManagerExtensions = Pelberia.Editor.Infrastructure.Events.EventManagerExtensions;

#endregion

namespace Pelberia.Editor.ViewModel.Panels;

public abstract partial class ContentPanelBaseViewModel : EditDataPanelBaseViewModel<CustomerClipRowBaseViewModel>, IEditViewSearchPanelViewModel, ISearchPanelFilterHost, IComponentWithParentDialog
{
    #region Properties

    /// <summary>
    /// Pushes a new TextOverlayState built from the clip's overlay data into the aggregator's text
    /// overlay store.
    /// </summary>
    private void OnTextOverlayModelChanged(CustomerClipState clip)
    {
        DataAggregator.TextOverlays.Update(new TextOverlayState(clip.Data.TextOverlay));
    }

    protected virtual bool CanSaveEdit()
    {
        // True only for an edit with no Id yet while a connection is reported, so it turns false
        // once DoSaveEdit has created the edit.
        return Edit != null && Edit.Data.Id == null && Offline.IsConnected;
    }

    public virtual async Task DoSaveEdit()
    {
        Edit.Data.User = User.Current.ToRefModel();

        // An edit without a sport falls back to the current user's default sport.
        if (Edit.Data.Sport == null)
        {
            Edit.Data.Sport = new DocumentRef(User.Current.DefaultSport.Id);
        }


        // Read before Create, because Create gives Edit.Data.Id its value; this transient id is
        // published later as PreviousEditId.
        var prevEditId = Edit.TransientId.ToString();
#pragma warning disable CA1506
        // Must finish before the clips are built, since each clip's Edit reference is taken from
        // Edit.Data.Id.
        await DataAggregator.Edits.Create(Edit).ConfigureAwait(false);

        PlaylistType.SetPersisted();

        // Tap rewrites each clip model to point at the saved edit; ToArray runs it once so the
        // same models feed every following save.
        var clips = Items
            .Select(r => r.GetModel())
            .Tap(c => c.Data.CustomerClip.Edit = new DocumentRef(Edit.Data.Id))
            .ToArray();

        // Passes both the transient id and the new persisted id to the auto-saved edit registry.
        _autoSavedEditRegistry.SavingIdCheckPoint(Edit.TransientId, Edit.Data.Id);

        // The three saves are awaited one after another, so an exception in one skips the later
        // saves and the notifications below.
        await SaveClonedLocalCaptureEvents(clips).ConfigureAwait(false);

        await DataAggregator.Clips.Create(clips).ConfigureAwait(false);

        await SaveClipsOverlay(clips).ConfigureAwait(false);

        _canUpdateClipCount = true;

        EventManager.GetEvent<StatusInfoEvent>().Publish(new StatusInfoEventArgs
        {
            InfoMessage     = "'" + Edit.Data.Title + "' successfully saved",
            DetailedMessage = "'" + Edit.Data.Title + "' saved with id:" + Edit.Data.Id,
        });

        InitBulkTextOverlaySelection();

        // EditType is read with .Value, so an edit without a type throws here, after the data has
        // already been saved.
        EventManager.GetEvent<NewEditCreatedEvent>().Publish(
            new EditPanelDataEventArgs(Edit.Data.EditType!.Value)
            {
                EditId     = Edit.Data.Id,
                Panel      = GetDescriptor(),
            });
        EventManager.GetEvent<EditViewChangedEvent>().Publish(new EditIdChangedEventArgs(Placement, Edit.Data.EditType!.Value)
        {
            PreviousEditId = prevEditId,
            EditId         = Edit.Data.Id,
            PlaylistType = PlaylistType
        });
#pragma warning restore CA1506
        // The awaits above use ConfigureAwait(false) and may finish off the UI thread, so command
        // and property refreshes go through the dispatcher.
        Dispatcher.BeginInvoke(() =>
        {
            this.InvalidateCommand(CreateCustomerEditCommand);
            this.RaisePropertyChanged(nameof(CanColumnTextOverlay));
        });
    }

    protected void WarnAboutTransientEdit()
    {
        // A persisted edit needs no warning; a null Edit or one with an empty id falls through to
        // the message.
        if (!string.IsNullOrEmpty(Edit?.Data.Id))
        {
            return;
        }

        Dispatcher.BeginInvoke(() =>
        {
            // Full-game playlists get their own wording of the unsaved-edit message.
            var message = PlaylistType.OpeningModes.HasFlag(PlaylistOpeningModes.FullGame)
                ? Strings.EmailShareCustomTransientFullGameEditMessage
                : Strings.EmailShareCustomTransientEditMessage;

            DialogService.MessageBox(Strings.InformationTitle, message);
        });
    }

    protected void ShareViaEmail()
    {
        // An edit with no rows is not sent; the warning uses "{Untitled}" when the title is empty.
        if (!Items.Any())
        {
            var title = string.IsNullOrEmpty(Edit.Data.Title) ? "{Untitled}" : Edit.Data.Title;
            DialogService.MessageBox(Strings.WarningTitle, "Edit (" + title + ") is empty and cannot be sent.");
            return;
        }

        EventManager.GetEvent<ShareContentEvent>().Publish(
            new ShareContentViaEmailEventArgs().AddEdit(Edit.Data.Id, Edit.Data.Title)
         );
    }

    protected void ShareViaSynergy()
    {
        // Unlike email sharing, no empty check is made here.
        EventManager.GetEvent<ShareContentEvent>().Publish(
            new ShareContentViaSynergyEventArgs().AddEdit(Edit.Data.Id, Edit.Data.Title)
        );
    }


    public bool HasExportEditsPermission => ScopeAccess.SendToLocalMachine;

    protected internal IPlaylistRowFactory RowFactory { get; private set; }

    /// <summary>
    /// Local export goes through the export dialog: Publish checks the edit and raises the
    /// ExportEditEvent with this panel's clips, view and export collector.
    /// </summary>
    protected Task ShareViaLocalExport(ShareEditRequestEventArgs args) => Publish(args);

    protected static IDictionary<string, string> GetConfigurationDataFromClips(IEnumerable<CustomerClipState> clips)
    {
        // Only the first clip holding any event data is used; a null Data or CustomerClip is
        // skipped by the null-conditional chain.
        var clipWithData = clips.FirstOrDefault(clip => clip.Data?.CustomerClip?.EventData?.Count > 0);

        if (clipWithData == null)
        {
            // No clip with event data gives an empty dictionary, never null.
            return new Dictionary<string, string>();
        }

        // Keeps only keys listed in PlayListOptions.DataKeys and turns values into strings; e.g.
        // first data {A:1, B:2} with only A listed gives {A:"1"}.
        return clipWithData.Data.CustomerClip.EventData
            .Where(kvp => global::Pelberia.Editor.Model.Constants.PlayListOptions.DataKeys.Contains(kvp.Key))
            .ToDictionary(x => x.Key, x => x.Value.ToString());
    }

    /// <summary>
    /// Subclasses can override to supply a different collector for the export event.
    /// </summary>
    protected virtual IExportCollector GetExportCollector() => new GenericEditExportCollector(this);

    #endregion

    public override void Activate()
    {
        base.Activate();
        // Activation re-announces this panel as active together with whether it has a selection.
        RaiseActivePanelChangedEvent(HasSelection);
    }

    protected override void OnPlaybackPanelChanged(bool isPlaybackPanel)
    {
        base.OnPlaybackPanelChanged(isPlaybackPanel);

        // cache current player state if ever playlist/edit becomes playback
        RefreshPlayingClipIndication(PlayerState.IsPlaying);

        // The playing indication above is refreshed on every call; sync jobs change only when the
        // playback flag actually flips.
        if (_isPlaybackPanel == isPlaybackPanel)
        {
            return;
        }

        _isPlaybackPanel = isPlaybackPanel;

        if (isPlaybackPanel)
        {
            SchedulePrioritySyncJobs();
        }
        else
        {
            CancelScheduledPrioritySyncJobs();
        }
    }

    protected async Task RefreshCurrentPlayingClipIndication()
    {
        // Takes the first value the current-item observable yields and applies its content and
        // playing state.
        var currentItem = await MediaPlayerCurrentItem.MediaPlayerContent.FirstOrDefaultAsync();
        ApplyCurrentPlayingClipIndication(currentItem);
    }

    private void ApplyCurrentPlayingClipIndication(MediaPlayerCurrentItem currentItem)
    {
        CurrentPlaybackContent = currentItem.Content;
        RefreshPlayingClipIndication(currentItem.IsPlaying);
    }


    private void SchedulePrioritySyncJobs()
    {
        // Sync requests are built from a snapshot of the items on the calling thread, each marked
        // High priority.
        var priorityJobs = Items.SafeToArray(3)
            .Select(CreateMediaSyncRequest)
            .Tap(j => j.Priority = SyncJobPriority.High)
            .ToArray();

        Task.Run(() =>
        {
            // A panel disposed before the task runs schedules nothing.
            if (_disposed)
            {
                return;
            }

            // Cancel and schedule share this lock, so a cancel cannot interleave between recording
            // the new ids and scheduling them.
            lock (_prioritySyncJobsLock)
            {
                SyncJobsRegistry.CancelSyncJobs(_prioritySyncJobs, false);

                // The ids are kept so the next schedule or cancel call can withdraw exactly this
                // set.
                _prioritySyncJobs = priorityJobs.Select(x => x.SyncId).ToArray();
                SyncJobsRegistry.ScheduleSyncJobs(priorityJobs);
            }
        });
    }

    private void CancelScheduledPrioritySyncJobs()
    {
        Task.Run(() =>
        {
            lock (_prioritySyncJobsLock)
            {
                SyncJobsRegistry.CancelSyncJobs(_prioritySyncJobs, false);
                // Reset to empty so a later schedule does not cancel these jobs again.
                _prioritySyncJobs = [];
            }
        });
    }

    protected override void OnSelectedItemsChanged()
    {
        // While suppressed, selection changes raise no active-panel event.
        if (SuppressActivePanelChangedEvent.IsSuppressed)
        {
            return;
        }

        // Only the playback panel or the active panel announces its selection state.
        if (IsPlaybackPanel || IsActivePanel)
        {
            RaiseActivePanelChangedEvent(HasSelection);
        }
    }

    protected virtual void OnCanEditChanged()
    {
        // Refreshes properties and commands whose availability follows the edit permission.
        this.RaisePropertyChanged(nameof(CanEdit), nameof(CanUseTitleSlides), nameof(CanUseGroupSlides),
            nameof(IsLoading));

        this.InvalidateCommands(AddGroupTitleSlideCommand, AddGroupSlideFromFileCommand, AddTitleSlideCommand,
            AddTitleSlideFromFileCommand, ExportEditCommand);
    }

    protected internal ClipsSelectionData<IMediaContent> CreateSelectionData(IEnumerable<CustomerClipRowBaseViewModel> items)
        => CreateSelectionData<IMediaContent>(items);

    protected virtual ClipsSelectionData<TData> CreateSelectionData<TData>(IEnumerable<CustomerClipRowBaseViewModel> items)
    {
        // hasGroup looks at every item, while the selection itself keeps only items that are
        // TData.
        var hasGroup = items.Any(clip => clip.IsGroup);
        return new ClipsSelectionData<TData>(items.OfType<TData>().ToArray(), GetDescriptor(), hasGroup, GetSelectionClipsPerTag<TData>(), GetSelectionRows());
    }

    /// <summary>
    /// The base panel groups nothing by tag and returns null; subclasses override to supply groups.
    /// </summary>
    protected virtual IDictionary<EventTag, TData[]> GetSelectionClipsPerTag<TData>()
    {
        return null;
    }

    protected virtual IEnumerable<EventTag> GetSelectionRows()
    {
        return null;
    }

    public bool CopyContentRowsRequest(ClipsSelectionData<IMediaContent> selection, PanelDescriptor destinationPanel, bool activateDestinationPanel)
    {
        // Without an explicit position, copied rows go after all existing rows.
        return CopyContentRowsRequest(selection, destinationPanel, activateDestinationPanel, InsertPosition.AfterAll);
    }

    public bool CopyContentRowsRequest(ClipsSelectionData<IMediaContent> selection, PanelDescriptor destinationPanel, bool activateDestinationPanel, InsertPosition insertAt)
    {
        // A null or empty selection publishes nothing and returns false; true only means the
        // request was published.
        if (selection?.IsEmpty ?? true)
        {
            return false;
        }

        var args = new CopyContentRowsRequestEventArgs(selection, GetDescriptor(), destinationPanel, insertAt)
        {
            ActivateDestinationPanel = activateDestinationPanel
        };

        EventManager.GetEvent<CopyContentRowsRequestEvent>().Publish(args);
        return true;
    }

    #region events

    internal async Task ShareEditEventHandler(ShareEditRequestEventArgs args)
    {
        if (args is null)
        {
            return;
        }

        // Requests are broadcast, so those addressed to another panel's descriptor are ignored.
        if (!GetDescriptor().Equals(args.Panel))
        {
            return;
        }

        switch (args.Type)
        {
            case ShareEditRequestEventArgs.OperationType.Email:
                // Email and Synergy use separate permission flags, and each falls back to the
                // unsaved-edit warning.
                if (CanShareEditsViaEmail)
                {
                    ShareViaEmail();
                }
                else
                {
                    WarnAboutTransientEdit();
                }

                break;

            case ShareEditRequestEventArgs.OperationType.Synergy:
                if (CanShareEdits)
                {
                    ShareViaSynergy();
                }
                else
                {
                    WarnAboutTransientEdit();
                }

                break;

            case ShareEditRequestEventArgs.OperationType.Export:
                // Without export permission the request is dropped without any message.
                if (HasExportEditsPermission)
                {
                    await ShareViaLocalExport(args);
                }

                break;

            case ShareEditRequestEventArgs.OperationType.ExportAndShareViaSynergy:
                // Any type not listed here falls through and does nothing.
                throw new NotSupportedException("Business decision to no longer support this");
        }
    }

    /// <summary>
    /// Tags sent to this panel are cloned onto the targeted clips by PopulateTagsAsync.
    /// </summary>
    protected virtual Task AddTagEventHandler(TagActionEventArgs args) => PopulateTagsAsync(args);

    /// <summary>
    /// Hook for subclasses; the base does nothing with appended tags.
    /// </summary>
    protected virtual void OnTagsAppendedToClip(List<EventTagClipTuple> tagsAddedToClips)
    {
    }

    /// <summary>
    /// Picks taggable items whose TagId is listed and which do not already hold this tag, so a tag
    /// is not added twice.
    /// </summary>
    protected virtual IEnumerable<ITaggableContent> GetTaggableContentForTag(IEnumerable<string> taggableContentIds, EventTag tag) => Items
        .OfType<ITaggableContent>()
        .Where(clip => taggableContentIds.Contains(clip.TagId) && !clip.HasTagInstance(tag))
        .ToList();

    #endregion

    /// <summary>
    /// A clip opened by tagging is closed by CompleteTagClipping.
    /// </summary>
    protected virtual Task OnCompleteTagClipping(ComleteTagClippingEventArgs args) => CompleteTagClipping(args);

    protected CustomerClipRowBaseViewModel FindTargetClip(ComleteTagClippingEventArgs args)
    {
        if (args is null)
        {
            return null;
        }

        // The first positionable tagging clip started by the same requester is the target; none
        // found gives null.
        return Items
            .OfType<ITaggingClip>()
            .Where(clip => clip.CanPosition && clip.RequesterId == args.RequesterId)
            .OfType<CustomerClipRowBaseViewModel>()
            .FirstOrDefault();
    }

    protected void UnregisterTextOverlayAndDisposeClips(IEnumerable<CustomerClipRowBaseViewModel> clips)
    {
        // Only clips with an Id have registered overlays, keyed by Id and SyncId.
        var textOverlayIds = clips
            .Where(c => !string.IsNullOrEmpty(c.Id))
            .Select(c => new TextOverlayClipIdsEventArgs.ClipIdsTuple(c.Id, c.SyncId))
            .ToArray();

        if (textOverlayIds.Any())
        {
            EventManager.GetEvent<UnloadTextOverlaysEvent>().Publish(new TextOverlayClipIdsEventArgs(textOverlayIds));
        }

        // Every clip is disposed, including unsaved ones that had no overlay to unload.
        clips.ForEach(c => c.Dispose());
    }

    protected void RegisterTextOverlays(IEnumerable<CustomerClipRowBaseViewModel> clips)
    {
        // Only saved clips carrying overlay JSON are loaded, tagged with this panel's EditId.
        var textOverlays = clips
            .Where(c => c.HasTextOverlayJson && !string.IsNullOrEmpty(c.Id))
            .Select(c => new TextOverlayWithClipId(c.GetModel())).ToList();

        if (textOverlays.Any())
        {
            EventManager.GetEvent<LoadTextOverlaysEvent>().Publish(new TextOverlaysEventArgs(EditId, textOverlays));
        }
    }

    #region methods

    private ITaggingClip[] GetUnfinishedManualClips()
    {
        // Checked first so the items are not scanned when nothing is being tagged.
        if (!TaggingCommander.IsAnyTaggingInProgress())
        {
            return [];
        }

        return Items.OfType<ITaggingClip>()
            .Where(c => TaggingCommander.IsTaggingInProgress(c.RequesterId))
            .SafeToArray(3);
    }

    private void UpdateLiveClips()
    {
        // Read once, so every unfinished manual clip gets the same end position.
        var currentPosition = PlayerState.AbsolutePosition;
        var cancelClips = GetUnfinishedManualClips();
        if (cancelClips.Any())
        {
            cancelClips.ForEach(c =>
                                    c.SetEndPosition(currentPosition, false)
            );
        }
    }


    #endregion
}
