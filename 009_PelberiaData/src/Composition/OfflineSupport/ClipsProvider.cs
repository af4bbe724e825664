/*
 * Serves clip lists, single clips and slide images by combining a local store with a web service,
 * then overlaying locally recorded pending changes. The GetClips overloads hand _flow a local
 * query, a web query and a caching callback. A post-processing step then runs in a fixed order:
 * clip entity changes, text overlays, event tags, watched progress, and finally ordering. A last
 * callback compares the offline and online results and pushes add, delete, update and reorder
 * notifications to _dataAggregator. Each change source is read through _offline.TryQuery, so a
 * failed read is logged as a warning and that merge is skipped.
 */
using Duende.IdentityModel.Client;
using Newtonsoft.Json;
using Serilog;
using Pelberia.Client.Data.Composition.OfflineSupport.Helpers;
using Pelberia.Client.Security;
using Pelberia.Data.Commands;
using Pelberia.Data.Entities;
using Pelberia.Data.Local;
using Pelberia.Data.Local.Storage;
using Pelberia.Data.OfflineSupport;
using Pelberia.Data.Queries;
using Pelberia.Data.Utils;
using Pelberia.Data.Web;
using LanvaLix;
using LanvaLix.Editor;
using LanvaLix.Tagging;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Data.Composition.OfflineSupport;

internal class ClipsProvider : IDataClipsProviderEx
{
    /// <summary>
    /// The two underlying providers; callers can also reach them directly through the explicit
    /// Local and Remote properties.
    /// </summary>
    private readonly IDataClipsProvider _localClips;
    private readonly IDataClipsProvider _webClips;
    private readonly IPermanentStore<EditorClipEntity> _clipsStore;
    private readonly IChangesFilter<EditorClipEntity> _changesFilter;
    private readonly IPermanentStore<SlideDataEntity> _slideEntityStore;
    private readonly IChangesFilter<SlideDataEntity> _slideChangesFilter;
    private readonly IPermanentStore<ClipsOrderEntity> _clipsOrderStore;
    private readonly IChangesFilter<ClipsOrderEntity> _orderChangesFilter;
    /// <summary>
    /// Text overlays and watched progress have change filters but no permanent store here, so their
    /// pending changes are only merged into results and never written back by this class.
    /// </summary>
    private readonly IChangesFilter<TextOverlay> _textOverlayChangesFilter;
    private readonly IPermanentStore<EventTag> _eventTagsStore;
    private readonly IChangesFilter<EventTag> _eventTagChangesFilter;
    private readonly IChangesFilter<ClipWatchedEntity> _clipWatchedFilter;
    private readonly IOnline _online;
    private readonly IOffline _offline;
    private readonly IFlow _flow;
    private readonly IDataAggregator _dataAggregator;

    /// <summary>
    /// Only online, offline and flow are checked for null; each change filter wraps its own changes
    /// store, built from the factory in the constructor.
    /// </summary>
    public ClipsProvider(
        IDataClipsProvider localPermClips,
        IDataClipsProvider webClips,
        IPermanentStoreFactory permanentStoreFactory,
        IChangesStoreFactory changesStoreFactory,
        IOnline online,
        IOffline offline,
        IFlow flow,
        IDataAggregator dataAggregator)
    {
        _localClips = localPermClips;
        _webClips = webClips;
        _slideEntityStore = permanentStoreFactory.CreateSlideDataStore();
        _online = online ?? throw new ArgumentNullException(nameof(online));
        _offline = offline ?? throw new ArgumentNullException(nameof(offline));
        _flow = flow ?? throw new ArgumentNullException(nameof(flow));
        _dataAggregator = dataAggregator;

        _clipsStore = permanentStoreFactory.CreateEditorClipStore();
        var clipChangesStore = changesStoreFactory.CreateEditorClipChangeStore();
        _changesFilter = ChangesFilterFactory.CreateEditorClipChangesFilter(clipChangesStore);

        var slideChangesStore = changesStoreFactory.CreateSlideDataChangesStore();
        _slideChangesFilter = ChangesFilterFactory.CreateSlideDataChangesFilter(slideChangesStore);

        _clipsOrderStore = permanentStoreFactory.CreateClipsOrderStore();
        var orderChangesStore = changesStoreFactory.CreateClipsOrderChangesStore();
        _orderChangesFilter = ChangesFilterFactory.CreateClipsOrderChangesFilter(orderChangesStore);

        var textOverlayChangesStore = changesStoreFactory.CreateTextOverlayChangesStore();
        _textOverlayChangesFilter = ChangesFilterFactory.CreateTextOverlayChangesFilter(textOverlayChangesStore);
        
        _eventTagsStore = permanentStoreFactory.CreateEventTagStore();
        var eventTagChangesStore = changesStoreFactory.CreateEventTagChangesStore();
        _eventTagChangesFilter = ChangesFilterFactory.CreateEventTagChangesFilter(eventTagChangesStore);

        var clipWatchedChangesStore = changesStoreFactory.CreateClipWatchedChangesStore();
        _clipWatchedFilter = ChangesFilterFactory.CreateClipWatchedFilter(clipWatchedChangesStore);
    }

    IDataClipsProvider IDataClipsProvider.Local => _localClips;

    IDataClipsProvider IDataClipsProvider.Remote => _webClips;

    /// <summary>
    /// No post-processing and no caching callback here, so a single clip returned from the web is
    /// not written to the local store and gets no pending changes applied.
    /// </summary>
    public Task<CustomerClip> GetClip(string clipId,
        CancellationToken cancellation = default)
    {
        return _flow.ProcessQuery(
            async clipCancellation => await _localClips.GetClip(clipId, clipCancellation).ConfigureAwait(false),
            async clipCancellation => await _webClips.GetClip(clipId, clipCancellation).ConfigureAwait(false),
            clip => Task.CompletedTask,
            cancellation,
            callerName: "GetClip");
    }

    public Task<IEnumerable<CustomerClipState>> GetClips(
        string editId,
        CancellationToken cancellation = default)
    {
        // The lambdas take their token from ProcessQuery, but the caching callback closes over the
        // caller's token.
        return _flow.ProcessQuery(
            async cancel => await _localClips.GetClips(editId, cancel).ConfigureAwait(false),
            async cancel => await _webClips.GetClips(editId, cancel).ConfigureAwait(false),
            clips => OfflineUpdateClips(clips, cancellation),
            async context =>
            {
                CustomerClipState[] clips = context.Result.ToArray();

                // Each merge step mutates and returns the same dictionary, so the order matters:
                // ApplyClipChanges builds fresh clip objects that the later steps then patch in
                // place.
                IDictionary<string, CustomerClipState> clipsModifiedByClipChanges = await ApplyClipChanges(clips, editId);
                clipsModifiedByClipChanges = await MergeTextOverlays(clipsModifiedByClipChanges, editId);
                clipsModifiedByClipChanges = await MergeEventTagChanges(clipsModifiedByClipChanges, editId);
                clipsModifiedByClipChanges = await MergeClipWatchedChanges(clipsModifiedByClipChanges, editId);

                // Ordering comes last so that any Order value set by pending clip changes can
                // still be overridden by a pending or cached order entity.
                clips = (await ApplyOrder(context.OnlineSuccess, editId, clipsModifiedByClipChanges)).ToArray();

                return clips;
            },
            queryResults =>
            {
                PublishClipChanges(editId, queryResults);
            },
            cancellation,
            callerName: "GetClips");
    }

    /// <summary>
    /// Same pipeline as the overload above, but it also records in result whether the clips came
    /// from the cache and whether that cache looks partial.
    /// </summary>
    public async Task<DataResult<IEnumerable<CustomerClipState>>> GetClips(
        string editId,
        int expectedCount,
        CancellationToken cancellation = default)
    {
        var result = new DataResult<IEnumerable<CustomerClipState>>();
        result.Result = await _flow.ProcessQuery(
             async cancel => await _localClips.GetClips(editId, cancel).ConfigureAwait(false),
             async cancel => await _webClips.GetClips(editId, cancel).ConfigureAwait(false),
             clips => OfflineUpdateClips(clips, cancellation),
             async context =>
             {
                 CustomerClipState[] clips = context.Result.ToArray();

                 IDictionary<string, CustomerClipState> clipsModifiedByClipChanges = await ApplyClipChanges(clips, editId);
                 clipsModifiedByClipChanges = await MergeTextOverlays(clipsModifiedByClipChanges, editId);
                 clipsModifiedByClipChanges = await MergeEventTagChanges(clipsModifiedByClipChanges, editId);
                 clipsModifiedByClipChanges = await MergeClipWatchedChanges(clipsModifiedByClipChanges, editId);

                 clips = (await ApplyOrder(context.OnlineSuccess, editId, clipsModifiedByClipChanges)).ToArray();
                 // Both flags are set inside post-processing, so they are only valid once
                 // ProcessQuery has returned.
                 result.IsFromCache = !context.OnlineSuccess;
                 // Incomplete only when offline and the count differs. Example: expectedCount 5
                 // with 4 cached clips gives true, while the same 4 clips fetched online give
                 // false.
                 result.IncompleteCache = !context.OnlineSuccess && clips.Count() != expectedCount;
                 return clips;
             },
            queryResults =>
            {
                PublishClipChanges(editId, queryResults);
            },
            cancellation,
            callerName: "GetClips");
        return result;
    }

    /// <summary>
    /// Writes clip entities to the local store keyed by clip id. It then refreshes the event tag
    /// store with every tag from the online result except SportEventTag instances, skipping clips
    /// whose data or tag list is null.
    /// </summary>
    private async Task OfflineUpdateClips(Flow.QueryResults<IEnumerable<CustomerClipState>> clips, CancellationToken cancellation)
    {
        await _clipsStore.OfflineUpdate(
            clips,
            x => x.Data.CustomerClip.Id,
            x => new EditorClipEntity(x.Data),
            cancellation);

        await _eventTagsStore.Refresh(clips.OnlineResult.Result
            .Where(c => c.Data?.Tags != null)
            .SelectMany(c => c.Data.Tags)
            .Where(t => t is not SportEventTag), cancellation);
    }

    private async Task<IDictionary<string, CustomerClipState>> MergeTextOverlays(
        IDictionary<string, CustomerClipState> clips,
        string editId)
    {
        // Every overlay group with pending changes is fetched, not just those for this edit; the
        // merging strategy receives each clip's id to pick out its own overlay.
        var overlayChangesQuery = await _offline.TryQuery
            (async () => await _textOverlayChangesFilter.GetAll(g => g.HasChanges));
        if (!overlayChangesQuery.Success)
        {
            Logger.Warning(overlayChangesQuery.Error, $"Failed to apply text overlay changes to EditId: {editId}");
        }

        if (overlayChangesQuery.Success
            && overlayChangesQuery.Result != null
            && overlayChangesQuery.Result.Any())
        {
            // Null entries in the dictionary are skipped. Overlays are replaced only when at least
            // one pending change group exists.
            foreach (var clip in clips.Values.Where(c => c != null))
            {
                clip.Data.TextOverlay = MergingStrategies
                    .MergeTextOverlayChanges(clip.Data.TextOverlay, overlayChangesQuery.Result, clip.Data.CustomerClip.Id);
            }
        }

        return clips;
    }

    private async Task<IDictionary<string, CustomerClipState>> MergeEventTagChanges(
        IDictionary<string, CustomerClipState> clips,
        string editId)
    {
        // Tag changes are matched per clip by the clip's Event, so clips without an event are left
        // untouched below.
        var tagChangesQuery = await _offline.TryQuery
            (async () => await _eventTagChangesFilter.GetAll(g => g.HasChanges));
        if (!tagChangesQuery.Success)
        {
            Logger.Warning(tagChangesQuery.Error, $"Failed to apply event tags changes to EditId: {editId}");
        }

        if (tagChangesQuery.Success
            && tagChangesQuery.Result != null
            && tagChangesQuery.Result.Any())
        {
            foreach (var clip in clips.Values.Where(c => c != null && c.Data.CustomerClip.Event != null))
            {
                clip.Data.Tags = MergingStrategies
                    .MergeEventTagsChanges(clip.Data.Tags, tagChangesQuery.Result, clip.Data.CustomerClip.Event);
            }
        }

        return clips;
    }

    private async Task<IDictionary<string, CustomerClipState>> MergeClipWatchedChanges(
        IDictionary<string, CustomerClipState> clips,
        string editId)
    {
        // Watched changes come back keyed by clip id, which is why they can be looked up with
        // TryGetValue.
        var watchedChangesQuery = await _offline.TryQuery
            (async () => await _clipWatchedFilter.GetAll(g => g.HasChanges));

        if (!watchedChangesQuery.Success)
        {
            Logger.Warning(watchedChangesQuery.Error, $"Failed to apply clip watched changes to EditId: {editId}");
        }

        if (watchedChangesQuery.Success
            && watchedChangesQuery.Result != null
            && watchedChangesQuery.Result.Any())
        {
            foreach (var clip in clips.Values.Where(c => c != null))
            {
                // Check if we have a watched change for this clip
                if (watchedChangesQuery.Result.TryGetValue(clip.Data.CustomerClip.Id, out var watchedChange))
                {
                    // Get the latest watched state from the change set
                    uint cachedWatchedPercent = watchedChange.GetEntityLastState()?.WatchedPercent ?? 0;
                    // A cached percentage wins if it is higher, or if it is zero. Example: cached
                    // 40 and server 25 gives 40; cached 10 and server 25 keeps 25; a cached 0,
                    // including a missing last state, forces 0.
                    if (cachedWatchedPercent > (clip.Data.CustomerClip.WatchedPercent ?? 0) ||
                        cachedWatchedPercent == 0)
                        clip.Data.CustomerClip.WatchedPercent = cachedWatchedPercent;
                }
            }
        }

        return clips;
    }

    /// <summary>
    /// Diffs the offline result against the online one by clip id. Example: local {a,b} and online
    /// {b,c} emits Add(c), Delete(a), an update for b, and then Reorder for b and c. Both results
    /// are dereferenced with the null-forgiving operator, so both must be present.
    /// </summary>
    internal void PublishClipChanges(
        string editId,
        Flow.QueryResults<IEnumerable<CustomerClipState>> entities)
    {
        // A set of local ids makes the membership tests below constant-time.
        var allLocal = entities.OfflineResult.Result!
            .Select(x => x.Data.CustomerClip.Id)
            .ToImmutableHashSet();

        //Broadcast any new clips added online 
        var newClips = entities.OnlineResult.Result!
            .Where(e => !allLocal.Contains(e.Data.CustomerClip.Id))
            .ToArray();
        if (newClips.Length > 0)
        {
            _dataAggregator.ClipArrangementChangesObserver.OnNext(CustomerClipOperation.Add(newClips));
        }

        //Broadcast any deleted clips online
        var deletedClipIds = allLocal.Where(id => entities.OnlineResult.Result!.All(e => e.Data.CustomerClip.Id != id)).ToArray();
        if (deletedClipIds.Length > 0)
        {
            _dataAggregator.ClipArrangementChangesObserver.OnNext(CustomerClipOperation.Delete(deletedClipIds));
        }

        //Broadcast any pre-existing clips that have been updated
        entities.OnlineResult.Result!
            .Where(e => allLocal.Contains(e.Data.CustomerClip.Id))
            .OrderBy(e => e.Data.CustomerClip.Updated)
            .ToArray()
            .ForEach(e => _dataAggregator.ClipChangesObserver.OnNext(e));

        //Broadcast any re-ordering that has been made online, so all current clips need to be checked.
        var onlineOrder = entities.OnlineResult.Result!.ToDictionary(x => x.Data.CustomerClip.Id, x => (uint)x.Data.CustomerClip.Order);
        if (onlineOrder.Count > 0)
        {
            _dataAggregator.ClipArrangementChangesObserver.OnNext(CustomerClipOperation.Reorder(editId, onlineOrder));
        }
    }

    /// <summary>
    /// Reads the slide locally first and goes online only when no bytes come back. A local hit is
    /// returned without contacting the server.
    /// </summary>
    public async Task<byte[]> GetSlide(Guid imageId,
        CancellationToken cancellation = default)
    {
        string imageIdString = imageId.ToString();
        var slideQuery = await _offline.TryQuery(async () =>
        {
            return await _localClips.GetSlide(imageId, cancellation);
        });
        byte[] slide = slideQuery.Result;

        // Default stands for "not attempted". It keeps onlineResult.Success false when the local
        // lookup returned data.
        var onlineResult = AttemptResult<byte[]>.Default;
        if (slide == null) //Don't need to go online to check for updates - should be sufficient, as change trackers will invalidate offline cache.
            onlineResult = await _online.TryQuery(() => _webClips.GetSlide(imageId, cancellation));

        cancellation.ThrowIfCancellationRequested();

        // An online slide is written to the slide store without a modified timestamp. Storage
        // failures are absorbed by TryCommand, so the fetched bytes are still returned.
        if (onlineResult.Success)
        {
            slide = onlineResult.Result;
            await _offline.TryCommand(() =>
            {
                _slideEntityStore.Refresh(new SlideDataEntity(imageIdString, slide, default, default));
                return Task.CompletedTask;
            });
        }

        // Throws only when both sources failed. A local lookup that succeeded with no data,
        // followed by a failed online call, falls through and returns whatever the pending changes
        // produce.
        if (!slideQuery.Success && !onlineResult.Success)
        {
            throw new NoDataServicesException("Data services are not available.");
        }

        // Pending slide edits are applied to both cached and freshly downloaded bytes.
        slide = await ApplySlideChanges(slide, imageIdString);

        return slide;
    }

    /// <summary>
    /// Online only: there is no local read or caching, and any failed web call becomes
    /// NotSupportedInOfflineModeException.
    /// </summary>
    public async Task<IEnumerable<CustomerClipState>> GetInvitationClips(
        string inviteId,
        CancellationToken cancellation = default)
    {
        var onlineResult = await _online.TryQuery(() => _webClips.GetInvitationClips(inviteId, cancellation));

        cancellation.ThrowIfCancellationRequested();

        if (onlineResult.Success)
        {
            return onlineResult.Result;
        }

        throw new NotSupportedInOfflineModeException("Can't get invitation clips while offline", nameof(GetInvitationClips));
    }

    /// <summary>
    /// Apply any new expected order to existing clips
    /// Give preference to the online results, where possible, to increase responsiveness and performance.
    /// </summary>
    private async Task<IEnumerable<CustomerClipState>> ApplyOrder(bool clipsSourcingFromOnline,
        string editId, IDictionary<string, CustomerClipState> clips)
    {
        // With online data the clips' own Order values are trusted, so the cached order entity is
        // read only for offline results.
        ClipsOrderEntity? lastKnownOrder = default;
        if (!clipsSourcingFromOnline)
        {
            lastKnownOrder = await _clipsOrderStore.GetAsync<string>(editId)
            .ConfigureAwait(false);
        }

        var orderChangesQuery = await _offline.TryQuery(async () => await _orderChangesFilter.Get(editId));

        if (!orderChangesQuery.Success)
        {
            Logger.Warning(orderChangesQuery.Error, $"Failed to apply order changes to EditId: {editId}");
        }

        if (orderChangesQuery.Success && orderChangesQuery.Result != null
            && orderChangesQuery.Result.HasChanges)
        {
            // A pending order change overrides both the cached order and the online order.
            lastKnownOrder = orderChangesQuery.Result.GetEntityLastState();
        }

        if (lastKnownOrder?.ClipsOrder is { })
        {
            // Entries for clip ids missing from the dictionary are ignored. Clips with no entry
            // keep their existing Order.
            foreach (var kvp in lastKnownOrder.ClipsOrder.OrderBy(e => e.Value))
            {
                if (clips.TryGetValue(kvp.Key, out var clip))
                {
                    if (clip?.Data.CustomerClip is not null)
                    {
                        clip.Data.CustomerClip.Order = (int)kvp.Value;
                    }
                }
            }

        }

        // Nulls are dropped and the clips are sorted by Order. OrderBy is stable, so clips with
        // equal Order keep their dictionary order.
        return clips.Values.Where(c => c != null).OrderBy(e => e.Data.CustomerClip.Order);
    }

    private async Task<byte[]> ApplySlideChanges(byte[] data, string slideId)
    {
        var slideChangesQuery = await _offline
                .TryQuery(async () => await _slideChangesFilter.Get(slideId));
        if (!slideChangesQuery.Success)
        {
            Logger.Warning(slideChangesQuery.Error, $"Failed to apply slide changes for {slideId}");
        }

        // An empty or missing change set leaves the bytes untouched. Otherwise the bytes are
        // wrapped in an entity so the generic change application can run.
        if (slideChangesQuery.Success && slideChangesQuery.Result != null
            && slideChangesQuery.Result.Any())
        {
            var slide = new SlideDataEntity(slideId, data, default, default);
            slide = slide.ApplyChanges(slideChangesQuery.Result);
            // If applying the changes yields no entity, the method returns null rather than the
            // original bytes.
            data = slide?.Data;
        }

        return data;
    }

    private async Task<IDictionary<string, CustomerClipState>> ApplyClipChanges(IEnumerable<CustomerClipState> clips, string editId)
    {
        // ToDictionary throws on duplicate clip ids, so the incoming list must hold each id once.
        IDictionary<string, EditorClipEntity> clipsDictionary = clips.ToDictionary(e => e.Data.CustomerClip.Id, e => new EditorClipEntity(e.Data));
        var clipIds = new HashSet<string>(clipsDictionary.Keys);

        // A change group is selected if it targets a clip already in the list or holds any change
        // whose entity belongs to this edit. The second test picks up clips that exist only as
        // pending local creations.
        var clipChangesQuery = await _offline
            .TryQuery(async () => await _changesFilter.GetAll(g =>
            {
                return clipIds.Contains(g.ChangedEntityId)
                    || g.Any(c => c.Entity?.CustomerClip.Edit.Id == editId);
            }));
        if (!clipChangesQuery.Success)
        {
            Logger.Warning(clipChangesQuery.Error, $"Failed to apply clip changes to EditId: {editId}");
        }

        // Without successful changes the clips pass through unchanged, but they are still rebuilt
        // below.
        if (clipChangesQuery.Success && clipChangesQuery.Result != null)
        {
            clipsDictionary = clipsDictionary.ApplyChanges(clipChangesQuery.Result);
        }

        // Every clip is rebuilt from its entity through ToModel, so the caller gets new
        // CustomerClipState objects rather than the inputs.
        return clipsDictionary.ToDictionary(e => e.Key, e => new CustomerClipState(e.Value.ToModel()));
    }

}
