/*
 * Turns tagging and clipping requests into events raised on the shared event manager, and tracks
 * which requesters currently have a clip in progress. The add, remove and clear calls only wrap
 * their ids and tags in event args and raise them. CreateClips builds one row per clip
 * description, marks the non-auto rows' requester ids as in progress, then publishes the rows.
 * EndClip removes the mark and raises the completion event. Each real change to the in-progress
 * set raises TaggingStatusChanged with the affected requester id.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Infrastructure.Services.Tagging;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Model.Interfaces;
using Pelberia.Editor.Model.Tagging;
using LanvaLix.Tagging;

namespace Pelberia.Editor.Services.Tagging
{
    public class EventsTaggingCommander : ITaggingCommander
    {
        /// <summary>
        /// Raised synchronously on the calling thread, once per requester id whose in-progress
        /// state actually flips. It is not raised for a repeated mark or for an unmark of an id
        /// that was never marked.
        /// </summary>
        public event EventHandler<TaggingStatusChangedEventArgs> TaggingStatusChanged;
        protected IEventManager Events { get; }

        /// <summary>
        /// Used as a concurrent set of requester ids; the values are always null and only the keys
        /// matter.
        /// </summary>
        private readonly ConcurrentDictionary<string, object> _taggingInProgress = new();

        public EventsTaggingCommander(IEventManager events)
        {
            Events = events;
        }

        /// <summary>
        /// True while at least one requester has been marked by CreateClips and not yet ended by
        /// EndClip.
        /// </summary>
        public bool IsAnyTaggingInProgress()
        {
            return _taggingInProgress.Any();
        }

        public bool IsTaggingInProgress(string requesterId)
        {
            // ConcurrentDictionary rejects a null key, so a null requesterId throws here instead
            // of returning false.
            return _taggingInProgress.ContainsKey(requesterId);
        }

        public void Add(string tagContentId, IEnumerable<EventTag> tags, PanelDescriptor targetPanel, string usedTemplateId)
        {
            Add(new[] {tagContentId}, tags, targetPanel, usedTemplateId);
        }

        public void Add(IEnumerable<string> tagContentIds, IEnumerable<EventTag> tags, PanelDescriptor targetPanel, string usedTemplateId)
        {
            // The tags and panel pass through as given; no check is made that the ids or tags are
            // non-empty.
            Events.Raise<AddTagEvent, TagActionEventArgs>(new TagActionEventArgs
                {
                    TaggableContentIds = tagContentIds,
                    Tags = tags,
                    Panel = targetPanel,
                    UsedTemplateId = usedTemplateId
                });
        }

        public void Remove(string tagContentId, EventTag tag)
        {
            Remove(new[] {tagContentId}, tag);
        }

        public void Remove(IEnumerable<string> tagContentIds, EventTag tag)
        {
            // Remove carries neither a panel nor a template id, so those fields of the args stay
            // at their defaults.
            Events.Raise<RemoveTagEvent, TagActionEventArgs>(new TagActionEventArgs
                {
                    TaggableContentIds = tagContentIds,
                    Tags = new[] {tag}
                });
        }

        public void Clear(string tagContentId)
        {
            Clear(new[] {tagContentId});
        }

        public void Clear(IEnumerable<string> tagContentIds)
        {
            Events.Raise<ClearTagsEvent, TaggableContentListingEventArgs>(new TaggableContentListingEventArgs
                {
                    TaggableContentIds = tagContentIds
                });
        }

        public void CreateClips(IEnumerable<CreateClipData> clipDatas, PanelDescriptor targetPanel, IResourceContent content, string usedTemplateId)
        {
            // ToArray enumerates clipDatas once, so marking and publishing below see the same row
            // instances. A null content leaves Title and MediaSource null rather than throwing.
            var rows = clipDatas.Select(
                c => new RequestCreateContentRow(c.ButtonShapeType)
                {
                    ContentType = MediaContentType.Media,
                    Title = content?.Title,
                    Color = c.Color,
                    MediaSource = content?.GetMediaSource(),
                    Lag = c.Lag,
                    Lead = c.Lead,
                    Tags = c.Tags,
                    TargetPanel = targetPanel,
                    RequesterId = c.RequesterId
                })
                .ToArray();

            // Auto clips are never marked, so they neither count as in progress nor raise
            // TaggingStatusChanged. Marking happens before publishing so that handlers of the
            // request already see the requester as busy.
            MarkTagging(rows.Where(r => !r.IsAutoClip()).Select(r => r.RequesterId));
            Events.GetEvent<CreateContentRowRequestEvent>().Publish(new CreateContentRowRequestEventArgs(rows, usedTemplateId));
        }

        public void CreateClips(IEnumerable<CreateClipData> clipDatas, PanelDescriptor targetPanel, IStreamMediaContent content, string usedTemplateId)
        {
            // Same as the resource overload except the rows are typed Clip instead of Media.
            var rows = clipDatas.Select(
                c => new RequestCreateContentRow(c.ButtonShapeType)
                {
                    ContentType = MediaContentType.Clip,
                    Title = content?.Title,
                    Color = c.Color,
                    MediaSource = content?.GetMediaSource(),
                    Lag = c.Lag,
                    Lead = c.Lead,
                    Tags = c.Tags,
                    TargetPanel = targetPanel,
                    RequesterId = c.RequesterId
                })
                .ToArray();

            MarkTagging(rows.Where(r => !r.IsAutoClip()).Select(r => r.RequesterId));
            Events.GetEvent<CreateContentRowRequestEvent>().Publish(new CreateContentRowRequestEventArgs(rows, usedTemplateId));
        }

        private void MarkTagging(IEnumerable<string> requesterIds)
        {
            foreach(var id in requesterIds)
            {
                // TryAdd returns false for an id that is already present, including a duplicate in
                // the same batch, so each requester raises at most one change until it is removed
                // again.
                if (_taggingInProgress.TryAdd(id, null))
                {
                    TaggingStatusChanged?.Invoke(this, new TaggingStatusChangedEventArgs(id));
                }
            }
        }

        private void UnMarkTagging(params string[] requesterIds)
        {
            foreach (var id in requesterIds)
            {
                // An id that is not marked, such as an auto clip's, is skipped silently.
                if (_taggingInProgress.TryRemove(id, out _))
                {
                    TaggingStatusChanged?.Invoke(this, new TaggingStatusChangedEventArgs(id));
                }
            }
        }

        public void EndClip(string requesterId, double position, IEnumerable<EventTag> addedTags)
        {
            // The mark is cleared before the completion event is raised, so its handlers already
            // see the requester as idle. The completion event is raised even when no mark existed.
            UnMarkTagging(requesterId);
            Events.Raise<ComleteTagClippingEvent, ComleteTagClippingEventArgs>(new ComleteTagClippingEventArgs(requesterId, position, addedTags));
        }
    }
}
