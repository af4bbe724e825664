/*
 * Saves a batch of work items as new custom edits while showing job progress. For each item it
 * loads the clips, creates an edit record, clones the clips under that edit, and saves related
 * capture events and overlays. SaveAsync is the entry point, and a cancel request cancels its
 * token source, which is checked before and after each clip load. The run ends as succeeded,
 * canceled or failed, and a status event is raised when items were skipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Data;
using Pelberia.Data.Commands;
using Pelberia.Data.Utils;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Infrastructure.Interfaces;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Model.Extensions;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.Interfaces;
using Serilog;
using LanvaLix;
using LanvaLix.Editor;

namespace Pelberia.Editor.ViewModel.Events
{
    /// <summary>
    /// One edit to save: SourceEdit supplies the media sources, Title names the new edit, and
    /// GetClipsAsync loads the clips to copy under the given token.
    /// </summary>
    public sealed class SaveAsCustomEditWorkItem
    {
        public required CustomerEditState SourceEdit { get; init; }

        public required string Title { get; init; }

        public required Func<CancellationToken, Task<IReadOnlyList<CustomerClipState>>> GetClipsAsync { get; init; }
    }

    public sealed class SaveAsCustomEditDialogViewModel : JobProgressWindowViewModelBase
    {
        private readonly IDataAggregator _dataAggregator;
        private readonly IEditRelatedDataHelper _editRelatedDataHelper;
        private readonly IUserContext _userContext;
        private readonly IEventManager _eventManager;
        /// <summary>
        /// Set only while SaveAsync runs and null otherwise, so a cancel request between runs does
        /// nothing.
        /// </summary>
        private CancellationTokenSource? _cancellationTokenSource;

        public SaveAsCustomEditDialogViewModel(
            InfrastructureBroker infrastructureBroker,
            AppBroker appBroker,
            IJobProgressManager jobProgressManager,
            IDataAggregator dataAggregator,
            IEditRelatedDataHelper editRelatedDataHelper,
            IUserContext userContext,
            IEventManager eventManager)
            : base(infrastructureBroker, appBroker, jobProgressManager, "CustomEdit", "Cancel")
        {
            _dataAggregator = dataAggregator;
            _editRelatedDataHelper = editRelatedDataHelper;
            _userContext = userContext;
            _eventManager = eventManager;
            IsModal = false;
        }

        public async Task SaveAsync(
            IReadOnlyList<SaveAsCustomEditWorkItem> items,
            int skippedCount,
            PanelDescriptor? panelDescriptor = null)
        {
            // A null or empty batch returns before any job state is touched, so no progress or
            // skipped count is shown.
            if (items == null || items.Count == 0)
                return;

            ItemsCount = items.Count;
            CanCancel = true;
            Completed = false;
            _cancellationTokenSource = new CancellationTokenSource();

            ReportStage(0, "Preparing...");

            try
            {
                for (var i = 0; i < items.Count; i++)
                {
                    _cancellationTokenSource.Token.ThrowIfCancellationRequested();

                    var item = items[i];
                    // Integer division of the full range: with 3 items, item index 1 starts at 33
                    // percent.
                    var progressBase = i * 100 / items.Count;
                    ReportStage(progressBase, GetProgressMessage(items.Count, i, item.Title, "Loading clips..."));

                    var clipStates = await item.GetClipsAsync(_cancellationTokenSource.Token).ConfigureAwait(false);
                    _cancellationTokenSource.Token.ThrowIfCancellationRequested();

                    // Midpoint of the item's share: with 3 items, 50 / 3 is 16, so item index 1
                    // shows 49 percent.
                    ReportStage(progressBase + 50 / items.Count, GetProgressMessage(items.Count, i, item.Title, "Saving Custom Edit..."));
                    await CreateCustomEditAsync(item.SourceEdit, item.Title, clipStates, panelDescriptor).ConfigureAwait(false);
                }

                var completionMessage = GetCompletionMessage(items.Count, skippedCount);
                // Skipped timelines are reported in Info and as a status event; when none were
                // skipped, only the success message is shown.
                if (skippedCount > 0)
                {
                    Info = completionMessage;
                    _eventManager.Raise<StatusInfoEvent, StatusInfoEventArgs>(new StatusInfoEventArgs
                    {
                        InfoMessage = completionMessage
                    });
                }

                CompleteJob(GetSuccessMessage(items.Count), true);
            }
            catch (OperationCanceledException)
            {
                // Cancellation marks the job unsuccessful and is swallowed, so the caller's await
                // completes normally.
                CompleteJob("Save As Custom Edit canceled.", false);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Save As Custom Edit failed");
                CompleteJob("Unable to save one or more Custom Edits.", false);
                // Other errors mark the job failed and are rethrown; edits saved before the error
                // are not removed.
                throw;
            }
            finally
            {
                // Cleared after every run, so a later cancel request finds null.
                _cancellationTokenSource.Dispose();
                _cancellationTokenSource = null;
            }
        }

        protected override void OnCancelRequested()
        {
            _cancellationTokenSource?.Cancel();
        }

        private async Task CreateCustomEditAsync(
            CustomerEditState sourceEdit,
            string editName,
            IReadOnlyList<CustomerClipState> clipStates,
            PanelDescriptor? panelDescriptor)
        {
            // Sport and user come from the current user context, and the media sources are carried
            // over from the source edit.
            var newEdit = new CustomerEdit
            {
                Title = editName,
                Sport = new DocumentRef(_userContext.Current.DefaultSport.Id),
                EditType = EditType.Custom,
                User = _userContext.Current.ToRefModel(),
                ClipCount = clipStates.Count,
                MediaSources = sourceEdit.Data.MediaSources
            };

            var editState = new CustomerEditState(newEdit);
            // The edit is created before its clips, which reference newEdit.Id.
            await _dataAggregator.Edits.Create(editState).ConfigureAwait(false);

            // Duplicate clip states are dropped, and each remaining one is cloned with reset ids
            // and pointed at the new edit.
            var clips = clipStates
                .Distinct()
                .Select(r => (CustomerClipState)r.Clone(resetIds: true))
                .Tap(c => c.Data.CustomerClip.Edit = new DocumentRef(newEdit.Id))
                .ToList();

            // Order of saves: cloned capture events first, then the clips, then their overlays.
            await _editRelatedDataHelper.SaveClonedLocalCaptureEvents(clips).ConfigureAwait(false);

            await _dataAggregator.Clips.Create(clips).ConfigureAwait(false);
            await _editRelatedDataHelper.SaveClipsOverlay(clips).ConfigureAwait(false);

            // Raises NewEditCreatedEvent with the new edit's Id and the optional panel descriptor.
            _eventManager.Raise<NewEditCreatedEvent, EditPanelDataEventArgs>(new EditPanelDataEventArgs(EditType.Custom)
            {
                EditId = newEdit.Id,
                Panel = panelDescriptor
            });
        }

        /// <summary>
        /// A single item omits the counter, as in "Loading clips... Game" versus "Loading clips...
        /// Game (2 of 3)".
        /// </summary>
        private static string GetProgressMessage(int totalCount, int index, string title, string action)
        {
            return totalCount == 1
                ? action + " " + title
                : $"{action} {title} ({index + 1} of {totalCount})";
        }

        private static string GetSuccessMessage(int savedCount)
        {
            return savedCount == 1
                ? "Custom Edit saved successfully."
                : $"{savedCount} Custom Edits saved successfully.";
        }

        private static string GetCompletionMessage(int savedCount, int skippedCount)
        {
            var custom = savedCount == 1 ? "Custom Edit" : "Custom Edits";
            var synergy = skippedCount == 1 ? "timeline was" : "timelines were";
            // For 2 saved and 1 skipped this gives "Saved 2 Custom Edits. 1 Synergy timeline was
            // skipped."
            return $"Saved {savedCount} {custom}. {skippedCount} Synergy {synergy} skipped.";
        }
    }
}
