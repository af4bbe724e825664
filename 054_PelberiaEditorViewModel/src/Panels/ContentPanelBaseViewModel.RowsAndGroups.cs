/*
 * Manages the rows of an edit's content panel: inserting clip rows at a position and renumbering
 * their Order, grouping clips under group rows, saving new clips with their slides, overlays and
 * sync jobs, and keeping the total duration and clip count current. It also builds the search
 * panel's columns, answers media-removal requests with confirmation dialogs, and tracks which row
 * is being played. Row order lives in each row's Order value and is mirrored by ItemsSourceList
 * and ItemsProxy. Derived panels extend the behaviour through the empty virtual hooks.
 */
using Avalonia.Threading;
using DynamicData;
using DynamicData.Aggregation;
using Pelberia.Client.Controls.Avalonia;
using Pelberia.Client.Media;
using Pelberia.Data;
using Pelberia.Editor.Infrastructure;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Infrastructure.Interfaces;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Services.LiveCapture;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Model.TextOverlay;
using Pelberia.Editor.Services;
using Pelberia.Editor.Services.Sports;
using Pelberia.Editor.ViewModel.Extensions;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Model;
using Pelberia.Editor.ViewModel.Playlist;
using Pelberia.Editor.ViewModel.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using DynamicData.Kernel;
using Serilog;
using Pelberia.Client.Controls.TextOverlay.ViewModels;
using Pelberia.Editor.Model.Content;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.Services;
using LanvaLix;
using LanvaLix.Editor;

namespace Pelberia.Editor.ViewModel.Panels
{
    public abstract partial class ContentPanelBaseViewModel : EditDataPanelBaseViewModel<CustomerClipRowBaseViewModel>, IEditViewSearchPanelViewModel, ISearchPanelFilterHost, IComponentWithParentDialog
    {
        protected async Task PersistInsertedRowsAsync(CustomerClipRowBaseViewModel[] rows, IDictionary<string, uint> orderBeforeInsert)
        {
            // New rows are saved before subscribers are told about them, so the notification
            // carries rows that already exist in storage; after ConfigureAwait(false) it may run
            // off the UI thread.
            await CreateNewModels(rows, orderBeforeInsert).ConfigureAwait(false);
            NotifyNewRowsObservable(rows);
        }

        protected void AddRowsWithUpdatingOrder(InsertPosition index, CustomerClipRowBaseViewModel[] rows)
        {
            // The whole batch takes consecutive orders starting at the insert position's order.
            // For example, if that order is 5 and three rows are inserted, they get orders 5, 6
            // and 7.
            var order = ItemsProxy.GetOrderAtInsertPosition(index);
            var effectivePosition = index.GetEffectivePosition(ItemsProxy.Count);

            rows.Select((clip, clipIndex) => new { ClipIndex = clipIndex, Clip = clip }).ToList().ForEach(row =>
            {
                // Each row is tied to the panel's current edit, so Edit must be set before rows
                // are added.
                row.Clip.GetModel().Data.CustomerClip.Edit = new DocumentRef
                {
                    Id = Edit.Data.Id,
                    Iid = Edit.Data.Iid
                };

                row.Clip.Order = order + row.ClipIndex;
                SetDefaultDurationWhenManualTagIsStillRunning(row.Clip);
                AddRowInternal(row.Clip);
                try
                {
                    // Existing rows at or above the new order are bumped by one before this row is
                    // added to ItemsSourceList, which opens a gap for the new row.
                    ShiftOrdersFrom(row.Clip.Order);
                    var targetRowIndex = effectivePosition + row.ClipIndex;
                    ItemsSourceList.Add(row.Clip);

                    var sourceIndex = ItemsProxy.IndexOf(row.Clip);
                    if (sourceIndex != -1)
                    {
                        // For example, a row found at source index 2 with a target of 4 is moved
                        // to index 5; a target at or before the source index is used as is.
                        if (targetRowIndex > sourceIndex) targetRowIndex++;

                        ItemsProxy.Move(sourceIndex, targetRowIndex);
                    }
                }
                catch (Exception e)
                {
                    // A failure is logged and the loop goes on to the next row. The failed row
                    // keeps its assigned Order and edit reference, and AddRowInternal has already
                    // run for it.
                    Logger.Error(e, "Content panel: AddRows failed!");
                }
            });
        }

        protected void ShiftOrdersFrom(int order)
        {
            // Increments every item at or above the given order. For example, orders 1, 2, 3
            // shifted from 2 become 1, 3, 4.
            Items.Where(item => item.Order >= order).ForEach(item => item.Order += 1);
        }

        protected virtual void RefreshGroupParents()
        {
        }

        protected bool AssignGroupParents()
        {
            // Clips that come before the first group row are placed under this shared "Ungrouped"
            // key, with a base group order of 0.
            var parent = new GridGroupKey("Ungrouped", "u", 0);
            var parentOrder = 0;
            var refreshGroup = false;

            foreach (var item in Items.OrderBy(i => i.Order))
            {
                // Each group row starts a new key named after its title and keyed by its Order.
                // The group row itself is placed under that key.
                if (item.IsGroup)
                {
                    parent = new GridGroupKey(item.Title, item.Order.ToString(), 0);
                    // Multiplying by ten leaves room for the group row and its clips within one
                    // band. For example, a group at order 3 gets GroupOrder 30, and its clips get
                    // 31.
                    parentOrder = item.Order * 10;
                }
                else
                {
                    // The count is raised on the shared key object, so once the loop ends every
                    // row under it sees the full clip count of its group.
                    parent.ItemsCount++;
                }

                if (!ReferenceEquals(item.GroupParent, parent))
                {
                    item.GroupParent = parent;
                    // Groups will be displayed before the regular clips that belong to the group
                    item.GroupOrder = parentOrder + (item.IsGroup ? 0 : 1);
                    refreshGroup = true;
                }
            }

            // True when at least one row received a different GroupParent instance during this
            // pass.
            return refreshGroup;
        }

        protected virtual void AddRowInternal(CustomerClipRowBaseViewModel row)
        {
        }

        protected virtual void OnClipEventTagsChanged(ITaggableContent taggableContent)
        {
            // Only clip rows are refreshed. The default sports adapter is skipped when there is no
            // factory or no default adapter.
            if (taggableContent is CustomerClipRowBaseViewModel clip)
            {
                SportsContentAdapterFactory?.GetDefault()?.Refresh(clip.GetModel());
                clip.SportsData.Refresh();
            }
        }

        internal IEnumerable<BasePlaylistViewColumn> GetSearchPanelColumns(ITagsInfoProvider tagsInfoProvider)
        {
            // Any user-tag category columns already in the list are removed first, so they are
            // never added twice.
            var columns = (PlaylistColumns ?? Array.Empty<BasePlaylistViewColumn>())
                          .Where(c => !PlaylistUserTagCategoryColumnIds.IsUserTagCategoryColumnId(c.Id))
                          .ToList();

            if (tagsInfoProvider == null || Items == null)
            {
                return columns;
            }

            var categoryNames = UserTagPlaylistTagsHelper.GetDistinctCategoriesInClips(Items, tagsInfoProvider);
            if (categoryNames.Length == 0)
            {
                return columns;
            }

            // Category columns go right after the "UserTags" column, or at the end if that column
            // is missing. For example, [A, UserTags, B] with categories X and Y becomes [A,
            // UserTags, X, Y, B].
            var userTagIndex = columns.FindIndex(c => c.Id == "UserTags");
            var insertIndex = userTagIndex < 0 ? columns.Count : userTagIndex + 1;
            columns.InsertRange(
                insertIndex,
                categoryNames.Select(c => new PlaylistUserTagCategoryViewColumn(c, tagsInfoProvider)));

            return columns;
        }

        protected void EnsureBulkTextOverlayUserTagCategoryColumns(
            IEnumerable<CustomerClipRowBaseViewModel> clips,
            ITagsInfoProvider tagsInfoProvider)
        {
            // If any argument is null, the method does nothing.
            if (tagsInfoProvider == null || EditBulkTextOverlaysProvider == null || clips == null) return;
            var categoryNames = UserTagPlaylistTagsHelper.GetDistinctCategoriesInClips(clips, tagsInfoProvider);
            EditBulkTextOverlaysProvider.EnsureUserTagCategories(categoryNames);
        }

        private bool IsDefaultOrder()
        {
            // True when each proxy item's Order equals its 1-based position, such as 1, 2, 3; an
            // empty proxy also gives true. IndexOf runs once per item, so the cost grows with the
            // square of the row count.
            return ItemsProxy.All(i => i.Order == (ItemsProxy.IndexOf(i) + 1));
        }

        internal void EnableNewRowsObservable()
        {
            // The subject is created once and reused on later calls. Until this is called,
            // NotifyNewRowsObservable publishes nothing.
            _newRowsObservable ??= new Subject<CustomerClipRowBaseViewModel[]>();
        }

        protected void NotifyNewRowsObservable(CustomerClipRowBaseViewModel[] clips)
        {
            Log.Logger?.Test("NewRowsObservable OnNext: {clips}", clips?.Count());
            // The array is pushed as given, even when it is null; the log line then shows a null
            // count.
            _newRowsObservable?.OnNext(clips);
        }

        protected async Task<IEnumerable<CustomerClipState>> CreateNewModels(CustomerClipRowBaseViewModel[] rows, IDictionary<string, uint> orderBeforeInsert = null)
        {
            if (orderBeforeInsert != null)
            {
                // Room in the ordering is made only when the caller supplied the prior orders.
                // Otherwise the whole order is rewritten at the end of this method.
                await MakeRoomForNewRowsBeforeCreate(rows, orderBeforeInsert).ConfigureAwait(false);
            }

            var allModels = rows.Select(r => r.GetModel()).ToArray();
            var regularModels = new List<CustomerClipState>(allModels.Length);

            if (allModels.Any())
            {
                await SaveClonedLocalCaptureEvents(allModels).ConfigureAwait(false);
            }

            foreach (var row in rows)
            {
                // A row counts as an image slide only when IsSlide is true and a file is attached.
                // Each such slide is created on its own from a stream opened on that file. Every
                // other row is created in the batch below.
                if (row is SlideRowViewModel { IsSlide: true, ImageToUpload: not null } slide)
                {
                    await DataAggregator.Clips.CreateImageSlide(slide.GetModel(), slide.ImageToUpload.FullName, slide.ImageToUpload.OpenRead()).ConfigureAwait(false);
                }
                else
                {
                    regularModels.Add(row.GetModel());
                }
            }

            if (regularModels.Any())
            {
                await DataAggregator.Clips.Create(regularModels).ConfigureAwait(false);
            }

            if (allModels.Any())
            {
                // Overlays are saved after the clips are created, and they cover slides as well as
                // regular clips.
                await SaveClipsOverlay(allModels).ConfigureAwait(false);
            }

            // Sync jobs are scheduled without awaiting them, and only for rows that have a
            // duration. A failure there is not reported back to this method's caller.
            _ = Task.Run(() => SyncJobsRegistry.ScheduleSyncJobs(rows.Where(r => r.Duration.HasValue).Select(CreateMediaSyncRequest)));

            if (orderBeforeInsert == null)
            {
                await UpdateClipsOrder(false).ConfigureAwait(false);
            }

            // The result holds the models of all rows, slides included.
            return allModels;
        }

        protected MediaSyncRequest CreateMediaSyncRequest(ISyncableContent clip)
        {
            // Requests use normal priority and are grouped under the current edit's id.
            return new MediaSyncRequest(clip, SyncJobPriority.Normal) {GroupId = EditId};
        }

        protected CustomerClipRowBaseViewModel CreateNewGroup(string name)
        {
            var clip = new EditorClip
            {
                CustomerClip = new CustomerClip
                {
                    Edit = new DocumentRef
                    {
                        Id = Edit.Data.Id,
                        Iid = Edit.Data.Iid
                    },
                    Title = name,
                    IsGroup = true
                },
                Tags = new List<LanvaLix.Tagging.EventTag>()
            };

            var dataModel = new CustomerClipState(clip);

            // RowFactory picks the concrete row type. CreateNewGroupFromInfoOrDefault checks
            // whether that type is a slide row.
            return RowFactory.Create(dataModel, Edit);
        }

        protected CustomerClipRowBaseViewModel CreateNewGroupFromInfoOrDefault(AutoTitleEditResult groupInfo, string defaultTitle)
        {
            CustomerClipRowBaseViewModel model;
            if (groupInfo != null)
            {
                model = CreateNewGroup(groupInfo.ContentTitle.ValueOrDefault());
                model.Comments = groupInfo.Description.ValueOrDefault();
                if (model is SlideRowViewModel slide)
                {
                    // Duration and a layout template are applied only when the factory produced a
                    // slide row. A missing template leaves the overlay JSON unchanged.
                    slide.Duration = groupInfo.Duration.ValueOrDefault();
                    if (groupInfo.SlideLayoutTemplateJson.HasValue) model.TextOverlayJson = groupInfo.SlideLayoutTemplateJson.Value;
                }
            }
            else
            {
                model = CreateNewGroup(defaultTitle);
            }

            return model;
        }

        private void OnTextOverlayChanged(TextOverlayState overlay)
        {
            // An overlay without a clip id matches no row, so it is ignored.
            var found = Items.FirstOrDefault(row => overlay.Data?.Clip?.Id != null && row.GetModel().Data.CustomerClip.Id == overlay.Data.Clip.Id);
            if (found == null)
            {
                return;
            }

            found.Sync(overlay);
            OnTextOverlayChangedInternal(found, overlay);
        }

        protected virtual void OnTextOverlayChangedInternal(CustomerClipRowBaseViewModel item, TextOverlayState overlay)
        {
        }

        protected Task SaveClonedLocalCaptureEvents(IEnumerable<CustomerClipState> clips)
        {
            return _editRelatedDataHelper.SaveClonedLocalCaptureEvents(clips);
        }

        protected async Task SaveClipsOverlay(IEnumerable<CustomerClipState> clips)
        {
            var overlaysWithClipIds = await _editRelatedDataHelper.SaveClipsOverlay(clips).ConfigureAwait(false);
            if (overlaysWithClipIds != null && overlaysWithClipIds.Any())
            {
                // The load event is raised only when the helper returns a non-empty set of
                // overlays with clip ids.
                EventManager.Raise<LoadTextOverlaysEvent, TextOverlaysEventArgs>(new TextOverlaysEventArgs(EditId, overlaysWithClipIds));
            }
        }

        protected void UpdateTotalDuration()
        {
            UInt64 totalDuration = 0;
            var durations = Items.Select(r => r.Duration).ToList();
            try
            {
                foreach (var d in durations)
                {
                    // Rows without a duration count as 0. For example, durations 1000, none and
                    // 500 add up to 1500.
                    totalDuration = checked(totalDuration + (d ?? 0));
                }
            }
            catch (OverflowException)
            {
                // If the clips get too long, we're just going to leave the TotalDuration where
                // it was and not publish the new value
            }

            // The property is set and the event published only when the value changes. Without an
            // Edit, the event is not published.
            if (totalDuration != TotalDuration)
            {
                TotalDuration = totalDuration;

                if (Edit != null)
                {
                    EventManager.GetEvent<TotalDurationChangedEvent>()
                        .Publish(new TotalDurationChangedEventArgs(Edit.TransientId, totalDuration));
                }
            }
        }

        public void RemoveMediaHandler(RemoveEditMediaEventArgs args)
        {
            // The request is skipped if another handler has already handled or cancelled it, if
            // this playlist can't be edited, or if the request is for a different edit.
            if (args.IsHandled || args.IsCancelled) return;
            if (!PlaylistType.CanEdit || EditId != args.EditId) return;

            var assetIds = new HashSet<string>(args.Assets.Select(x => x.AssetID));
            // This query is lazy, so the counts below and the confirmation callback each run it
            // again against the current Items.
            var assetsWithClips = Items.Where(r => r.GetModel().Data.CustomerClip?.MediaSources?.Any(ms => assetIds.Contains(ms.MediaIdentifier)) == true);
            // The request is marked handled before any dialog is shown, which stops other panels
            // from processing it too.
            args.IsHandled = true;

            if (!assetsWithClips.Any())
            {
                // No clip uses the assets, so no confirmation about clips is needed; only running
                // live captures are checked.
                EnsureNoLiveCaptures(args);
                return;
            }

            var message = string.Format(
                Strings.ConfirmDeleteAssets,
                args.Assets.Count() == 1 ? Strings.AssetSingle : Strings.AssetPlural,
                string.Join(", ", args.Assets.Select(x => x.Name)),
                assetsWithClips.Count(),
                assetsWithClips.Count() == 1 ? Strings.ClipSingle : Strings.ClipPlural);

            DialogService.ConfirmDialog(Strings.WarningTitle, message,
                result =>
                {
                    // Clip ids and sync ids are recorded whatever the answer. IsCancelled reflects
                    // a "no".
                    args.ClipIds = assetsWithClips.Select(c => c.Id).ToList();
                    args.ClipSyncIds = assetsWithClips.Select(c => c.SyncId).ToList();
                    args.IsCancelled = !result;
                    EnsureNoLiveCaptures(args);
                });
        }

        private void EnsureNoLiveCaptures(RemoveEditMediaEventArgs args)
        {
            var assetsWithRunningCapture = args.Assets.Where(asset => _liveCaptureStateService.CheckIsLiveCaptureRunning(asset.AssetID));

            // A second confirmation is shown only when the removal is still going ahead and one of
            // the assets has a live capture running. The confirmed event is then published from
            // the dialog callback, with IsCancelled set from that answer.
            if (!args.IsCancelled && assetsWithRunningCapture.Any())
            {
                DialogService.ConfirmDialog(
                    Strings.DeleteLiveCaptureAssetConfirmTitle,
                    Strings.DeleteLiveCaptureAssetConfirmMessage,
                    result =>
                    {
                        args.LiveCapturesToCancel = assetsWithRunningCapture.Select(c => c.AssetID).ToList();
                        args.IsCancelled = !result;

                        EventManager.GetEvent<RemoveEditMediaConfirmedEvent>().Publish(args);
                    });
            }
            else
            {
                // The event is published even when the request was cancelled, so listeners read
                // IsCancelled to decide what to do.
                EventManager.GetEvent<RemoveEditMediaConfirmedEvent>().Publish(args);
            }
        }

        private void MediaPlayerContentChanged(MediaPlayerCurrentItem currentItem)
        {
            // The content is stored before the refresh, because the refresh reads
            // CurrentPlaybackContent.
            CurrentPlaybackContent = currentItem.Content;
            RefreshPlayingClipIndication(currentItem.IsPlaying);
        }

        protected virtual void OnMediaPlayerContentChanged(IPlaybackContent content, CustomerClipRowBaseViewModel currentRow, bool isPlaying)
        {
        }

        private void RefreshPlayingClipIndication(bool isPlaying)
        {
            if (CurrentPlaybackContent == null)
                return;

            var clip = GetPlaybackClip(CurrentPlaybackContent);

            // PlaybackItem changes only while playing and when a row matches. The hook below is
            // still called with a null row when nothing matches.
            if (isPlaying && clip != null)
                PlaybackItem = clip;

            OnMediaPlayerContentChanged(CurrentPlaybackContent, clip, isPlaying);
        }

        protected CustomerClipRowBaseViewModel GetPlaybackClip(IPlaybackContent content)
        {
            if (content == null)
                return null;

            // Content with an empty Id is matched by TransientId if it is itself a row. Any other
            // content with an empty Id gives null.
            if (string.IsNullOrEmpty(content.Id))
            {
                if (content is CustomerClipRowBaseViewModel contentRow)
                {
                    return Items.FirstOrDefault(row => row.GetModel().TransientId == contentRow.GetModel().TransientId);
                }
            }

            return string.IsNullOrEmpty(content.Id) ? null : Items.FirstOrDefault(row => row.Id == content.Id);
        }

        protected async Task<IEnumerable<CustomerClipState>> GetClipsOrDefault(IEnumerable<CustomerClipState> clips, CancellationToken cancellation = default)
        {
            // A read-only playlist that was given clips uses them without fetching. In every other
            // case the clips are loaded from the data provider.
            if (!PlaylistType.CanEdit && clips != null)
            {
                return clips;
            }

            var response = await DataProvider.Clips.GetClips(Edit.Data.Id, Edit.Data.ClipCount, cancellation).ConfigureAwait(false);

            // An incomplete cache turns off clip-count updates until the next load. This also
            // makes the UpdateEditClipCount call below do nothing for this load.
            _canUpdateClipCount = !response.IncompleteCache;

            UpdateEditClipCount(response.Result.Count());

            if (response.IncompleteCache)
            {
                DialogService.MessageBox(
                    "Failed to load Edit",
                    "The content of this Edit has not been cached and will not display in this session because Editor is not connected to the server. "
                    + "Any content you add will merge with existing content after connectivity is established and the Edit is reopened. "
                    + "You may also close this Edit and reopen it while connected to cache it before going offline intentionally.");
            }

            return response.Result.ToList();
        }

        protected void UpdateEditClipCount(int count)
        {
            // The stored count is written and saved only for editable playlists, only when it
            // differs, and only while updates are allowed.
            if (PlaylistType.CanEdit && Edit.Data.ClipCount != count && _canUpdateClipCount)
            {
                Edit.Data.ClipCount = count;
                DataAggregator.Edits.Update([Edit]);

                RaiseInvalidateVisual();
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The _disposed flag makes repeated calls do nothing.
            if (_disposed) return;
            _disposed = true;

            // Clip-count updates are turned off, so a load that completes after disposal does not
            // write to the edit.
            _canUpdateClipCount = false;

            if (Edit != null)
            {
                BulkTextOverlayService.TryReleaseProvider(Edit.Data.Id);
            }

            base.Dispose(disposing);
        }

        public virtual IEnumerable<CustomerClipRowBaseViewModel> GetSelectedItems()
        {
            return SelectedItems;
        }

        protected virtual CustomerClipState GetClipStateForTransientEdit(CustomerClipRowBaseViewModel row)
        {
            // Returns the model of the clone made for the custom edit, not the model of the row
            // itself.
            return row.CloneForCustomEdit().GetModel();
        }
    }
}
