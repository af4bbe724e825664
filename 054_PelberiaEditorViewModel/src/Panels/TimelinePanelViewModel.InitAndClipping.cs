/*
 * Sets up the timeline panel once an edit opens and finishes clips cut by tagging. Init subscribes
 * to editor events, sets timeline capabilities from the edit type and live state, and runs the
 * base initialisation before loading the clips. It then wires timeline UI events, player position
 * tracking and duration publishing. Depending on the filter reference, it may jump to the live
 * head or start a team-source asset in the player. CompleteClippingEvent ends a clip's creation,
 * lets the base close it, links overlapping instance events and stores the clip.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

using Avalonia.Threading;
using DynamicData;
using DynamicData.Binding;
using DynamicData.Kernel;

using ReactiveUI;
using Serilog;
using Pelberia.Client.Controls.Avalonia.DragDrop;
using Pelberia.Client.Controls.Timeline;
using Pelberia.Client.Media.Services;
using Pelberia.Client.Skia.Services;
using Pelberia.Data;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Infrastructure.Extensions;
using Pelberia.Editor.Infrastructure.Mvvm;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Content;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Model.Extensions;
using Pelberia.Editor.Model.Tagging;
using Pelberia.Editor.Mvvm;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.ViewModel;
using Pelberia.Editor.ViewModel.ViewModel.Abstract;
using Pelberia.Editor.ViewModel.ViewModel.DragDrop;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Abstract;
using LanvaLix.Editor;

using static Pelberia.Editor.Model.Extensions.ApiModelExtensions;

namespace Pelberia.Editor.ViewModel.Panels;

public sealed partial class TimelinePanelViewModel :
TimelineContentViewModelWithClips<TimelineViewModel>,
IDragDropTarget<ItemsSelectionData<SacsGameDragDropData>>,
IShotChartPanel
{
    private async Task Init(CustomerEditState edit, IEnumerable<CustomerClipState> clips, CancellationToken cancellation, EditFilterReference editFilterRef)
    {
        // Every subscription goes into Disposables so it ends with the panel; these are made
        // before the first await.
        Disposables.Add(EventManager.GetEvent<CreateContentRowEvent>().SubscribeAsync(CreateContentRowEventHandler));
        Disposables.Add(EventManager.GetEvent<MediaTransitionEvent>().Subscribe(OnMediaTransition, ThreadOption.UIThread));
        Disposables.Add(EventManager.GetEvent<AppendMediaToEditEvent>().Subscribe(AppendMediaToEditHandler, ThreadOption.PublisherThread));
        Disposables.Add(EventManager.GetEvent<JumpToLiveVideoHeadEvent>().Subscribe(OnJumpToLiveVideoHead));
        Disposables.Add(_liveVideoService.RegisterAssetsChangesObserver(edit));
        // Because && binds tighter than ||, this is true for standard edits, and for live edits
        // only while no game is live.
        Timeline.UseAutoClock = edit.Data.EditType == EditType.Standard || edit.Data.EditType == EditType.Live && !edit.GetIsLiveGame();
        // Segments and bookmarks are allowed on the edits whose bridge loads and stores them (the
        // team's timelines over their video: team-source and video edits) once no game is live.
        Timeline.CanHaveSegments = edit.Data.EditType is EditType.Live or EditType.Hls && !edit.GetIsLiveGame();
        Timeline.CanHaveBookmarks = Timeline.CanHaveSegments;
        await Init(edit).ConfigureAwait(false);
        // Edit is read only after the base initialisation above; if Edit is null the
        // null-conditional yields null, so HasCustomPerspectives is false.
        HasCustomPerspectives = Edit?.Data.EditType is EditType.Schedule or EditType.Standard or EditType.Live;
        await LoadContent(clips, cancellation);
        // A load cancelled through the token stops here, before any timeline handlers or
        // subscriptions are attached.
        cancellation.ThrowIfCancellationRequested();
        Timeline.IncidentActivated += (sender, args) => PlayActivatedItem();
        Timeline.RowActivated += () =>
        {
            // Activating a row activates its earliest incident by Position; a row with no
            // incidents leaves the activated incident null.
            var firstIncident = Timeline.ActivatedRow.Incidents.OrderBy(i => i.Position).FirstOrDefault();
            Timeline.ActivatedIncident = firstIncident;

            SelectOnlyPlayingIncidentWithSelectionSynchronization();
        };
        Timeline.IncidentSelectionChanged += () =>
        {
            DisableSelectionSyncIfSelectionMovedAwayFromPlayback();
            // Command re-evaluation is posted to the dispatcher instead of running inside the
            // selection handler.
            Dispatcher.BeginInvoke(() => DeleteClipsCommand.Invalidate());
        };
        Timeline.SelectionChanged += OnSelectionChanged;
        Timeline.Scroll.Scrolled += args =>
        {
            // Any scroll of the timeline turns follow-playhead off, so the view stops jumping back
            // to the playhead.
            if(IsFollowPlayheadActive)
            {
                Dispatcher.BeginInvoke(() => IsFollowPlayheadActive = false);
            }
        };

        _seekingAwarePositionUpdater.Subscribe();
        // Positions reach the seeking-aware updater, subscribed just above, only while this edit
        // is playing; repeated equal positions are dropped.
        Disposables.Add(PlayerState.WhenAnyValue(p => p.Position)
                            .Where(_ => IsPlayingActiveEdit)
                            .DistinctUntilChanged()
                            .Subscribe(_ => _seekingAwarePositionUpdater.UpdatePosition(PlayerState.Position, CurrentPlaybackContent)));

        // Each duration change is published as a total-duration event keyed by the edit's
        // transient id; changes arriving while Edit is null are filtered out.
        Disposables.Add(this.WhenAnyValue(_ => _.Timeline.Timing.Duration)
                            .Where(a => Edit != null)
                            .SubscribeOn(TaskPoolScheduler.Default)
                            .Subscribe(duration => EventManager.GetEvent<TotalDurationChangedEvent>().Publish(new TotalDurationChangedEventArgs(Edit.TransientId, Convert.ToUInt64(duration)))));

        Dispatcher.BeginInvoke(() =>
        {
            this.InvalidateCommands(CreateCustomerEditCommand, ToggleFlagClipsCommand);
            DeleteClipsCommand.Invalidate();
        });

        var assets = Edit.Data.GetAssets();
        // Opening from a live-game filter moves straight to the live head of this edit.
        if(editFilterRef is OpenLiveGameFilterReference)
            OnJumpToLiveVideoHead(new JumpToLiveVideoHeadEventArgs(EditId));

        // A team-source filter with at least one asset loads the first asset into the player from
        // its start; the filter's AutoPlay drives both autoplay and the live preview.
        if(editFilterRef is TeamSourceEditFilterReference teamSourceEdit && assets.Any())
        {
            EventManager.GetEvent<MediaPlayerLoadContentEvent>().Publish(new MediaPlayerLoadContentEventArgs(StreamPlaybackMode.FromStart)
            {
                Content = new StreamMediaPlaybackSource(assets.First(), teamSourceEdit.MediaTitle),
                Panel = GetDescriptor(),
                EditType = Edit?.Data.EditType,
                PlaylistType = PlaylistType,
                AutoPlay = teamSourceEdit.AutoPlay,
                StartWithLivePreview = teamSourceEdit.AutoPlay
            });
        }

        InitSubscriptionsAfterLoad();

        // The scale limits are set on the dispatcher after content and subscriptions are in place.
        Dispatcher.BeginInvoke(() =>
        {
            Timeline.Timing.SetMaxScale();
            Timeline.Timing.SetMinScale();
        });
    }

    private async Task CompleteClippingEvent(ComleteTagClippingEventArgs args)
    {
        // If no target clip is found, the completion event is ignored.
        var clip = FindTargetClip(args);

        if(clip is not null)
        {
            // The creating flag is cleared and the bridge told that cutting ended before the base
            // handling runs.
            clip.GetModel().IsGettingCreated = false;
            _bridge.OnClipCuttingEnded(clip);

            // The base handling closes the clip at the tagged position and stores its capture
            // timing.
            await base.OnCompleteTagClipping(args);
            
            // The event is read after that has been awaited, so any data it set on the clip is
            // already there.
            var capturedEvent = clip?.GetModel()?.Data?.CustomerEvent;
            if(capturedEvent is not null)
            {
                // Ids of instance events overlapping the captured event are collected first, then
                // used to update the manual events before the clip's data is stored through the
                // aggregator.
                var overlappedEventIdsToUpdate = GetOverlappingInstanceEvents(capturedEvent)
                                                .Select(ev => ev.Id)
                                                .ToArray();

                await UpdateManualEventsWithRelatedInstanceEvents(overlappedEventIdsToUpdate, capturedEvent);
                await DataAggregator.Clips.Update(new[] { new CustomerClipState(clip.GetModel().Data) });
            }
        }
    }
}
