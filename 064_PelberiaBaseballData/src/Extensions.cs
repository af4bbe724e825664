/*
 * Extension helpers for the baseball data layer that pick playable local video files, map
 * aggregate kinds, prune temporary rosters and stale local records, save queued entity changes
 * with retries, and normalise dates to UTC. Most methods work directly on the objects or stores
 * they are called on. The roster helpers fold player lists into distinct id arrays before querying
 * an IPermanentStore. The save helpers run one pass per entity through a caller-supplied update
 * delegate, re-running passes until each entity is saved. The date helpers convert only values
 * whose Kind is Local, so running them again does nothing.
 */
using System.Linq.Expressions;
using Pelberia.Baseball.Model;
using Pelberia.Common;
using Pelberia.Data.OfflineSupport;
using LanvaLix;
using LanvaLix.Annotation;
using LanvaLix.Assets;
using LanvaLix.Baseball.Consolidated;
using LanvaLix.Baseball.Consolidated.Source;
using LanvaLix.Baseball.Practice;
using LanvaLix.Local;
using LanvaLix.Sport;

namespace Pelberia.Baseball.Data;

using Asset = LanvaLix.Assets.Asset;

public static partial class Extensions
{
    /// <summary>
    /// The result of a response, or an exception with its errors when it failed.
    /// </summary>
    public static T ThrowIfError<T>(this Response<T> response)
    {
        // A null Errors list joins to an empty message, so a failed response still throws, just
        // without text.
        if (response.Failed)
            throw new InvalidOperationException(string.Join(Environment.NewLine, response.Errors ?? []));
        return response.Result;
    }

    #region VideoImport

    /// <summary>
    /// True when GetPlayFilePath finds an existing file by any of its three routes.
    /// </summary>
    public static bool LocalSourceExists(this VideoImport import) => !string.IsNullOrEmpty(import.GetPlayFilePath());

    public static string? GetPlayFilePath(this VideoImport? import)
    {
        if (import is null)
            return null;

        // Candidates are tried in a fixed order: the encoded HLS playlist under
        // EncodeFolder/AssetId/hls, then the original source file, then the transmuxed playlist.
        // The first one that exists on disk wins.
        if (import.EncodeCompleted && !string.IsNullOrEmpty(import.EncodeFolder))
        {
            // The encoded output only counts once encoding has completed; a partly written
            // playlist is never returned.
            var mp4Path = Path.Combine(import.EncodeFolder, import.AssetId, "hls", "master.m3u8");
            if (File.Exists(mp4Path))
                return mp4Path;
        }

        if (!string.IsNullOrEmpty(import.SourceFilePath) && File.Exists(import.SourceFilePath))
        {
            return import.SourceFilePath;
        }

        if (!string.IsNullOrEmpty(import.TransmuxFolder))
        {
            var transmuxPath = Path.Combine(import.TransmuxFolder, import.AssetId, "hls", "master.m3u8");
            if (File.Exists(transmuxPath))
                return transmuxPath;
        }

        // Null when no candidate file exists, which is how LocalSourceExists and
        // GetLocalRawVideoFiles tell that there is nothing to play.
        return null;
    }

    #endregion // VideoImport

    #region OfflineStateEntityType

    public static OfflineStateEntityType ToOfflineStateEntityType(this AggregateRootType aggRootType)
    {
        // Only Game and PracticeSession have offline counterparts. Any other value, including the
        // None that GetAggRoot returns for an unattached asset, throws.
        return aggRootType switch
               {
                   AggregateRootType.Game =>
                       OfflineStateEntityType.Game,

                   AggregateRootType.PracticeSession =>
                       OfflineStateEntityType.PracticeSession,

                   _ =>
                       throw new NotSupportedException<AggregateRootType>(aggRootType)
               };
    }

    #endregion // OfflineStateEntityType

    #region Asset

    public static (string, AggregateRootType) GetAggRoot(this Asset asset)
    {
        // Game is checked first, so an asset that has both a game and a practice session resolves
        // to the game.
        if (asset is { Game: not null })
        {
            return (asset.Game.Id, AggregateRootType.Game);
        }

        if (asset is { PracticeSession: not null })
        {
            return (asset.PracticeSession.Id, AggregateRootType.PracticeSession);
        }

        // An asset with neither yields an empty id and None rather than null.
        return (string.Empty, AggregateRootType.None);
    }

    #endregion // Asset

    #region IPermanentStore<BaseballTeamRoster>

    internal static Task RemoveLocalTempRosters(this IPermanentStore<BaseballTeamRoster> @this,
                                                IEnumerable<BaseballGamePlayer> gamePlayers,
                                                CancellationToken cancellation)
    {
        // Duplicate players are collapsed so that each player's rosters are queried once.
        var playerIds = gamePlayers.Select(gp => gp.Player.Id).Distinct().ToArray();
        return @this.RemoveLocalTempRosters(playerIds, cancellation);
    }

    internal static Task RemoveLocalTempRosters(this IPermanentStore<BaseballTeamRoster> @this,
                                                IEnumerable<PracticeSessionPlayer> sessionPlayers,
                                                CancellationToken cancellation)
    {
        var playerIds = sessionPlayers.Select(psp => psp.Player.Id).Distinct().ToArray();
        return @this.RemoveLocalTempRosters(playerIds, cancellation);
    }

    private static async Task RemoveLocalTempRosters(this IPermanentStore<BaseballTeamRoster> @this,
                                                     IReadOnlyCollection<string> playerIds,
                                                     CancellationToken cancellation)
    {
        // With no players, the method returns before checking the token or touching the store.
        if (playerIds.Count == 0)
            return;

        cancellation.ThrowIfCancellationRequested();

        // One query per player is started at once, and all of them are awaited together.
        var loadTasks = playerIds
                       .Select(playerId =>
                                   @this
                                      .QueryAsync(r => r.Player.Id == playerId, cancellation))
                       .ToArray();

        await Task.WhenAll(loadTasks);

        cancellation.ThrowIfCancellationRequested();

        // Results from every query are flattened, and only rosters flagged IsTemp are kept for
        // removal.
        var tempRosterIds = loadTasks
                           .SelectMany(t => t.Result)
                           .Where(r => r.IsTemp)
                           .Select(r => r.Id)
                           .ToArray();

        if (tempRosterIds.Length == 0)
            return;

        @this.Remove(tempRosterIds, cancellation);
    }

    /// <summary>
    /// Removes temp rosters of the specified players from local storage.
    /// </summary>
    /// <remarks>
    /// This function operates with synchronously available rosters unlike it's analog <see cref="RemoveLocalTempRosters(Synergy.Data.OfflineSupport.IPermanentStore{LanvaLix.Sport.BaseballTeamRoster},System.Collections.Generic.IEnumerable{LanvaLix.Sport.BaseballGamePlayer},System.Threading.CancellationToken)"/>.
    /// </remarks>
    internal static async Task DeleteLocalTempRosters(this IPermanentStore<BaseballTeamRoster> @this,
                                                IReadOnlyCollection<string> playerIds)
    {
        // Unlike the overload above, players are handled strictly in sequence, and each player's
        // removal finishes before the next query starts.
        foreach (var playerId in playerIds)
        {
            // Each player is queried and cleaned up one at a time.
            var rosters = await @this.Query(r => playerId == r.Player.Id);
            var tempRosterIds = rosters
                               .Where(r => r.IsTemp)
                               .Select(r => r.Id)
                               .ToArray();

            if (tempRosterIds.Length == 0)
                continue;

            await @this.Remove(tempRosterIds);
        }
    }

    internal static Task DeleteLocalTempRosters(this IPermanentStore<BaseballTeamRoster> @this,
                                                IEnumerable<BaseballGamePlayer> gamePlayers)
    {
        // Ids are deduplicated here, but the collection overload accepts duplicates and would
        // simply query the same player again.
        var playerIds = gamePlayers.Select(gp => gp.Player.Id).Distinct().ToArray();
        return @this.DeleteLocalTempRosters(playerIds);
    }

    #endregion // IPermanentStore<BaseballTeamRoster>

    #region VideoImport

    internal static IReadOnlyDictionary<string, string> GetLocalRawVideoFiles(this IEnumerable<VideoImport> imports,
                                                                              OfflineDataMode mode)
    {
        var result = new Dictionary<string, string>();

        foreach (var import in imports)
        {
            // In ChangesOnly mode an import whose upload has completed is skipped. In any other
            // mode every import with a playable file is included.
            switch (mode)
            {
                case OfflineDataMode.ChangesOnly
                    when import.UploadCompleted:
                    continue;
            }

            var filePath = import.GetPlayFilePath();
            if (string.IsNullOrEmpty(filePath))
            {
                continue;
            }

            // Keyed by AssetId; two imports with the same AssetId make Add throw.
            result.Add(import.AssetId, filePath);
        }

        return result;
    }

    #endregion // VideoImport

    #region DateTime

    /// <summary>
    /// Keeps the calendar day and marks it Utc without shifting the clock. For example, a Local
    /// value at 23:30 becomes 00:00 of that same day with Kind Utc, not a converted instant.
    /// </summary>
    internal static DateTime ToWebDate(this DateTime value) => DateTime.SpecifyKind(value.Date, DateTimeKind.Utc);

    internal static void CleanupBirthDate(this IEnumerable<BatballPlayer> players)
    {
        foreach (var player in players)
        {
            player.BirthDate = player.BirthDate.ToWebDate();
        }
    }

    internal static void ToWebDates(this BaseballTeamRoster roster)
    {
        roster.StartDate = roster.StartDate.ToWebDate();
        roster.EndDate = roster.EndDate.ToWebDate();
        // Also normalises the nested player's birth date, so the roster's Player must be set.
        roster.Player.BirthDate = roster.Player.BirthDate.ToWebDate();
    }

    #endregion // DateTime

    #region Unique

    internal static async Task<IEnumerable<T>> Unique<T>
        (this IEnumerable<T> annotations, Func<IEnumerable<string>, Task> deleteDuplicates)
        where T : Annotation
    {
        var result = new List<T>();
        var duplicateAnnotationIdsToDelete = new List<string>();
        // Annotations are grouped by the document they belong to, and one survivor is kept per
        // document.
        foreach (var g in annotations.GroupBy(a => a.Document.Id))
        {
            // The most recently Updated annotation survives. OrderByDescending is stable, so on a
            // tie the one seen first in the input is kept. For example, three annotations on one
            // document keep the newest and queue the other two ids for deletion.
            var sessionAnnotationsOrdered = g.OrderByDescending(a => a.Updated).ToArray();
            result.Add(sessionAnnotationsOrdered.First());
            duplicateAnnotationIdsToDelete.AddRange(sessionAnnotationsOrdered.Skip(1).Select(a => a.Id));
        }
        // The callback is invoked even when the list is empty, and the deletions are awaited
        // before the survivors are returned.
        await deleteDuplicates(duplicateAnnotationIdsToDelete);
        return result;
    }
    
    #endregion // Unique
    
    public static async Task RefreshWithDelete<T>
                                    (this IPermanentStore<T> store,
                                     IEnumerable<T> onlineRecords,
                                     Func<Task<IEnumerable<T>>> offlineCallback,
                                     CancellationToken cancellation = default)
                                        where T : IDocument
    {
        cancellation.ThrowIfCancellationRequested();
        var localRecords = await offlineCallback.Invoke();
        cancellation.ThrowIfCancellationRequested();

        // Local ids that are absent online are treated as deleted remotely. For example, local {a,
        // b, c} against online {b, c, d} removes only a.
        var localRecordsDeletedOnline = localRecords
                                       .Select(r => r.Id)
                                       .Except(onlineRecords.Select(r => r.Id))
                                       .ToArray();

        if (localRecordsDeletedOnline.Any())
        {
            store.Remove(localRecordsDeletedOnline, cancellation);
            cancellation.ThrowIfCancellationRequested();
        }

        // The online set is then written into the store. This step is skipped when the online set
        // is empty, in which case every local record was already queued for removal.
        if (onlineRecords.Any())
        {
            store.Refresh(onlineRecords, cancellation);
            cancellation.ThrowIfCancellationRequested();
        }
    }

    #region SaveChanges

    /// <summary>
    /// Saves updates in a separate batch for each record.
    /// Retries the records that were not saved until all of them are saved.
    /// </summary>
    public static async Task SaveUpdatesOneByOneUntilSuccess<TEntity>
                                                (this IReadOnlyDictionary<TEntity, ChangeSet<TEntity>> changesByEntity,
                                                 Func<TEntity, Task> updateTask,
                                                 IChangesStore<TEntity> changesStore,
                                                 CancellationToken cancellation = default)
                                                    where TEntity : IApiEntity
    {
        // A private copy is taken, so the caller's dictionary is never modified while saved
        // entries are removed between passes.
        var remainingChanges = changesByEntity
                              .ToDictionary(c => c.Key, c => c.Value);

        while (true)
        {
            var savedEntities = await TrySaveUpdatesOneByOne
                                    (remainingChanges, updateTask, changesStore, cancellation);
            cancellation.ThrowIfCancellationRequested();

            // Each saved entity comes from remainingChanges and appears once, so equal counts mean
            // this pass saved every entity that was left.
            if (savedEntities.Count == remainingChanges.Count)
                return;

            // Only saved entities are removed. If a pass saves none, the next pass retries the
            // same set unchanged.
            foreach (var savedEntity in savedEntities)
            {
                remainingChanges.Remove(savedEntity);
            }
        }
    }

    /// <summary>
    /// One pass: each entity is saved on its own; a saved entity's changes are dropped, a failed
    /// one's are marked failed (to be retried). Returns the saved entities.
    /// </summary>
    private static async Task<List<TEntity>> TrySaveUpdatesOneByOne<TEntity>
                                                (IReadOnlyDictionary<TEntity, ChangeSet<TEntity>> changesByEntity,
                                                 Func<TEntity, Task> updateTask,
                                                 IChangesStore<TEntity> changesStore,
                                                 CancellationToken cancellation)
                                                    where TEntity : IApiEntity
    {
        var saved = new List<TEntity>();
        // Each entity is processed in its own try block, so one failure does not stop the rest of
        // the pass.
        foreach (var (entity, changeSet) in changesByEntity)
        {
            cancellation.ThrowIfCancellationRequested();
            try
            {
                await updateTask(entity);
            }
            catch (Exception ex) when (!ex.IsGracefulCancel(cancellation))
            {
                Serilog.Log.Warning(ex, "Saving the changes of {EntityId} failed; they are retried.", changeSet.ChangedEntityId);
                await changesStore.SetChangesFailed(changeSet);
                continue;
            }

            // Changes are dropped only after updateTask completes, so a change set is never
            // discarded for an entity that was not saved.
            await changesStore.DropChanges(changeSet);
            saved.Add(entity);
        }

        return saved;
    }
    
    #endregion // SaveChanges
    
    #region Response

    internal static Response Merge(this IEnumerable<Response> sources)
    {
        var result = new Response();
        // The merged response fails if any source failed, and it carries every source's errors in
        // source order. An empty input gives a response that has not failed and has no errors.
        result.Failed = sources.Any(s => s.Failed);
        result.Errors = sources.SelectMany(s => s.Errors).ToList();
        return result;
    }

    #endregion // Response

    public static void UpdateUtcDates(this ITimeZonesProvider timeZonesProvider, IEnumerable<Game> games)
    {
        foreach (var game in games)
        {
            // Only Local-kind values are converted. Utc and Unspecified values are left alone, so
            // a second call changes nothing.
            if (game.Utc.Kind == DateTimeKind.Local)
            {
                game.Utc = game.Utc.ToUniversalTime();
                // The display Date is recomputed in the game's own time zone. It falls back to the
                // machine's local zone when the key is empty or the provider returns null for it.
                var timeZone = string.IsNullOrEmpty(game.TimeZone)
                                   ? TimeZoneInfo.Local
                                   : timeZonesProvider.GetTimeZoneByKey(game.TimeZone) ?? TimeZoneInfo.Local;

                // Date is refreshed only when Utc was converted on this call; a game that already
                // holds a UTC Utc value keeps its existing Date.
                game.Date = timeZonesProvider.ConvertFromUtc(game.Utc, timeZone);
            }

            if (game.LogDate is { Kind: DateTimeKind.Local })
            {
                game.LogDate = game.LogDate.Value.ToUniversalTime();
            }
        }
    }

    public static void UpdateUtcDates(this ITimeZonesProvider timeZonesProvider,
                                      IEnumerable<PracticeSession> sessions)
    {
        foreach (var session in sessions)
        {
            if (session.Utc.Kind == DateTimeKind.Local)
            {
                session.Utc = session.Utc.ToUniversalTime();
                // Uses the same zone fallback as the game overload: an empty key or an unresolved
                // key falls back to TimeZoneInfo.Local.
                var timeZone = string.IsNullOrEmpty(session.TimeZone)
                                   ? TimeZoneInfo.Local
                                   : timeZonesProvider.GetTimeZoneByKey(session.TimeZone) ?? TimeZoneInfo.Local;

                session.Date = timeZonesProvider.ConvertFromUtc(session.Utc, timeZone);
            }

            if (session.LogDate is { Kind: DateTimeKind.Local })
            {
                session.LogDate = session.LogDate.Value.ToUniversalTime();
            }
        }
    }

    internal static void UpdateUtcDates(this IEnumerable<BaseballEventEntity> events)
    {
        // Events without a video group or track list are filtered out. Every remaining track's
        // segments, and each segment's Video, are dereferenced directly.
        events.Where(e => e.VideoGroup?.VideoTracks != null)
              .SelectMany(e => e.VideoGroup.VideoTracks)
              .SelectMany(t => t.Segments)
              .Select(s => s.Video)
              .ToList()
              .ForEach
                  (v =>
                   {
                       // Start and end are converted independently, and a null or non-Local value
                       // is left unchanged.
                       if (v.UtcTimeStart is { Kind: DateTimeKind.Local })
                       {
                           v.UtcTimeStart = v.UtcTimeStart.Value.ToUniversalTime();
                       }

                       if (v.UtcTimeEnd is { Kind: DateTimeKind.Local })
                       {
                           v.UtcTimeEnd = v.UtcTimeEnd.Value.ToUniversalTime();
                       }
                   });
    }

    internal static void UpdateUtcDates(this IEnumerable<PracticeEventEntity> events)
    {
        // Same traversal as the baseball-event overload, applied to practice events.
        events.Where(e => e.VideoGroup?.VideoTracks != null)
              .SelectMany(e => e.VideoGroup.VideoTracks)
              .SelectMany(t => t.Segments)
              .Select(s => s.Video)
              .ToList()
              .ForEach
                  (v =>
                   {
                       if (v.UtcTimeStart is { Kind: DateTimeKind.Local })
                       {
                           v.UtcTimeStart = v.UtcTimeStart.Value.ToUniversalTime();
                       }

                       if (v.UtcTimeEnd is { Kind: DateTimeKind.Local })
                       {
                           v.UtcTimeEnd = v.UtcTimeEnd.Value.ToUniversalTime();
                       }
                   });
    }
    
    internal static void UpdateUtcDates(this ContentGroup contentGroup)
    {
        // The origin entry may be null; the nullable receiver of the private overload lets it pass
        // through without effect.
        contentGroup.UTCOrigin.UpdateUtcDates();
        
        foreach (var eventTimeGroup in contentGroup.EventTimeMap)
        {
            foreach (var eventTimeEntry in eventTimeGroup.Entries)
            {
                // The start and end times are always present and are checked directly. Their
                // source counterparts are nullable and are converted only when they are set and
                // Local.
                if (eventTimeEntry.StartTimeUtc.Kind == DateTimeKind.Local)
                {
                    eventTimeEntry.StartTimeUtc = eventTimeEntry.StartTimeUtc.ToUniversalTime();
                }
                if (eventTimeEntry.SourceStartTimeUtc is { Kind: DateTimeKind.Local })
                {
                    eventTimeEntry.SourceStartTimeUtc = eventTimeEntry.SourceStartTimeUtc.Value.ToUniversalTime();
                }
                
                if (eventTimeEntry.EndTimeUtc.Kind == DateTimeKind.Local)
                {
                    eventTimeEntry.EndTimeUtc = eventTimeEntry.EndTimeUtc.ToUniversalTime();
                }
                if (eventTimeEntry.SourceEndTimeUtc is { Kind: DateTimeKind.Local })
                {
                    eventTimeEntry.SourceEndTimeUtc = eventTimeEntry.SourceEndTimeUtc.Value.ToUniversalTime();
                }
            }
        }
        
        foreach (var assetSyncPointEntry in contentGroup.AssetTimeMap)
        {
            // Both sides of each sync point are normalised, and either may be null.
            assetSyncPointEntry.ReferenceEntry.UpdateUtcDates();
            assetSyncPointEntry.SynchronizedEntry.UpdateUtcDates();
        }
    }
    
    private static void UpdateUtcDates(this AssetTimeEntry? assetTimeEntry)
    {
        // The property pattern is false for a null entry, so nothing is dereferenced in that case.
        if (assetTimeEntry is { TimeUtc.Kind: DateTimeKind.Local })
        {
            assetTimeEntry.TimeUtc = assetTimeEntry.TimeUtc.ToUniversalTime();
        }
    }
    
    internal static void UpdateUtcDates(this IEnumerable<ContentGroup> contentGroups)
    {
        // Each group is handled fully by the single-group overload, in input order.
        foreach (var contentGroup in contentGroups)
        {
            contentGroup.UpdateUtcDates();
        }
    }
}
