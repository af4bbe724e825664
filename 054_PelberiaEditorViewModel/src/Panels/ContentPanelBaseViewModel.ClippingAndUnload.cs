/*
 * Finishes tag-driven clip creation, marks the clip that is currently playing, tears the panel
 * down on unload and starts export of the edit. CompleteTagClipping closes a clip at a given
 * position, raises an AddTagEvent for any added tags and writes the same end into the source
 * event's default timing. UnloadAsync first closes unfinished manual clips and transient stream
 * timings at the player's position, but only for a non-transient edit that PanelManager does not
 * report as active for this placement. It then cancels sync jobs, disposes the clips, raises
 * PanelUnloadedEvent and disposes the panel, so nothing should use the panel afterwards. Publish
 * checks the title and clip durations before raising ExportEditEvent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Pelberia.Data;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Infrastructure.Interfaces;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Model.Tagging;
using Pelberia.Editor.Services;
using Pelberia.Editor.Services.Sports;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Panels.Timeline;
using LanvaLix.Assets;
using LanvaLix.Editor;

namespace Pelberia.Editor.ViewModel.Panels
{
    public abstract partial class ContentPanelBaseViewModel : EditDataPanelBaseViewModel<CustomerClipRowBaseViewModel>,
                                        IEditViewSearchPanelViewModel, ISearchPanelFilterHost, IComponentWithParentDialog
    {
        private async Task CompleteTagClipping(ComleteTagClippingEventArgs args)
        {
            // If no clip matches the args, the method returns at once, so no tag event is raised
            // and no timing is saved.
            CustomerClipRowBaseViewModel? targetClip = FindTargetClip(args);
            if (targetClip == null)
            {
                return;
            }

            targetClip.GetModel().IsGettingCreated = false;
            ((ITaggingClip)targetClip).SetEndPosition(args.Position, true);

            // The timing chosen is the first whose DurationType equals the enum's default value.
            // It is null when the source is not a HyperAsset or has no such timing, and then the
            // save below is skipped.
            LocalCaptureEvent? captureEvent = targetClip.GetModel().Data?.CustomerEvent;
            EventTiming? eventTiming = (captureEvent?.VideoSource as HyperAsset)?.EventTimings?.FirstOrDefault(t =>
                t.DurationType == default(EventTimingDurationType));

            // Tags are raised only when AddedTags is non-empty and the clip implements
            // ITaggableContent, with that clip's TagId as the single target.
            if (args.AddedTags.Any() && targetClip is ITaggableContent taggableContent)
            {
                EventManager.Raise<AddTagEvent, TagActionEventArgs>(new TagActionEventArgs
                {
                    TaggableContentIds = new[] { taggableContent.TagId },
                    Tags = args.AddedTags,
                    Panel = GetDescriptor()
                });
            }

            if (eventTiming != null)
            {
                // The position is taken as milliseconds, so 90500 gives an end time of 1 min 30.5
                // s, and the whole capture event is then saved.
                eventTiming.EndTime = TimeSpan.FromMilliseconds(args.Position);
                await DataAggregator.LocalCaptureEvents.Update(captureEvent);
            }
        }

                #region Media Item

        private async Task SetCurrentPlayingClip()
        {
            // Only the first value emitted by MediaPlayerContent is used. It is applied directly
            // when already on the dispatcher thread and marshalled onto that thread otherwise.
            MediaPlayerCurrentItem? currentItem = await MediaPlayerCurrentItem.MediaPlayerContent.FirstOrDefaultAsync();

            if (Dispatcher.CheckAccess())
            {
                ApplyCurrentPlayingClipIndication(currentItem);
            }
            else
            {
                await Dispatcher.InvokeAsync(() => ApplyCurrentPlayingClipIndication(currentItem));
            }
        }

        #endregion

        public async Task UnloadAsync()
        {
            // Transient playlists and panels without an edit skip closing clips and timings, but
            // the cleanup after this block still runs.
            if (!PlaylistType.IsTransient && Edit != null)
            {
                // While the edit is reported active for this placement, open clips and timings are
                // left untouched.
                bool isPlaying = PanelManager.HasActiveEdit(EditId, null, Placement);
                if (!isPlaying)
                {
                    // Every unfinished manual clip gets the same end, the player's absolute
                    // position at unload, and all of them are saved in one batch update.
                    double currentPosition = PlayerState.AbsolutePosition;
                    ITaggingClip[] unfinishedManualClips = GetUnfinishedManualClips();
                    if (unfinishedManualClips.Any() == true)
                    {
                        unfinishedManualClips.ForEach(c => c.SetEndPosition(currentPosition, true));

                        // ConfigureAwait(true) keeps the code after this await on the UI
                        // thread.
                        await DataAggregator.Clips.Update(unfinishedManualClips
                                .OfType<CustomerClipRowBaseViewModel>()
                                .Select(c => c.GetModel())
                                .ToArray())
                            .ConfigureAwait(true);
                        // Stops the tagging animations of the requesters whose clips were just
                        // closed.
                        EventManager.GetEvent<RefreshTaggingAnimationsEvent>()
                            .Publish(new RefreshTaggingAnimationsEventArgs
                            {
                                RequesterIds = unfinishedManualClips.Select(x => x.RequesterId),
                                StartAnimation = false
                            });
                    }

                    // The items are copied into a list before iterating, because clips are
                    // disposed inside the loop.
                    var autoPositionClips =
                        Items.OfType<AutoPositionStreamClipRowViewModel>().ToList();
                    foreach (AutoPositionStreamClipRowViewModel autoPositionClip in autoPositionClips)
                    {
                        if (autoPositionClip.GetModel().Data?.CustomerEvent?.VideoSource is HyperAsset hyperAsset)
                        {
                            var transientTiming = hyperAsset.EventTimings?.FirstOrDefault(t =>
                                t.DurationType == EventTimingDurationType.BasedOnTransientTimingOfProvider);
                            if (transientTiming != null)
                            {
                                // A null EndTime becomes 0, and the value is read as milliseconds,
                                // so 120000 gives 2 minutes. A clip is disposed only after its
                                // event is saved, and only when a transient timing was found.
                                transientTiming.EndTime =
                                    TimeSpan.FromMilliseconds((Convert.ToDouble(
                                        autoPositionClip.EndTime.GetValueOrDefault())));
                                await DataAggregator.LocalCaptureEvents.Update(
                                    autoPositionClip.GetModel().Data.CustomerEvent);

                                autoPositionClip.Dispose();
                            }
                        }
                    }
                }
            }

            // An edit counts as new when Edit.Data.Id is null or empty, and that flag is passed
            // along when the items' sync jobs are cancelled.
            if (PlaylistType != null && Edit != null)
            {
                bool isNewEdit = string.IsNullOrEmpty(Edit.Data.Id);
                SyncJobsRegistry.CancelSyncJobs(Items, isNewEdit, "Edit unloaded");
            }

            // Clips are unregistered and disposed before the unload event is raised with this
            // panel's descriptor, and the panel disposes itself last.
            this.UnregisterTextOverlayAndDisposeClips(Items);
            EventManager.Raise<PanelUnloadedEvent, PanelEventArgs>(new PanelEventArgs(GetDescriptor()));
            Dispose();
        }

        private async Task Publish(ShareEditRequestEventArgs args)
        {
            // Export is refused with a message box when the edit has no title, or when any clip
            // has no duration yet.
            if (string.IsNullOrEmpty(Edit.Data.Title))
            {
                DialogService.MessageBox(Resources.Strings.SaveEditErrorTitle, Resources.Strings.CustomEditNoTitleMessage);
                return;
            }

            bool isAnyClipWithoutDuration = Items.Any(c => c.Duration is null);
            if (isAnyClipWithoutDuration)
            {
                DialogService.MessageBox(Resources.Strings.SaveEditErrorTitle, $"{Resources.Strings.SaveEditErrorMessage} {Resources.Strings.CustomEditNotClippedMessage}");
                return;
            }

            // The view at SelectedViewIndex is used when it is in range, and the first view
            // otherwise, so with 2 views and index 3 view 0 is taken. With no views at all, the
            // provider builds one from the user, edit type and configuration data collected from
            // the clips.
            PlaylistView? selectedView = Views.Count > SelectedViewIndex
                ? Views.ElementAt(SelectedViewIndex)
                : Views.FirstOrDefault();
            if (selectedView == null)
            {
                IDictionary<string, string> configurationData =
                    GetConfigurationDataFromClips(Items.Select(vm => vm.GetModel()).ToList());
                selectedView = PlaylistViewsProvider.GetView(User, Edit.Data.EditType, configurationData);
            }

            var clips = Items.Select(vm => vm.GetModel().Data).ToList();
            // The export flags whether the collector has no clip selected. ForceSelectionAsDefault
            // defaults to false and CanExportFullEdit to true when args is not an
            // ExportEditRequestEventArgs.
            EventManager.Raise<ExportEditEvent, ExportEditEventArgs>(
                new ExportEditEventArgs(Edit, clips, null, GetExportCollector(), PlaylistType, selectedView,
                    !GetExportCollector().IsAnyClipSelected(),
                    (args as ExportEditRequestEventArgs)?.ForceSelectionAsDefault ?? false,
                    (args as ExportEditRequestEventArgs)?.CanExportFullEdit ?? true));
        }
    }
}
