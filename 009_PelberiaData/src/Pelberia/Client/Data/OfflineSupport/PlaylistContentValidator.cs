/*
 * Reports whether a playlist edit has local changes still waiting to sync. It checks five change
 * sources in order: the edit itself, its clips, their text overlays, their event tags and the clip
 * order. Every store query goes through IOffline.TryQuery. The first failed query is logged and
 * ends the check with (false, "error"). Otherwise each source that has pending changes adds a
 * label, and the method returns true only when no label was added.
 */
using Serilog;
using Pelberia.Data;
using Pelberia.Data.Entities;
using Pelberia.Data.Local;
using Pelberia.Data.OfflineSupport;
using Pelberia.Data.Local.Storage;
using Pelberia.Data.Utils;
using LanvaLix.Editor;
using LanvaLix.Tagging;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System;

namespace Pelberia.Client.Data.OfflineSupport
{
    public class PlaylistContentValidator
    {
		private readonly IChangesFilter<CustomerEdit> _editChangesFilter;
        private readonly IPermanentStore<EditorClipEntity> _clipsStore;
        private readonly IChangesFilter<EditorClipEntity> _clipChangesFilter;
        private readonly IChangesFilter<TextOverlay> _textOverlayChangesFilter;
        private readonly IChangesFilter<EventTag> _eventTagChangesFilter;
        private readonly IChangesFilter<ClipsOrderEntity> _orderChangesFilter;
        private readonly IOffline _offline;

        /// <summary>
        /// Each change filter is built from its own change store. Only offline is null-checked, and
        /// it throws ArgumentNullException when missing.
        /// </summary>
        public PlaylistContentValidator(IPermanentStoreFactory permanentStoreFactory,
                                        IChangesStoreFactory changesStoreFactory,
                                        IOffline offline)
        {
			_editChangesFilter = ChangesFilterFactory.CreateCustomerEditChangesFilter(changesStoreFactory.CreateCustomerEditChangeStore());
            _clipsStore = permanentStoreFactory.CreateEditorClipStore();
            _clipChangesFilter = ChangesFilterFactory.CreateEditorClipChangesFilter(changesStoreFactory.CreateEditorClipChangeStore());
            _textOverlayChangesFilter = ChangesFilterFactory.CreateTextOverlayChangesFilter(changesStoreFactory.CreateTextOverlayChangesStore());
            _eventTagChangesFilter = ChangesFilterFactory.CreateEventTagChangesFilter(changesStoreFactory.CreateEventTagChangesStore());
            _orderChangesFilter = ChangesFilterFactory.CreateClipsOrderChangesFilter(changesStoreFactory.CreateClipsOrderChangesStore());
            _offline = offline ?? throw new ArgumentNullException(nameof(offline));
        }

        /// <summary>
        /// Queries run one after another and stop at the first failure. Example: pending edit and
        /// order changes only gives (false, "edit;clipsOrder;"), while nothing pending gives (true,
        /// "").
        /// </summary>
        public async Task<Tuple<bool,string>> PlaylistIsSynced(string editId)
        {
            var unsycnedContent = new StringBuilder();

            //edit changes
            var editChangeSetAttempt = await _offline.TryQuery(() => _editChangesFilter.Get(editId)).ConfigureAwait(false);
            if (!editChangeSetAttempt.Success)
                return GetError(editChangeSetAttempt.Error);

            if (editChangeSetAttempt.Result.Any())
                unsycnedContent.Append("edit;");


            //clips changes
            var clipIdsAttempt = await _offline.TryQuery(() => _clipsStore.QueryAsync(e => e.CustomerClip.Edit.Id == editId))
                                               .ConfigureAwait(false);
            if (!clipIdsAttempt.Success)
                return GetError(clipIdsAttempt.Error);


            // The clips stored in the permanent store for this edit; the overlay and tag lookups
            // below use them too.
            var playlist = clipIdsAttempt.Result;
            // This is a deferred LINQ query over the stored clips, shared by the clip and
            // text-overlay predicates.
            var clipIds = clipIdsAttempt.Result.Select(e => e.CustomerClip.Id);
            // A change set counts if it targets one of the stored clips, or if any of its changes
            // holds a clip whose customer clip belongs to this edit. That second case also catches
            // clips not found in the permanent store.
            var clipChangesAttempt = await _offline.TryQuery(() => _clipChangesFilter.GetAll(
                ch => clipIds.Contains(ch.ChangedEntityId) 
                    || ch.Any(c => c.Entity?.CustomerClip?.Edit?.Id == editId)))
                                                   .ConfigureAwait(false);
            if (!clipChangesAttempt.Success)
                return GetError(clipChangesAttempt.Error);

            if (clipChangesAttempt.Result.Any())
                unsycnedContent.Append("clips;");


            //text overlays changes
            var textOverlayIds = playlist.Where(c => c.TextOverlay != null)
                                         .Select(t => t.TextOverlay.Id);
            // Overlay changes count if they target an overlay attached to a stored clip, or if any
            // change refers to a clip among this edit's clip ids.
            var textOverlayChangesAttempt = await _offline.TryQuery(() => _textOverlayChangesFilter.GetAll(
                ch => textOverlayIds.Contains(ch.ChangedEntityId)
                    || ch.Any(t => clipIds.Contains(t.Entity?.Clip?.Id))
            )).ConfigureAwait(false);
            if (!textOverlayChangesAttempt.Success)
                return GetError(textOverlayChangesAttempt.Error);

            if (textOverlayChangesAttempt.Result.Any())
                unsycnedContent.Append("textOverlays;");


            //event tags changes
            var eventIds = playlist.Select(e => e.CustomerClip?.Event?.Id)
                                   .Where(id => id != null);

            // Ids of the tags already on the stored clips; clips with null Tags are skipped. The
            // event ids above drop clips without an event.
            var tagEventsIds = playlist.Where(c => c.Tags != null)
                                       .SelectMany(t => t.Tags)
                                       .Select(t => t.Id);

            // Tag changes count if they target one of those tags, or if any change's tag refers to
            // an event used by a clip in the playlist.
            var eventTagChangesAttempt = await _offline.TryQuery(() => _eventTagChangesFilter.GetAll(
                ch => tagEventsIds.Contains(ch.ChangedEntityId)
                    || ch.Any(e => eventIds.Contains(e.Entity?.Event?.Id))
            )).ConfigureAwait(false);
            if (!eventTagChangesAttempt.Success)
                return GetError(eventTagChangesAttempt.Error);

            if (eventTagChangesAttempt.Result.Any())
                unsycnedContent.Append("tags;");


            //order changes
            var orderChangesAttempt = await _offline.TryQuery(() => _orderChangesFilter.Get(editId))
                                                    .ConfigureAwait(false);
            if (!orderChangesAttempt.Success)
                return GetError(orderChangesAttempt.Error);

            if (orderChangesAttempt.Result.Any())
                unsycnedContent.Append("clipsOrder;");

            //result
            return new Tuple<bool, string>(unsycnedContent.Length == 0, unsycnedContent.ToString());
        }


        /// <summary>
        /// Logs the failure and returns false with the text "error". A caller can tell a failure
        /// from unsynced content only by that text.
        /// </summary>
        private Tuple<bool, string> GetError(Exception changesError)
        {
            Log.Error(changesError, "Error while getting changes");
            return new Tuple<bool, string>(false, "error");
        }


    }
}
