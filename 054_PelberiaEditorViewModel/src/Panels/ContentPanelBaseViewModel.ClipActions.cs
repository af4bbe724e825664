/*
 * Carries out clip-level actions for a content panel: sending selected or playing clips to other
 * edits or sequencer rows, flagging, text overlays, cueing clips in the player, marking clips
 * unwatched, saving the panel as a new custom edit, and stepping to the next or previous item.
 * Most actions gather rows from the selection through GetSelectedItems and CreateSelectionData and
 * check panel state such as IsActivePanel, HasSelection or CanEdit. They then raise a request
 * event through EventManager and leave the work to its handlers.
 * PanelManager.TargetRecepientPanel, PlaybackItem and the Items collections are the shared state
 * these actions read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using ReactiveUI;
using ReactiveUI.Validation.Extensions;
using Serilog;
using Pelberia.Controls;
using Pelberia.Data;
using Pelberia.Editor.Infrastructure;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Infrastructure.Extensions;
using Pelberia.Editor.Infrastructure.Interfaces;
using Pelberia.Editor.Infrastructure.Mvvm;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.Model.Content;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Model.Services;
using Pelberia.Editor.Model.Services.Interfaces;
using Pelberia.Editor.Model.Tagging;
using Pelberia.Editor.Mvvm;
using Pelberia.Editor.Services.Content;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.Extensions;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Resources;
using Pelberia.Editor.ViewModel.Services;
using Pelberia.Editor.ViewModel.Events;

namespace Pelberia.Editor.ViewModel.Panels
{
    public abstract partial class ContentPanelBaseViewModel :
        EditDataPanelBaseViewModel<CustomerClipRowBaseViewModel>,
        IEditViewSearchPanelViewModel,
        ISearchPanelFilterHost,
        IComponentWithParentDialog
    {
        #region Copy to edit
        /// <summary>
        /// Each clip is turned into a state by GetClipStateForTransientEdit and the list is
        /// materialized once, so the count check and the edit reference use the same states. With
        /// no states, no OpenEditEvent is raised.
        /// </summary>
        public void OpenTransientEditWithClips(string title, IEnumerable<CustomerClipRowBaseViewModel> clips)
        {
            var clipStates = clips.Select(GetClipStateForTransientEdit).ToList();

            if (clipStates.Count == 0)
                return;

            EventManager.Raise<OpenEditEvent, OpenEditEventArgs>(new OpenEditEventArgs(
                new MatrixEditReference(title, clipStates),
                null,
                PanelPlacement.Transient));
        }

        /// <summary>
        /// Returns false when the panel is inactive, has no selection, or the action is None.
        /// PanelManager picks the target edit id for the action, and Map/Reduce turns a missing id
        /// into false. Otherwise the result comes from CopyContentRowsToEditRequest.
        /// </summary>
        protected bool TryHandleFKey(ActionKeys action)
        {
            if (!IsActivePanel || !HasSelection || action == ActionKeys.None)
                return false;

            var editId = PanelManager.GetTargetCustomEditIdForHandlingAction(action);

            return editId.Map(editId2 => CopyContentRowsToEditRequest(CreateSelectionData(GetSelectedItems()), editId2))
                         .Reduce(false);
        }

        /// <summary>
        /// Uses the same guards as TryHandleFKey, but the destination comes from the event args and
        /// the boolean result is discarded.
        /// </summary>
        void CopyActiveSelectionToCustomEditRequestEventHandler(CopyActiveSelectionToCustomEditRequestEventArgs args)
        {
            if (!IsActivePanel || !HasSelection || args is null) return;
            _ = CopyContentRowsToEditRequest(CreateSelectionData(GetSelectedItems()), args.DestinationCustomEditId);
        }

        /// <summary>
        /// A null or empty selection returns false and raises nothing. True only means a copy
        /// request was raised, not that the copy succeeded. The auto-title option is read at the
        /// moment the request is raised.
        /// </summary>
        bool CopyContentRowsToEditRequest(ClipsSelectionData<IMediaContent> selection, string editId)
        {
            if (selection is null || selection.IsEmpty)
                return false;

            var args = new CopyContentRowsToCustomEditRequestEventArgs(
                    selection,
                    editId)
            {
                ShouldAutoTitle = Options.Current.GeneralOptions.AutoTitleEnabled
            };

            EventManager.Raise<CopyContentRowsToCustomEditRequestEvent, CopyContentRowsToCustomEditRequestEventArgs>(args);
            return true;
        }

        /// <summary>
        /// All five conditions must hold. The recipient panel must be a different edit from this
        /// one, it must be shown as an EditTimeline, and this panel must be editable. An action
        /// that maps to no row still returns false.
        /// </summary>
        protected bool TryHandleDKey(ActionKeys action)
        {
            if (IsActivePanel &&
                HasSelection &&
                !PanelManager.TargetRecepientPanel.EditEquals(GetDescriptor()) &&
                PanelManager.TargetRecepientPanel.ViewType == PresentationViewType.EditTimeline &&
                CanEdit)
            {
                var rowIndex = GetRowIndexFor(action);
                if (rowIndex.HasValue)
                {
                    AppendContentRowsToSequencerRowRequest(CreateSelectionData(GetSelectedItems()), PanelManager.TargetRecepientPanel, rowIndex.Value);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Maps the ten row keys to zero-based row indexes, so Edit2Row3 gives 2 and Edit2Row10
        /// gives 9. Any other action gives null, which makes TryHandleDKey return false.
        /// </summary>
        int? GetRowIndexFor(ActionKeys action)
        {
            return action switch
            {
                ActionKeys.Edit2Row1 => 0,
                ActionKeys.Edit2Row2 => 1,
                ActionKeys.Edit2Row3 => 2,
                ActionKeys.Edit2Row4 => 3,
                ActionKeys.Edit2Row5 => 4,
                ActionKeys.Edit2Row6 => 5,
                ActionKeys.Edit2Row7 => 6,
                ActionKeys.Edit2Row8 => 7,
                ActionKeys.Edit2Row9 => 8,
                ActionKeys.Edit2Row10 => 9,
                _ => null,
            };
        }

        /// <summary>
        /// This panel's own EditId is sent as the source, together with the destination panel and
        /// the zero-based row index.
        /// </summary>
        void AppendContentRowsToSequencerRowRequest(ClipsSelectionData<IMediaContent> selection,
            PanelDescriptor destinationPanel, int rowIndex)
        {
            var args = new AppendContentRowsToSequencerRowRequestEventArgs(selection, EditId, destinationPanel, rowIndex)
            {
                ShouldAutoTitle = Options.Current.GeneralOptions.AutoTitleEnabled
            };

            EventManager.Raise<AppendContentRowsToSequencerRowRequestEvent, AppendContentRowsToSequencerRowRequestEventArgs>(args);
        }

        /// <summary>
        /// Copies the selection to the end of the current recipient panel, after all of its rows,
        /// and returns the result of CopyContentRowsRequest.
        /// </summary>
        protected virtual bool TryHandleAddClipToEdit()
        {
            return CopyContentRowsRequest(CreateSelectionData(GetSelectedItems()), PanelManager.TargetRecepientPanel, false, InsertPosition.AfterAll);
        }

        /// <summary>
        /// Only acts when this panel is playing the active edit and no earlier handler has claimed
        /// the request. Setting Handled first lets later handlers that check the flag skip it, so
        /// the playing item is not added twice.
        /// </summary>
        void AddPlayingItemToDestinationRequestEventHandler(HandledEventArgs args)
        {
            if (IsPlayingActiveEdit && !args.Handled)
            {
                args.Handled = true;
                CopyContentRowsRequest(CreateSelectionData(new[] { PlaybackItem }), PanelManager.TargetRecepientPanel, false, InsertPosition.AfterAll);
            }
        }

        /// <summary>
        /// Uses the same claim-by-Handled pattern as the handler above, but sends the playing item
        /// to the custom edit named in the args.
        /// </summary>
        void CopyPlayingItemToCustomEditRequestEventHandler(CopyPlayingItemToCustomEditRequestEventArgs args)
        {
            if (IsPlayingActiveEdit && !args.Handled)
            {
                args.Handled = true;
                CopyContentRowsToEditRequest(CreateSelectionData(new[] { PlaybackItem }), args.DestinationCustomEditId);
            }
        }

        #endregion

        #region Tags

        /// <summary>
        /// Tag editing is allowed exactly when the playlist type allows editing.
        /// </summary>
        public bool CanEditTags() => PlaylistType.CanEdit;

        /// <summary>
        /// The new state is the inverse of AreSelectedClipsFlagged, so if that is true every chosen
        /// clip becomes unflagged. The early return happens before nulls are removed, so a list
        /// holding only nulls reaches the end with nothing to persist.
        /// </summary>
        protected Task DoToggleFlagClips()
        {
            var newState = !AreSelectedClipsFlagged;
            var toFlag = GetClipsToToggleFlag(newState).ToList();

            if (!toFlag.Any()) return Task.CompletedTask;

            toFlag = toFlag.Where(item => item is not null).ToList();

            // The view models change right away. Only rows with a non-empty Id are then persisted,
            // so rows without an Id change on screen only.
            toFlag.ForEach(item => item.IsFlagged = newState);

            toFlag = toFlag.Where(c => !string.IsNullOrEmpty(c.Id)).ToList();

            var tasks = new List<Task>(2);

            // Rows are split by their IsFlagged value read after it was set, which gives at most
            // two SetIsFlagged calls; hence a list capacity of two. With no tasks, Task.WhenAll
            // completes at once.
            var flagged = toFlag.Where(c => c.IsFlagged).ToList();
            if (flagged.Any())
                tasks.Add(DataAggregator.Clips.SetIsFlagged(flagged.Select(c => c.GetModel()), true));

            var notFlagged = toFlag.Where(c => !c.IsFlagged).ToList();
            if (notFlagged.Any())
                tasks.Add(DataAggregator.Clips.SetIsFlagged(notFlagged.Select(c => c.GetModel()), false));

            return Task.WhenAll(tasks);
        }

        protected async Task DoAddTextOverlay()
        {
            // Distinct overlay values decide how the dialog is prefilled. If every target clip
            // shares one value it is shown; if values differ the field is left as the dialog sets
            // it.
            var textOverlays = GetClipsToAddTextOverlay().Select(x => x.SimpleTextOverlay).Distinct()
                .ToArray();

            var addTextOverlayDialog = new AddTextOverlayDialogViewModel(InfrastructureBroker, AppBroker);

            if (textOverlays.Length == 0)
                return;

            if (textOverlays.Length == 1)
                addTextOverlayDialog.TextOverlay = textOverlays[0];

            // The dialog is shown under ParentDialog. Cancelling leaves every clip unchanged.
            addTextOverlayDialog = await DialogService.NavigateToAsync(addTextOverlayDialog, parentDialog: ParentDialog);
            if (!addTextOverlayDialog.Accepted)
                return;

            using (Busy.Begin("Adding Text Overlay"))
            {
                // An empty entry becomes null, so clearing the field removes the overlay.
                // GetClipsToAddTextOverlay is read again here, so it applies to the clips chosen
                // after the dialog closes.
                var textOverlayText = addTextOverlayDialog.TextOverlay == string.Empty ? null : addTextOverlayDialog.TextOverlay;

                foreach (var i in GetClipsToAddTextOverlay())
                    i.SimpleTextOverlay = textOverlayText;
            }
        }

        /// <summary>
        /// Passed to DialogService so dialogs opened from this panel, such as the text overlay
        /// dialog, are parented to it.
        /// </summary>
        public DialogViewModel ParentDialog { get; set; }

        /// <summary>
        /// Only a row with a start time and no end time is changed. Its end is set to the start
        /// plus CutMinimumDuration, and rows that already have an end are left as they are.
        /// </summary>
        protected static void SetDefaultDurationWhenManualTagIsStillRunning(CustomerClipRowBaseViewModel row)
        {
            if (row.EndTime != null) return;
            if (row.StartTime == null) return;
            row.EndTime = row.StartTime + global::Pelberia.Editor.Model.Constants.Playback.CutMinimumDuration;
        }
        #endregion Tags

        #region Delete Commands

        public IAsyncCommand DeleteClipsCommand { get; }

        public IDelegateCommand SelectionEditCommand { get; protected set; }

        /// <summary>
        /// The selection is copied into an array before it is passed to DeleteClips.
        /// </summary>
        protected virtual Task DoDeleteClips() => DeleteClips(SelectedItems.ToArray());

        #endregion Delete Commands

        #region Cue Commands

        /// <summary>
        /// Both known positions need at least one clip to cue. Any other enum value throws instead
        /// of returning false.
        /// </summary>
        bool CanCue(CuePosition cuePosition)
        {
            return cuePosition switch
            {
                CuePosition.Start => GetClipsForCue().Any(),
                CuePosition.End => GetClipsForCue().Any(),
                _ => throw new ArgumentOutOfRangeException($"Unhandled value {cuePosition}")
            };
        }

        void DoCueClip(CuePosition cuePosition)
        {
            if (!CanCue(cuePosition)) return;

            // Start cues the first clip from GetClipsForCue and End cues the last one. The
            // sequence is enumerated again here after CanCue has already checked it.
            var clipToCue = cuePosition == CuePosition.Start ? GetClipsForCue().First() : GetClipsForCue().Last();

            CueClip(clipToCue, cuePosition);
        }

        /// <summary>
        /// Nothing happens for a playlist type that cannot be edited. Only rows whose Panel equals
        /// this panel's descriptor are created, and rows with no Panel are skipped.
        /// </summary>
        protected virtual async Task CreateContentRowEventHandler(CreateContentRowEventArgs args)
        {
            if (!PlaylistType.CanEdit)
                return;

            var created = false;

            foreach (var rowModel in args.Rows)
            {
                if (rowModel.Panel is not null &&
                    rowModel.Panel.Equals(GetDescriptor()))
                {

                    var row = RowFactory.Create(Edit.Data.Id, rowModel);

                    // The order is set to the item count before the row is added. With 5 items the
                    // new row gets order 5.
                    row.Order = Items.Count;

                    created = true;

                    // Stream content is sent to the player before the row is added, so the player
                    // can load it while AddRows runs. After ConfigureAwait(false) the rest of the
                    // loop may run off the original context.
                    if (row is IStreamMediaContent mediaContent)
                        EventManager.Raise<MediaPlayerLoadContentEvent, MediaPlayerLoadContentEventArgs>(CreateNewClipMediaLoadContentEventArgs(mediaContent));

                    await AddRows(
                            GetInsertPositionForNewTaggedClip(row),
                            true,
                            row)
                        .ConfigureAwait(false);

                    // Tags are raised only after the row exists, only for taggable rows, and only
                    // when the incoming model has at least one tag.
                    if (rowModel.Tags?.Any() == true)
                        if (row is ITaggableContent taggableContent)
                            EventManager.Raise<AddTagEvent, TagActionEventArgs>(new TagActionEventArgs
                            {
                                TaggableContentIds = [taggableContent.TagId],
                                Tags = rowModel.Tags,
                                Panel = GetDescriptor()
                            });
                }
            }


            // The used template is recorded once per event, and only when at least one row was
            // created.
            if (created)
            {
                await Edit.AddUsedTemplate(args.UsedTemplateId, DataAggregator);
            }
        }

        protected MediaPlayerLoadContentEventArgs CreateNewClipMediaLoadContentEventArgs(IStreamMediaContent content)
        {
            // Autoplay and the seek both follow whether the player was playing and not paused by
            // the user.
            var wasPlaying = PlayerState.IsPlayingAndNotPausedByUser();

            // Offset into the new clip, clamped at zero. With the player at 125 and a clip
            // starting at 120 the offset is 5; with a clip starting at 130 it is 0 rather than -5.
            var absoluteOffsetOfClipStart = Math.Max(0, PlayerState.AbsolutePosition - content.GetPlaybackStartTime());

            return new MediaPlayerLoadContentEventArgs(StreamPlaybackMode.Continuous, false)
            {
                Content = content,
                EditType = Edit?.Data.EditType,
                Panel = GetDescriptor(),
                PlaylistType = PlaylistType,
                KeepVideoSource = true,
                SeekMode = new SeekToTime(wasPlaying, absoluteOffsetOfClipStart),
                AutoPlay = wasPlaying
            };
        }

        /// <summary>
        /// A null clip is ignored. A playing player is paused first, then the clip is loaded in
        /// Single mode with AutoPlay off, so it sits paused at its start or end.
        /// </summary>
        public void CueClip(CustomerClipRowBaseViewModel clipToCue, CuePosition cuePosition)
        {
            if (clipToCue is null) return;

            if (IsPlaying)
                EventManager.GetEvent<MediaPlayerActionEvent>()
                    .Publish(MediaPlayerActionEventArgs.Pause());

            var mediaPlayerSeek = cuePosition switch
            {
                CuePosition.Start => (SeekMode)new SeekToStart(false),
                CuePosition.End => new SeekToEnd(false),
                _ => throw new ArgumentOutOfRangeException($"Unhandled value {cuePosition}")
            };

            var cueEvent = new MediaPlayerLoadContentEventArgs(StreamPlaybackMode.Single, true)
            {
                Content = clipToCue.Content,
                EditType = Edit?.Data.EditType,
                SeekMode = mediaPlayerSeek,
                Panel = GetDescriptor(),
                PlaylistType = PlaylistType,
                CanSeekOutbound = IsAutoplayClipMode,
                AutoPlay = false,
                PlaybackRateBehaviorMode = PlaybackRateBehaviorMode.Temporary
            };

            EventManager.Raise<MediaPlayerLoadContentEvent, MediaPlayerLoadContentEventArgs>(cueEvent);
        }

        protected bool IsAutoplayClipMode => Options.Current.PlaybackOptions.IsAutoplayClipMode;

        #endregion Cue Commands

        #region Mark Unwatched Commands

        public bool CanMarkAsUnwatched() => GetClipsThatCanBeMarkedAsUnwatched().Any();

        /// <summary>
        /// A clip qualifies only if it supports a watched percentage and has a value above zero.
        /// </summary>
        IEnumerable<CustomerClipRowBaseViewModel> GetClipsThatCanBeMarkedAsUnwatched()
        {
            return GetClipsForMarkAsUnwatched()
                .Where(x => x.IsWatchedPercentSupported && x.WatchedPercent > 0);
        }

        /// <summary>
        /// Each clip is reset and reported one at a time. If a report throws, the remaining clips
        /// are neither reset nor reported.
        /// </summary>
        async Task DoMarkAsUnwatched()
        {
            foreach (var clip in GetClipsThatCanBeMarkedAsUnwatched())
            {
                clip.WatchedPercent = 0;

                await _statsReportingService.ReportClipUnwatched(clip.Id);
            }
        }

        /// <summary>
        /// Publishes the forward rate taken from the session's playback rate preference for clip
        /// transitions.
        /// </summary>
        protected void RaiseEventToSetMediaPlayerDefaultForwardRate()
        {
            var rate = AppBroker.SessionPlaybackRatePreference.GetForwardRateForClipTransition();
            var args = new MediaPlayerRateActionEventArgs(rate);
            EventManager.GetEvent<MediaPlayerActionEvent>()
                .Publish(args);
        }

        #endregion Mark Unwatched Commands

        #region Save As Custom Edit

        /// <summary>
        /// Every item's model is returned, ordered by the stored clip Order rather than by display
        /// position.
        /// </summary>
        protected virtual IEnumerable<CustomerClipState> GetClipsForSaveAsCustomEdit()
        {
            return Items.Select(i => i.GetModel()).OrderBy(x => x.Data.CustomerClip.Order);
        }

        /// <summary>
        /// The proposed name is the edit title plus " Copy", and a null result from the name dialog
        /// cancels the save.
        /// </summary>
        public async Task SaveAsCustomEdit()
        {
            var name = Edit.Data.Title + " Copy";

            var editTitle = await DialogService.OpenEnterEditNameDialogAsync("New Custom Edit", name);
            if (editTitle == null)
                return;

            var progressFormVm = new SaveAsCustomEditDialogViewModel(InfrastructureBroker, AppBroker, JobProgressManager, DataAggregator, _editRelatedDataHelper, User, EventManager)
            {
                Title = "Save As Custom Edit",
            };
            // The progress dialog is not awaited, so saving starts while it is open. A failure of
            // the dialog itself is only logged.
            DialogService.NavigateToAsync(progressFormVm).Forget(ex =>
            {
                Log.Error(ex, "Save As Custom Edit dialog failed");
            });

            var queueWorkItem = new SaveAsCustomEditWorkItem
            {
                SourceEdit = Edit,
                Title = editTitle,
                GetClipsAsync = _ => Task.FromResult<IReadOnlyList<CustomerClipState>>(GetClipsForSaveAsCustomEdit().Distinct().ToList()),
            };

            // A failed save is logged and reported in a message box instead of being thrown to the
            // caller.
            try
            {
                await progressFormVm.SaveAsync([queueWorkItem], 0, GetDescriptor())
                    .ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                Log.Warning(ex, "Unable to save as Custom Edit");
                await DialogService.MessageBoxAsync(Strings.SynergyEditorErrorTitle, "Unable to save Custom Edit");
            }
        }

        #endregion Save As Custom Edit

        #region Next and Previous

        /// <summary>
        /// Both directions use the base step and skip items with zero duration.
        /// </summary>
        protected override int GetNextItemIndex(int currentItemIndex)
        {
            return GetSuccessor(currentItemIndex, base.GetNextItemIndex);
        }

        protected override int GetPreviousItemIndex(int currentItemIndex)
        {
            return GetSuccessor(currentItemIndex, base.GetPreviousItemIndex);
        }

        /// <summary>
        /// Steps through the list at most Count - 1 times and returns the first item with a
        /// non-zero duration. For durations [5, 0, 0, 7] and a start at index 0, it tries 1 and 2,
        /// then returns 3. If every other item is zero-length, or there is at most one item, the
        /// current index is returned.
        /// </summary>
        int GetSuccessor(int currentItemIndex, Func<int, int> getNextFunc)
        {
            var nextItemIndex = currentItemIndex;

            for (var _ = 1; _ < ItemsProxy.Count; _++)
            {
                nextItemIndex = getNextFunc(nextItemIndex);

                if (ItemsProxy[nextItemIndex].Duration != 0)
                    return nextItemIndex;
            }

            return currentItemIndex;
        }

        #endregion Next and Previous

        /// <summary>
        /// Without clip messaging access only the unavailable notice is shown.
        /// </summary>
        void DoNewMessage()
        {
            if (!ScopeAccess.ClipMessaging)
            {
                DialogService.ShowMessagingUnavailable();
                return;
            }

            // SingleOrDefault gives null when nothing is selected, and the null-conditional call
            // then does nothing. It throws when more than one item is selected. The flyout request
            // is queued on the dispatcher.
            var selectedItem = GetSelectedItems().SingleOrDefault();
            Dispatcher.BeginInvoke(() =>
                selectedItem?.RequestOpenNewMessageFlyout());
        }

        /// <summary>
        /// Shows the notice only when messaging access is missing; otherwise it does nothing.
        /// </summary>
        void DoOpenMessagingUnavailable()
        {
            if (!ScopeAccess.ClipMessaging)
                DialogService.ShowMessagingUnavailable();
        }

        /// <summary>
        /// Watched percentage is supported only when the edit is owned by the current user, which
        /// is what GetClipsThatCanBeMarkedAsUnwatched checks later.
        /// </summary>
        CustomerClipRowBaseViewModel CreateRowForClip(CustomerClipState clip) =>
            RowFactory.Create(clip, Edit)
                .SetIsWatchedPercentSupported(IsOwnedByCurrentUser);

        /// <summary>
        /// Chains work behind an earlier task. The empty continuation completes whether the earlier
        /// task succeeded, faulted or was cancelled, so its exception never reaches this method,
        /// and then the work runs.
        /// </summary>
        internal static async Task RunAfterPrevious(Task previous, Func<Task> work)
        {
            // Ensure we ignore exceptions; we should continue regardless
            await previous.ContinueWith(_ => { }, TaskScheduler.Default);

            await work();
        }

        private void HandleCanEditChanged(bool a) =>
            OnCanEditChanged();

        /// <summary>
        /// The tuple is ignored. Any change only asks the view to re-read CanColumnTextOverlay.
        /// </summary>
        private void HandleTextOverlayStateChanged((bool IsReadOnly, BulkTextOverlaySelectionViewModel TextOverlays, bool IsFirstItemSelected) a) =>
            this.RaisePropertyChanged(nameof(CanColumnTextOverlay));

        /// <summary>
        /// Duplicate states are removed before one bulk update.
        /// </summary>
        private async Task UpdateClipsAsync(IList<CustomerClipState> clips) =>
            await DataAggregator.Clips.Update(clips.Distinct()
                .ToArray());

        private void HandleSelectedViewChanged(int a) =>
            this.RaisePropertyChanged(nameof(SelectedView));

        private void HandleLiveClipsTick(double a) =>
            UpdateLiveClips();

        /// <summary>
        /// Must be paired with UnsubscribeFromEventTagsChanged. Subscribing the same row twice
        /// makes OnClipEventTagsChanged run twice for each change.
        /// </summary>
        void SubscribeToEventTagsChanged(CustomerClipRowBaseViewModel item)
        {
            if (item is ITaggableContent taggableContent)
                taggableContent.EventTagsChanged += OnClipEventTagsChanged;
        }

        void UnsubscribeFromEventTagsChanged(CustomerClipRowBaseViewModel item)
        {
            if (item is ITaggableContent taggableContent)
                taggableContent.EventTagsChanged -= OnClipEventTagsChanged;
        }
    }
}
