/*
 * Adds text, group and image slides to the edit's clip list, accepts image or compressed files
 * dropped onto the panel, keeps clip tags in line with event tag changes, and saves clip order. A
 * new slide starts in a dialog (AutoTitleService or the slide import dialog), becomes one or more
 * rows at an InsertPosition worked out from the selection and the SlidesPostOrder option, and then
 * goes through AddRows. AddRows takes a snapshot of the order, inserts the rows on the dispatcher,
 * and hands the rows and that snapshot to PersistInsertedRowsAsync. Order is saved as a map from
 * clip Id to Order through DataAggregator.Clips.Reorder. Options.Current.SlideOptions is shared
 * state: it supplies the default slide durations and takes back whatever duration the user chose.
 */
using Serilog;
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Threading.Tasks;
using DynamicData.Kernel;
using ReactiveUI;
using Pelberia.Client.Controls.Avalonia.DragDrop;
using Pelberia.Client.Data.Comparers;
using Pelberia.Client.Media;
using Pelberia.Editor.Infrastructure;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Infrastructure.Extensions;
using Pelberia.Editor.Infrastructure.Interfaces;
using Pelberia.Data;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Model.Extensions;
using Pelberia.Editor.Mvvm;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Model;
using Pelberia.Editor.ViewModel.Resources;
using Pelberia.Client;
using Pelberia.Editor.Services.Content;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Model.Services.Interfaces;
using Pelberia.Editor.Services.Sports;
using LanvaLix;
using LanvaLix.Editor;
using LanvaLix.Tagging;
using Pelberia.Editor.Data.Model;

namespace Pelberia.Editor.ViewModel.Panels
{
    public abstract partial class ContentPanelBaseViewModel : EditDataPanelBaseViewModel<CustomerClipRowBaseViewModel>,
        IEditViewSearchPanelViewModel, ISearchPanelFilterHost, IComponentWithParentDialog
    {
        public virtual async Task Unload()
        {
            // The order is saved before UnloadAsync runs, while Items still holds every row. Rows
            // whose clip has no Id are left out of the map by GetOrderOf.
            var clips = base.DataAggregator.Clips;
            var data = Edit.Data;
            IDictionary<string, uint> currentOrder = GetCurrentOrder();
            await clips.Reorder(data.Id, currentOrder);
            // Then the panel's teardown, which takes it out of the active panels and the app actions.
            await UnloadAsync();
        }

        protected override void OnEventTagsChanged(EventTagOperation tagOp)
        {
            // A null operation is ignored, and actions other than Updated and Removed fall through
            // the switch with no effect.
            if (tagOp == null) return;

            switch (tagOp.Action)
            {
                case EventTagOperation.OperationState.Updated:
                    // EventTagComparer decides which existing tags count as the same tag and
                    // therefore get replaced.
                    var comparer = EventTagComparer.Instance;
                    foreach (var tag in tagOp.Tags)
                    {
                        // Content of the tag's event takes the tag: an equal tag it carries is
                        // replaced by it, else it is added. Content of other events is left alone.
                        ITaggableContent[] contents = Items.OfType<ITaggableContent>()
                                                           .Where(c => SportEventRefEqualityComparer.Instance.Equals(c.EventRef, tag.Event))
                                                           .ToArray();
                        foreach (var content in contents)
                        {
                            // Matches are copied to an array before removal starts, so removal
                            // never runs while content.Tags is still being enumerated.
                            foreach (var existing in content.Tags.Where(t => comparer.Equals(t, tag)).ToArray())
                            {
                                content.RemoveTagInstance(existing);
                            }

                            // AddTag runs whether or not a match was removed. A content holding
                            // two equal copies ends with one copy, and a content holding none
                            // gains the tag.
                            content.AddTag(tag);
                        }
                    }
                    break;
                case EventTagOperation.OperationState.Removed:
                    // Removal matches by Id, so tags without an Id are skipped. Every taggable
                    // item that carries the Id loses that tag.
                    foreach (var tagId in tagOp.Tags.Where(t => t.HasId()).Select(t => t.Id))
                    {
                        ITaggableContent[] contents = Items.OfType<ITaggableContent>()
                                                           .Where(c => c.Tags.FirstOrDefault(t => t.Id == tagId) != null)
                                                           .ToArray();
                        if (contents.Any())
                        {
                            contents.ForEach(c => c.RemoveTagById(tagId));
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Both slide kinds need their scope permission and an editable playlist type.
        /// </summary>
        public virtual bool CanUseTitleSlides => ScopeAccess.TitleSlides && PlaylistType.CanEdit;

        public virtual bool CanUseGroupSlides => ScopeAccess.GroupSlides && PlaylistType.CanEdit;

        private Task DoAddGroupTextSlide()
        {
            return AddTextSlide(GetIndexForNewGroupSlide(), true);
        }

        /// <summary>
        /// Export needs a loaded edit, a playlist type that is not a snapshot, and the export
        /// permission.
        /// </summary>
        public virtual bool CanExportEdit => Edit != null && !PlaylistType.IsSnapshot && HasExportEditsPermission;

        private Task DoAddGroupImageSlideFromFile() => AddImageSlideFromFile(GetIndexForNewGroupSlide(), true, Enumerable.Empty<string>());

        /// <summary>
        /// Group slides use the group dialog. Other slides go through AddTextSlideInternal, which
        /// in the base class returns none, so nothing is added unless a subclass overrides it. Only
        /// group slides save their duration and get cued at the start of the first new row.
        /// </summary>
        public async Task AddTextSlide(InsertPosition index, bool isGroup)
        {
            (bool DialogOk, AutoTitleEditResult? Result) res;
            if (isGroup)
            {
                res = await AddGroupInternal();
            }
            else
            {
                var slide = await AddTextSlideInternal(AutoTitleEditParam.CreateForSlide(Strings.TitleSlideText, string.Empty,
                    Options.Current.SlideOptions.GetDuration(false), isGroup: false, showDuration: true));
                // The Optional is turned into the same tuple shape the group branch uses, so both
                // branches share the code below.
                res = slide.HasValue ? (true, slide.Value) : (false, null);
            }
            if (res.DialogOk)
            {
                // Result is non-null here because DialogOk is true only when the dialog returned a
                // value.
                if (isGroup && res.Result.Duration.HasValue)
                {
                    await SaveSlideDurationAsync(res.Result.Duration.Value, isGroup);
                }
                var addRows = await AddRows(index, isGroup, true, res.Result);
                if (isGroup)
                {
                    CueClip(addRows.FirstOrDefault(), CuePosition.Start);
                }
            }
        }

        private async Task SaveSlideDurationAsync(ulong duration, bool isGroup)
        {
            // SlideOptions is replaced with a modified copy rather than changed in place, then
            // saved. The chosen duration becomes the next default that GetDuration(isGroup)
            // returns.
            Options.Current.SlideOptions = Options.Current.SlideOptions.With(options =>
            {
                options.SetDuration(duration, isGroup);
            });
            await Configuration.SaveSlidesOptions();
        }


        private async Task<IEnumerable<CustomerClipRowBaseViewModel>> AddRows(InsertPosition index, bool isGroup, bool select, AutoTitleEditResult result)
        {
            // A missing duration becomes 0, and 0 selects the scroll-and-cue branch below for
            // groups.
            ulong duration = result.Duration.ValueOrDefault();
            // One row per copy the dialog asked for, all at the same position and with the
            // dialog's title, description, slide layout template and duration.
            var rows = await CreateRowsAsync(index, result, isGroup, select);

            // For a zero-duration group, the last row in Items is scrolled into view and cued at
            // its end. When index is not at the end of the list, that row is not one of the new
            // rows.
            if (isGroup && duration == 0)
            {
                await Dispatcher.InvokeAsync(() => RaiseScrollIntoView(Items[Items.Count - 1], false));
                CueClip(Items[Items.Count - 1], CuePosition.End);
            }

            return rows;
        }

        /// <summary>
        /// Works like the group branch of AddTextSlide, but always inserts a group.
        /// </summary>
        protected async Task AddGroup(InsertPosition index)
        {
            (bool dialogOk, AutoTitleEditResult result) = await AddGroupInternal();
            if (dialogOk)
            {
                if (result.Duration.HasValue)
                {
                    await SaveSlideDurationAsync(result.Duration.Value, true);
                    }

                var rows = await AddRows(index, true, true, result);
                CueClip(rows.FirstOrDefault(), CuePosition.Start);
            }
        }

        private async Task<(bool DialogOk, AutoTitleEditResult? value)> AddGroupInternal()
        {
            // The default duration comes from the group slide options, which
            // SaveSlideDurationAsync keeps updated.
            ulong duration = Options.Current.SlideOptions.GetDuration(isGroup: true);

            var editParam = AutoTitleEditParam.CreateForSlide("Group", string.Empty, duration, true, true, true);

            // showCopies is false, so the group dialog does not offer copies.
            Optional<AutoTitleEditResult> res = await ShowAutoTitleDialog(editParam, Strings.AddGroupTextSlide, false);
            return res.HasValue ? (true, res.Value) : (false, null);
        }

        private CustomerClipRowBaseViewModel CreateRow(InsertPosition index, string title, string comments, bool isGroup)
        {
            // The new clip has no Id yet. Its Order comes from the insert position in the proxy
            // view, and its tag list starts empty. Only Id is set on the edit reference, whereas
            // CreateCustomerClipState also sets Iid.
            var data = new EditorClip
            {
                CustomerClip = new CustomerClip
                {
                    Edit = new DocumentRef { Id = Edit.Data.Id },
                    Title = title,
                    Comments = comments,
                    IsGroup = isGroup,
                    Order = OrderingHelper.GetOrderAtInsertPosition(ItemsProxy, index),
                },
                Tags = new List<EventTag>()
            };
            var dataState = new CustomerClipState(data);
            return RowFactory.Create(dataState, Edit);
        }

        /// <summary>
        /// Produces the auto-title edit result for a new text slide. The base implementation returns none.
        /// </summary>
        /// <param name="autoTitleParam">The parameters used for generating the auto-title slide.</param>
        /// <returns>A task representing the resulting auto-title edit outcome.</returns>
        protected virtual Task<Optional<AutoTitleEditResult>> AddTextSlideInternal(AutoTitleEditParam autoTitleParam)
        {
            // Returning none makes the non-group branch of AddTextSlide a no-op in this class.
            return Task.FromResult(Optional.None<AutoTitleEditResult>());
        }

        private bool IsDroppableFile(string fileName)
        {
            return FileSystemHelper.IsImageFile(fileName, true) || FileSystemHelper.IsCompressedFile(fileName);
        }

        /// <summary>
        /// Transient or read-only panels reject every drop. Otherwise one droppable file is enough:
        /// dropping a.txt and b.png is accepted.
        /// </summary>
        public virtual bool CanAcceptDrop(FileNamesListData draggedData, DropData dropData = null) =>
            !IsTransient
            && CanEdit
            && draggedData != null
            && draggedData.FileNames.Any(IsDroppableFile);

        public virtual async Task AcceptDrop(DropData dropData, FileNamesListData draggedItems)
        {
            // The null-conditional comparison is true both for null items and for an empty list,
            // so either one returns early.
            if (dropData == null || draggedItems?.IsEmpty != false)
                return;

            // The drop point is mapped through the proxy, with Items.Count passed as the count.
            InsertPosition index = OrderingHelper.GetDropIndex(ItemsProxy, dropData, Items.Count);
            // Only droppable files go on, so in the a.txt and b.png example only b.png is
            // imported.
            IEnumerable<string> files = draggedItems.FileNames.Where(IsDroppableFile);

            // Dropped files always go in as non-group slides.
            await AddImageSlideFromFile(index, false, files);
        }

        /// <summary>
        /// Image slides are added through the slide import dialog (InsertSlidesAsync), which saves
        /// the chosen duration and inserts one slide per picked file in the dialog's order.
        /// </summary>
        protected Task AddImageSlideFromFile(
            InsertPosition index,
            bool isGroup,
            IEnumerable<string> presetFileNames)
            => InsertSlidesAsync(isGroup, presetFileNames, index);

        /// <summary>
        /// The row is added and selected at index before a high-priority media sync job is
        /// scheduled for it. The row carries the image to upload in ImageToUpload.
        /// </summary>
        private async Task<SlideRowViewModel> InsertImageSlide(
            InsertPosition index,
            ImportSlideDialogViewModel dialogViewModel,
            IImageFileInfo imageFileInfo,
            bool isGroup)
        {
            CustomerClipState clip = CreateCustomerClipState(index, dialogViewModel, imageFileInfo, isGroup);
            SlideRowViewModel slideRow = CreateSlideRowViewModel(clip, dialogViewModel, imageFileInfo);

            await AddRows(index, true, slideRow);
            SyncJobsRegistry.ScheduleSyncJob(new MediaSyncRequest(slideRow, SyncJobPriority.High));

            return slideRow;
        }
        private SlideRowViewModel CreateSlideRowViewModel(CustomerClipState clip, ImportSlideDialogViewModel dialogViewModel, IImageFileInfo imageFileInfo)
        {
            // The cast relies on RowFactory returning a SlideRowViewModel for this clip state. Any
            // other row type throws InvalidCastException.
            SlideRowViewModel slideRow = (SlideRowViewModel)RowFactory.Create(clip, Edit);
            // Progress starts at zero for the upload the sync job performs.
            slideRow.DownloadProgress = 0;
            slideRow.ImageToUpload = imageFileInfo;
            // The dialog's duration is copied only when the dialog showed the duration field, so
            // otherwise the row keeps the duration RowFactory gave it.
            if (dialogViewModel.ShowDuration)
            {
                slideRow.Duration = dialogViewModel.Duration;
            }

            return slideRow;
        }

        private CustomerClipState CreateCustomerClipState(InsertPosition index, ImportSlideDialogViewModel dialogViewModel, IImageFileInfo imageFileInfo, bool isGroup)
        {
            // Unlike CreateRow, the edit reference here carries Iid as well as Id.
            var customerClip = new CustomerClip
            {
                Edit = new DocumentRef
                {
                    Id = Edit.Data.Id,
                    Iid = Edit.Data.Iid,
                },
                Title = imageFileInfo.Title,
                Comments = null,
                IsGroup = isGroup,
                Order = OrderingHelper.GetOrderAtInsertPosition(ItemsProxy, index)
            };

            var data = new EditorClip
            {
                CustomerClip = customerClip,
                Tags = new List<EventTag>()
            };
            var clip = new CustomerClipState(data);
            if (isGroup)
            {
                // Convert.ToUInt32 throws when the dialog duration falls outside the uint range.
                clip.Data.CustomerClip.GroupDuration = Convert.ToUInt32(dialogViewModel.Duration);
            }

            // The leading dot is stripped from the extension, so ".png" is stored as "png".
            // TrimStart removes every leading dot, so "..png" also becomes "png".
            clip.Data.CustomerClip.ImageType = imageFileInfo.Extension.TrimStart('.');
            return clip;
        }

        protected async Task<Optional<AutoTitleEditResult>> ShowAutoTitleDialog(AutoTitleEditParam autoTitleParam, string dialogTitle, bool showCopies)
        {
            // IsAddSlideInProgress stays true while the dialog is open and is cleared once the
            // service returns.
            IsAddSlideInProgress = true;
            var result = await AutoTitleService.ShowAutoTitleDialog(autoTitleParam, dialogTitle, showCopies);
            IsAddSlideInProgress = false;
            return result;
        }

        /// <summary>
        /// Renumbers rows 1..n and saves the result. With useSorted and an active proxy sort, the
        /// visible order is used; otherwise rows are ordered by their current Order. Excluded rows
        /// are neither renumbered nor saved. With fixGapsOnly, the save happens only when some
        /// number changed.
        /// </summary>
        protected virtual async Task UpdateClipsOrder(bool useSorted = false, bool fixGapsOnly = false, IReadOnlyCollection<CustomerClipRowBaseViewModel> excludedItems = null)
        {
            if (!PlaylistType.CanEdit)
                return;

            if (Items == null || Items.Count == 0)
                return;

            bool hasGaps = false;
            int order = 1;
            List<CustomerClipRowBaseViewModel> orderedItems = (useSorted && ItemsProxy.HasSort
                    ? ItemsProxy.ToList()
                    : Items.OrderBy(r => r.Order).ToList());
            if (excludedItems?.Count > 0)
            {
                orderedItems = orderedItems.Except(excludedItems).ToList();
            }

            orderedItems.ForEach(r =>
            {
                // Any mismatch sets hasGaps. Orders 1,3,4 become 1,2,3, and duplicates such as
                // 1,1,2 become 1,2,3. Orders 1,2,3 leave hasGaps false.
                hasGaps = hasGaps || !r.Order.Equals(order);
                r.Order = order++;
            });

            // The map is built after renumbering, so it carries the new values. Rows without an Id
            // are absent from it.
            var orderMap = GetOrderOf((excludedItems?.Count > 0) ? Items.Except(excludedItems) : Items);
            if (!fixGapsOnly || hasGaps)
            {
                await DataAggregator.Clips.Reorder(Edit.Data.Id, orderMap);
            }
        }

        protected IDictionary<string, uint> GetCurrentOrder()
        {
            return GetOrderOf(Items);
        }

        private async Task MakeRoomForNewRowsBeforeCreate(IReadOnlyCollection<CustomerClipRowBaseViewModel> newRows, IDictionary<string, uint> orderBeforeInsert)
        {
            // Does nothing with no new rows or no saved existing rows. It also does nothing when
            // the existing rows' orders match the snapshot taken before insertion. Otherwise it
            // saves the shifted orders of the existing rows only.
            if (newRows == null || newRows.Count == 0)
            {
                return;
            }

            HashSet<CustomerClipRowBaseViewModel> newRowsSet = newRows.ToHashSet();
            // New rows are excluded because they have no saved clip yet.
            var refreshedOrderBeforeInsert = GetOrderOf(Items.Where(item => !newRowsSet.Contains(item)));
            if (refreshedOrderBeforeInsert.Count == 0)
            {
                return;
            }

            if (AreOrdersEqual(orderBeforeInsert, refreshedOrderBeforeInsert))
            {
                return;
            }

            await DataAggregator.Clips.Reorder(Edit.Data.Id, refreshedOrderBeforeInsert).ConfigureAwait(false);
        }

        private static bool AreOrdersEqual(IDictionary<string, uint> first, Dictionary<string, uint> second)
        {
            // Two maps are equal when they have the same count and every key maps to the same
            // value in both. Entry order does not matter.
            return first.Count == second.Count && first.All(pair => second.TryGetValue(pair.Key, out var orderValue) && orderValue == pair.Value);
        }

        private static Dictionary<string, uint> GetOrderOf(IEnumerable<CustomerClipRowBaseViewModel> items)
        {
            // Clips with a null or empty Id are skipped. Two rows sharing an Id make ToDictionary
            // throw.
            var map = items.Select(c => c.GetModel().Data.CustomerClip)
                .Where(c => !string.IsNullOrEmpty(c.Id))
                .ToDictionary(c => c.Id, c => (uint)c.Order);
            return map;
        }

        public virtual void OnApplicationLicenseChanged(EventArgs args)
        {
            // The can-execute state of both group slide commands is evaluated again after a
            // license change.
            this.InvalidateCommands(AddGroupTitleSlideCommand, AddGroupSlideFromFileCommand);
        }

        protected Task DoAddTextSlide() => AddTextSlide(GetIndexForNewSlide(), false);

        private Task DoAddImageSlideFromFile() => AddImageSlideFromFile(GetIndexForNewSlide(), false, Enumerable.Empty<string>());

        private void DoExportEdit()
        {
            var panelDescriptor = GetDescriptor();
            // Raises an export request for this panel's descriptor without forcing the selection
            // as the default scope.
            EventManager.Raise<ShareEditRequestEvent, ShareEditRequestEventArgs>(new ExportEditRequestEventArgs(panelDescriptor,
                                                                                                                ShareEditRequestEventArgs.OperationType.Export,
                                                                                                                forceSelectionAsDefault: false));
        }

        protected virtual InsertPosition GetIndexForNewSlide()
        {
            // SelectedItems.FirstOrDefault gives the first item in selection order, not in list
            // order. If that item is not in the proxy, IndexOf returns -1 and the code falls back
            // to appending after the last visible row. With an empty proxy, that position is
            // After(-1).
            if (SelectedItems.Any())
            {
                int firstIndex = ItemsProxy.IndexOf(SelectedItems.FirstOrDefault());
                if (firstIndex != -1) return GetInsertPositionForIndex(firstIndex);
            }

            return InsertPosition.After(ItemsProxy.Count - 1);
        }

        protected virtual InsertPosition GetIndexForNewGroupSlide()
        {
            // Uses the same rule as GetIndexForNewSlide, and overrides may change either one
            // alone.
            if (SelectedItems.Any())
            {
                int firstIndex = ItemsProxy.IndexOf(SelectedItems.FirstOrDefault());
                if (firstIndex != -1) return GetInsertPositionForIndex(firstIndex);
            }

            return InsertPosition.After(ItemsProxy.Count - 1);
        }

        protected InsertPosition GetInsertPositionForIndex(int index)
        {
            // SlidesPostOrder.After inserts after the selected row. Any other value inserts before
            // it.
            return Options.Current.GeneralOptions.SlidesPostOrder == SlidesPostOrder.After ?
                InsertPosition.After(index)
                : InsertPosition.Before(index);
        }

        protected InsertPosition GetSelectedItemIndexAfter()
        {
            // Unlike GetIndexForNewSlide, there is no -1 check here. With no matching selection,
            // After(-1) is returned.
            return InsertPosition.After(ItemsProxy.IndexOf(SelectedItems.FirstOrDefault()));
        }

        protected InsertPosition GetSelectedItemIndexBefore()
        {
            return InsertPosition.Before(ItemsProxy.IndexOf(SelectedItems.FirstOrDefault()));
        }

        /// <summary>
        /// Computes a position for a new tagged clip.
        /// </summary>
        /// <remarks>
        /// When the edit uses chronological timeline playlist order, the position is computed from the media sources
        /// of the edit; otherwise the clip goes to the end of the list.
        /// </remarks>
        /// <param name="row">The row about to be added.</param>
        /// <returns>The insert position for the row.</returns>
        protected InsertPosition GetInsertPositionForNewTaggedClip(CustomerClipRowBaseViewModel row)
        {
            var editType = Edit?.Data.EditType;
            // Without chronological timeline order, the clip goes after the last visible row.
            if (!editType.UsesTimelineChronologicalPlaylistOrder())
            {
                return InsertPosition.After(ItemsProxy.Count - 1);
            }

            return OrderingHelper.GetChronologicalInsertPosition(ItemsProxy, row, Edit.Data.MediaSources);
        }

        protected void InitializeRows(CustomerClipRowBaseViewModel[] rows)
        {
            // Each row's model goes through the default sports content adapter. Watched-percent
            // support follows whether the current user owns the edit.
            ISportsContentAdapter contentAdapter = SportsContentAdapterFactory.GetDefault();
            rows.ForEach(r => contentAdapter.Process(r.GetModel()));
            rows.ForEach(r => r.SetIsWatchedPercentSupported(IsOwnedByCurrentUser));
        }

        public Task AddRows(bool select, params CustomerClipRowBaseViewModel[] rows) =>
            AddRows(InsertPosition.After(Items.Count - 1), select, rows);

        protected async Task<IDictionary<string, uint>> InsertRowsIntoGridAsync(InsertPosition index, bool select, CustomerClipRowBaseViewModel[] rows)
        {
            InitializeRows(rows);
            // The snapshot is taken before the rows are added, so the persist step can tell which
            // existing orders the insertion shifted.
            var orderBeforeInsert = GetCurrentOrder();
            await Dispatcher.InvokeAsync(() =>
            {
                // The UI-bound steps run on the dispatcher. The proxy is rebuilt only in the
                // default order, with active-panel change events suppressed during the rebuild.
                AddRowsWithUpdatingOrder(index, rows);
                if (IsDefaultOrder())
                {
                    using (SuppressActivePanelChangedEvent.GetScope())
                    {
                        ItemsProxy.BuildList(false); // So that the items are inserted into the list proxy
                    }
                }

                // rows.Last() throws when rows is empty.
                RaiseScrollIntoView(rows.Last(), select);
                RaiseAnimateNewItems(rows);
                RefreshGroupParents();
            }).ConfigureAwait(false);
            return orderBeforeInsert;
        }

        public virtual async Task AddRows(InsertPosition index, bool select, params CustomerClipRowBaseViewModel[] rows)
        {
            // The rows are inserted into the grid first, and only then saved together with the
            // order snapshot taken before insertion.
            var orderBeforeInsert = await InsertRowsIntoGridAsync(index, select, rows).ConfigureAwait(false);

            await PersistInsertedRowsAsync(rows, orderBeforeInsert).ConfigureAwait(false);
        }
    }
}
