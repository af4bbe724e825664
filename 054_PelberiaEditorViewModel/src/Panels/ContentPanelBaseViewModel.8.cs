using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Avalonia.Media;
using DynamicData;
using DynamicData.Alias;
using DynamicData.Aggregation;
using DynamicData.Binding;
using DynamicData.Kernel;
using DynamicData.PLinq;
using ReactiveUI;
using Serilog;
using Pelberia.Client.Media.Sync;
using Pelberia.Data;
using Pelberia.Data.Utils;
using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Infrastructure.Extensions;
using Pelberia.Editor.Infrastructure.Mvvm;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Model.Extensions;
using Pelberia.Editor.Model.Tagging;
using Pelberia.Editor.ViewModel.Extensions;
using Pelberia.Client.Telemetry;
using Pelberia.Editor.ViewModel.Telemetry;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Model;
using Pelberia.Editor.ViewModel.Resources;
using Pelberia.Editor.ViewModel.Services.HotKeys;
using Pelberia.Editor.ViewModel.Timeline;
using LanvaLix.Editor;
using LanvaLix.Sport;
using SkiaSharp;
using LanvaLix.Tagging;

namespace Pelberia.Editor.ViewModel.Panels;

public abstract partial class ContentPanelBaseViewModel
    : EditDataPanelBaseViewModel<CustomerClipRowBaseViewModel>, IEditViewSearchPanelViewModel, ISearchPanelFilterHost, IComponentWithParentDialog
{
    private sealed class ClipPasteTarget
    {
        public InsertPosition Position { get; init; }

        public string? NewGroupTitle { get; init; }
    }

    public event EventHandler<TaggableContentListingEventArgs>? TagsAppended;

    protected virtual void OnTagsAppendedToClip(IReadOnlyList<EventTagClipTuple> newEvents)
    {
        // Clip ids and tags are de-duplicated, since one clip may receive several tags and one tag
        // may go to several clips.
        TagsAppended?.Invoke(this, new TaggableContentListingEventArgs(GetDescriptor(), newEvents.Select(item => item.ClipContent.Id).Distinct().ToArray())
        {
            Tags = newEvents.Select(item => item.EventTag).Distinct().ToArray()
        });
    }

    /// <summary>
    /// Adds the tags of the given operation to the matching taggable content when this panel is the target
    /// </summary>
    public virtual async Task PopulateTagsAsync(TagActionEventArgs args)
    {

        if (args?.Tags is not null && args.Panel is not null && args.Panel.Equals(GetDescriptor()))
        {
            var eventTags = new List<EventTag>();
            var newEvents = new List<EventTagClipTuple>();

            foreach (var tag in args.Tags)
            {
                foreach (var child in GetTaggableContentForTag(args.TaggableContentIds, tag))
                {

                    // Each clip gets its own clone of the tag, so setting Event, Game and Owner
                    // below never changes the shared template tag or another clip's copy.
                    var actualTag = tag.CloneJson()!;

                    child.AddTag(actualTag);
                    actualTag.Event = child.EventRef;
                    // Only the game id is carried over into a new reference; a clip without a game
                    // leaves the tag's game at its default.
                    actualTag.Game = child.GameRef is null ? default : new GameRef { Id = child.GameRef.Id };
                    actualTag.Owner = User.Current.ToRefModel();
                    eventTags.Add(actualTag);

                    newEvents.Add(new EventTagClipTuple(actualTag, child));
                }
            }

            // The activity, save and event are skipped entirely when no matching content was
            // found, so an empty tag list causes no save.
            if (eventTags.Any())
            {
                using var activity = OpenTelemetryClient.Instance.StartActivity(Keys.Activities.Clip.AddTags);

                activity?.SetTag(Keys.Properties.ItemsCount, eventTags.Count);
                activity?.SetTag(Keys.Properties.EditType, Edit.Data.EditType);
                activity?.SetTag(Keys.Properties.Description, Edit.Data.EditType);


                // Tags are saved before the template is recorded and before listeners are
                // notified, so handlers of TagsAppended see persisted tags.
                await DataAggregator.EventTags.Add(eventTags);
                await Edit.AddUsedTemplate(args.UsedTemplateId, DataAggregator);


                OnTagsAppendedToClip(newEvents);

                activity?.SetStatus(ActivityStatusCode.Ok);
            }
        }
    }

    public async Task AddTextSlide(bool isGroup, InsertPosition index)
    {
        // Group and plain title slides read separate durations from the slide options.
        var duration = Options.Current.SlideOptions!.GetDuration(isGroup);

        //add clip
        var param = isGroup
            ? AutoTitleEditParam.CreateForSlide(title: "Group", details: string.Empty, duration: duration, isGroup: true, inheritOwnership: true, inheritPrivacy: true)
            : AutoTitleEditParam.CreateForSlide(title: Strings.TitleSlideText, details: string.Empty, duration: duration, inheritOwnership: true, inheritPrivacy: true);

        var result = await AddTextSlideInternal(param);

        if (result.HasValue)
        {
            using var activity = OpenTelemetryClient.Instance.StartActivity(Keys.Activities.Edit.AddSlides);

            activity?.SetTag(Keys.Properties.Description, isGroup? "Grouping Text Slide" : "Text Slide");
            activity?.SetTag(Keys.Properties.ItemsCount, result.Value.Copies);

            // A duration is saved only when the slide result carries one, so later slides of the
            // same kind reuse it.
            if (result.Value.Duration.HasValue)
            {
                await SaveSlideDurationAsync(result.Value.Duration.Value, isGroup);
            }

            var grid = await AddRows(index, isGroup, true, result.Value);

            // Cues playback at the start of the first added row; with no rows the cue receives
            // null.
            CueClip(grid.FirstOrDefault(), CuePosition.Start);

            activity?.SetStatus(ActivityStatusCode.Ok);
        }
    }


    #region Clip copy functionality

    protected virtual bool CanDuplicateClips()
    {
        return IsValidEdit && !IsReadOnlyMode && GetSelectedRowsInOrder().Length > 0;
    }
    public async Task DuplicateSelectedClips()
    {
        var rows = GetSelectedRowsInOrder();

        // Rechecks the guard at call time because edit state or selection may have changed since
        // the command was enabled.
        if (!CanDuplicateClips() || !rows.Any())
            return;

        var clips = rows.Select(GetClipStateForTransientEdit).ToArray();
        await InsertClipCopiesWithEditFeedbackAsync(clips, false);
    }


    private readonly SemaphoreSlim _clipInsertLock = new(1, 1);

    /// <summary>
    /// Provides clients with a chance to respond to the addition of new clips
    /// </summary>
    /// <param name="newClips"></param>
    /// <returns></returns>
    protected virtual Task OnClipCopiesInsertedAsync(CustomerClipRowBaseViewModel[] newClips)
    {
        // The default does nothing; overrides run after the rows are in the grid and before they
        // are selected.
        return Task.FromResult(Unit.Default);
    }

    /// <summary>
    /// Inserts copies of the given clip states at the clip paste target, optionally inside a new group row.
    /// </summary>
    /// <param name="clips">The clip states to copy.</param>
    /// <param name="askForNewGroup">When <see langword="true"/> and a new group is created,
    /// prompts for the new group before inserting. Cancel inserts nothing.</param>
    /// <returns>The queued persistence task, or <see langword="null"/> when the prompt was cancelled.</returns>
    public async Task<Task?> InsertClipCopiesIntoGridAsync(Pelberia.Data.CustomerClipState[] clips, bool askForNewGroup)
    {
        // Only one insertion runs at a time, so the paste target, the group decision and the row
        // insertion see a consistent grid; the lock is released in the finally block even when the
        // prompt is cancelled or insertion throws.
        await _clipInsertLock.WaitAsync();
        try
        {
            ClipPasteTarget target = GetClipPasteTarget();

            var createsNewGroup = CreatesNewGroup(target, clips);

            AutoTitleEditResult? newGroupParam = null;
            if (createsNewGroup && askForNewGroup)
            {
                var result = await AskForNewGroupAsync(target.NewGroupTitle);
                // A cancelled prompt returns null, which callers treat as nothing inserted and
                // skip telemetry and the status message.
                if (!result.HasValue)
                    return null;

                newGroupParam = result.Value;
            }

            // When a group is created, its title row goes first so the copied clips follow it in
            // the same insertion, e.g. two clips become three rows: group, clip, clip.
            var toInsert = createsNewGroup
                ? new[] { CreateNewGroupFromInfoOrDefault(newGroupParam, target.NewGroupTitle).GetModel() }.Concat(clips).ToArray()
                : clips;

            var rows = toInsert.Select(clip => RowFactory.Create(clip, Edit).SetIsWatchedPercentSupported(IsOwnedByCurrentUser)).ToArray();
            var orderBeforeInsert = await InsertRowsIntoGridAsync(target.Position, false, rows);
            await OnClipCopiesInsertedAsync(rows);
            SelectPastedRows(rows);

            // The caller gets the queued save as a task instead of awaiting it here, so the lock
            // is released before renderer metadata is saved and further pastes are not held up by
            // persistence.
            return QueuePersistence(() => SaveCopiedClipsAsync(rows));

            async Task SaveCopiedClipsAsync(CustomerClipRowBaseViewModel[] insertedRows)
            {
                // The readiness wait is deliberately not awaited; metadata update proceeds
                // immediately after starting it.
                _ = UntilPanelIsReadyAsync();
                await UpdateClipMetadataFromRenderer(insertedRows, Keys.Properties.MultToClips);
            }
        }
        finally
        {
            _clipInsertLock.Release();
        }
    }

    public async Task InsertClipCopiesWithEditFeedbackAsync(Pelberia.Data.CustomerClipState[] clips, bool askForNewGroup)
    {
        var persistence = await InsertClipCopiesIntoGridAsync(clips, askForNewGroup);

        // Nothing was inserted, so no activity is started and no status update is sent.
        if (persistence is null)
            return;

        using var activity = OpenTelemetryClient.Instance.StartActivity(Keys.Activities.Edit.CopyClips);

        activity?.SetTag(Keys.Properties.EditId, Edit.Data.Id);
        activity?.SetTag(Keys.Properties.ItemsCount, clips.Length);
        activity?.SetTag(Keys.Properties.Description, GetType().Name);

        RequestPanelAlert();

        // The status message is sent only after the copied clips have been saved.
        await persistence;

        var forest = Pelberia.Editor.Infrastructure.Composition.IDependencyInjectionContainerExtensions.GetService<IFnHotKeyManager>(InfrastructureBroker.Container);
        var num = forest.GetHotKey(EditId);
        // The hot key prefix is shown only when one is assigned, e.g. "Added to (F1) Title"; with
        // none it reads "Added to Title".
        string str = ((num != ActionKeys.None) ? $"({num}) " : string.Empty);
        string message = "Added to " + str + base.Edit.Data.Title;
        SendStatusUpdate(message);

        activity?.SetStatus(ActivityStatusCode.Ok);
    }

    #endregion
}
