/*
 * Adds tags to this panel's taggable content and inserts text slides into the panel.
 * PopulateTagsAsync acts only on operations aimed at this panel's descriptor. It gives each
 * matching content item its own tag, stamped with that item's event, game and owner. It then
 * stores the tags through DataAggregator, records the used template and raises TagsAppended.
 * AddTextSlide builds slide parameters, lets AddTextSlideInternal produce a result, saves any
 * chosen duration, adds the rows and cues the first new row.
 */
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
    public event EventHandler<TaggableContentListingEventArgs>? TagsAppended;

    /// <summary>
    /// Ids and tags are de-duplicated separately, so two tags landing on one clip give one clip id
    /// and two tags.
    /// </summary>
    protected virtual void OnTagsAppendedToClip(IReadOnlyList<EventTagClipTuple> newEvents)
    {
        TagsAppended?.Invoke(this, new TagActionEventArgs
        {
            Panel = GetDescriptor(),
            TaggableContentIds = newEvents.Select(item => item.Clip.Id).Distinct().ToArray(),
            Tags = newEvents.Select(item => item.Tag).Distinct().ToArray()
        });
    }

    /// <summary>
    /// Adds the tags of the given operation to the matching taggable content when this panel is the target
    /// </summary>
    public virtual async Task PopulateTagsAsync(TagActionEventArgs args)
    {

        // Operations whose descriptor does not equal this panel's are ignored, as are null
        // arguments or a null tag list.
        if (args?.Tags is not null && args.Panel is not null && args.Panel.Equals(GetDescriptor()))
        {
            var eventTags = new List<EventTag>();
            var newEvents = new List<EventTagClipTuple>();

            foreach (var tag in args.Tags)
            {
                foreach (var child in GetTaggableContentForTag(args.TaggableContentIds, tag))
                {

                    // Each child receives its own result of CloneJson, because the Event, Game and
                    // Owner set below differ per child.
                    var actualTag = tag.CloneJson()!;

                    child.AddTag(actualTag);
                    actualTag.Event = child.EventRef;
                    // Only the game Id is carried into a new GameRef; a child without a game
                    // reference leaves the tag's game at its default.
                    actualTag.Game = child.GameRef is null ? default : new GameRef { Id = child.GameRef.Id };
                    actualTag.Owner = User.Current.ToRefModel().ToOwnerRef();
                    eventTags.Add(actualTag);

                    // The cast requires every taggable content item returned here to be a
                    // CustomerClipRowBaseViewModel.
                    newEvents.Add(new EventTagClipTuple(actualTag, (CustomerClipRowBaseViewModel)child));
                }
            }

            // When no content matched, nothing is stored, no activity is recorded and no event is
            // raised.
            if (eventTags.Any())
            {
                using var activity = OpenTelemetryClient.Instance.StartActivity(Keys.Activities.Clip.AddTags);

                activity?.SetTag(Keys.Properties.ItemsCount, eventTags.Count);
                activity?.SetTag(Keys.Properties.EditType, Edit.Data.EditType);
                activity?.SetTag(Keys.Properties.Description, Edit.Data.EditType);


                // The event below is raised only after both awaits complete, so listeners run
                // after the store and template calls have finished.
                await DataAggregator.EventTags.Add(eventTags);
                await Edit.AddUsedTemplate(args.UsedTemplateId, DataAggregator);


                OnTagsAppendedToClip(newEvents);

                activity?.SetStatus(ActivityStatusCode.Ok);
            }
        }
    }

    public async Task AddTextSlide(bool isGroup, InsertPosition index)
    {
        // Group slides and plain slides can get different default durations from the slide
        // options.
        var duration = Options.Current.SlideOptions!.GetDuration(isGroup);

        //add clip
        var param = isGroup
            ? AutoTitleEditParam.CreateForSlide(contentTitle: "Group", description: string.Empty, duration: duration, isGroup: true, showDuration: true)
            : AutoTitleEditParam.CreateForSlide(contentTitle: Strings.TitleSlideText, description: string.Empty, duration: duration, isGroup: false, showDuration: true);

        // A result without a value ends the method with no rows added and no activity recorded.
        var result = await AddTextSlideInternal(param);

        if (result.HasValue)
        {
            using var activity = OpenTelemetryClient.Instance.StartActivity(Keys.Activities.Edit.AddSlides);

            activity?.SetTag(Keys.Properties.Description, isGroup? "Grouping Text Slide" : "Text Slide");
            activity?.SetTag(Keys.Properties.ItemsCount, result.Value.Copies);

            // The duration is saved only when the result carries one, keyed by whether this is a
            // group slide.
            if (result.Value.Duration.HasValue)
            {
                await SaveSlideDurationAsync(result.Value.Duration.Value, isGroup);
            }

            var grid = await AddRows(index, isGroup, true, result.Value);

            // FirstOrDefault passes null to CueClip if AddRows returned no rows.
            CueClip(grid.FirstOrDefault(), CuePosition.Start);

            activity?.SetStatus(ActivityStatusCode.Ok);
        }
    }
}
