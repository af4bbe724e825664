/*
 * Persists data that travels with edited clips (text overlays, cloned local capture events and
 * event tags) and copies an edit's segments and bookmarks to another edit under fresh ids. Each
 * method first gathers its items in memory and then writes them through the data aggregator,
 * batching creates into one call where the aggregator takes a collection. Segments and bookmarks
 * are written only when the source edit's list is non-null.
 */
using Pelberia.Data;
using Pelberia.Data.Commands;
using Pelberia.Data.OfflineSupport;
using Pelberia.Data.Utils;
using Pelberia.Editor.Infrastructure.Interfaces;
using Pelberia.Editor.Model.Extensions;
using Pelberia.Editor.Model.TextOverlay;
using LanvaLix;
using LanvaLix.Editor;
using LanvaLix.Tagging;

namespace Pelberia.Editor.Infrastructure.Services.Content;

public class EditRelatedDataHelper(IDataAggregator dataAggregator, IdFactory idFactory) : IEditRelatedDataHelper
    {
        public async Task<List<TextOverlayWithClipId>> SaveClipsOverlay(IEnumerable<CustomerClipState> clips)
        {
            var textOverlays = clips
                .Where(clip => clip?.Data?.TextOverlay != null)
                .Select(clip =>
                {
                    // The overlay is linked to its clip's id before it is wrapped in state, so
                    // both created and updated overlays carry the clip reference.
                    clip.Data.TextOverlay.Clip = new DocumentRef(clip.Data.CustomerClip.Id); 
                    return new TextOverlayWithClipId(clip);
                })
                .ToList();

            var textOverlaysState = textOverlays.Select(to => new TextOverlayState(to.Overlay)).ToArray();
            // An overlay with a null or empty id is new and goes into one batch Create, while the
            // rest are updated one at a time; for example, three overlays where one has an id give
            // one Create call for two items and one Update call.
            var textOverlaysStateToCreate = textOverlaysState.Where(to => string.IsNullOrEmpty(to.Data.Id)).ToArray();
            var toUpdate = textOverlaysState.Where(to => !string.IsNullOrEmpty(to.Data.Id)).ToArray();

            if (textOverlaysStateToCreate.Any())
                await dataAggregator.TextOverlays.Create(textOverlaysStateToCreate).ConfigureAwait(false);
            foreach (var to in toUpdate)
                await dataAggregator.TextOverlays.Update(to).ConfigureAwait(false);
            // The caller gets the overlay and clip wrappers, not the state objects that were
            // saved.
            return textOverlays;
        }

        public async Task SaveClonedLocalCaptureEvents(IEnumerable<CustomerClipState> clips)
        {
            var list = new List<LocalCaptureEvent>();
            foreach (var clip in clips)
            {
                LocalCaptureEvent? lce = null;
                // A clip whose clone attempt leaves the event null is skipped, so the batch holds
                // only the events that were actually cloned.
                clip.CloneLocalCaptureEvent(out lce);
                if (lce != null)
                {
                    list.Add(lce);
                }
            }
            if (list.Any())
                await dataAggregator.LocalCaptureEvents.Create(list).ConfigureAwait(false);

            var tagsList = new List<EventTag>();
            // The clips are enumerated a second time, and tags are cloned only for clips that have
            // a customer event.
            foreach (var clip in clips)
            {
                if (clip.Data.CustomerEvent != null)
                {
                    List<EventTag>? tags = null;
                    clip.CloneEventTags(out tags);
                    if (tags != null)
                    {
                        tagsList.AddRange(tags);
                    }
                }
            }

            if (tagsList.Any())
                await dataAggregator.EventTags.Add(tagsList).ConfigureAwait(false);
        }

        public async Task DuplicateSegments(CustomerEditState sourceEdit, CustomerEditState destinationEdit)
        {
            // A null segment list leaves the destination and the store untouched, but an empty
            // list still replaces the destination's segments with an empty list and writes it.
            var segments = sourceEdit.Data.Segments?.ToArray();
            if (segments != null)
            {
                // Each clone gets a new id from the id factory, so the destination's segments
                // never share ids with the source's.
                destinationEdit.Data.Segments = segments
                    .Select(s => s.CloneJson())
                    .Tap(s => s.Id = idFactory.CreateId())
                    .ToList();

                await dataAggregator.Edits.UpdateSegments(destinationEdit).ConfigureAwait(false);
            }
        }

        public async Task DuplicateBookmarks(CustomerEditState sourceEdit, CustomerEditState destinationEdit)
        {
            var bookmarks = sourceEdit.Data.Bookmarks?.ToArray();
            if (bookmarks != null)
            {
                // Bookmarks follow the same rule as segments: cloned, given new ids, then written
                // through a single update on the destination edit.
                destinationEdit.Data.Bookmarks = bookmarks
                    .Select(b => b.CloneJson())
                    .Tap(b => b.Id = idFactory.CreateId())
                    .ToList();

                await dataAggregator.Edits.UpdateBookmarks(destinationEdit).ConfigureAwait(false);
            }
        }
    }
