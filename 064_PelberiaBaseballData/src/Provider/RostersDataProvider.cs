/*
 * Serves baseball team rosters through an offline-supporting base that pairs a web provider with a
 * local one. Reads go through Query. Writes go through Execute, whose local alternative records
 * the change in a changes store and updates the search index. Download streams a sport's rosters
 * from the web in batches and pushes each batch into an Rx pipeline. That pipeline buffers batches
 * while a save runs and writes them to the local permanent store and index on one event-loop
 * thread, so saves never overlap and the download is not held up by them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Baseball.Model.Base;
using Pelberia.Data.OfflineSupport;
using LanvaLix;
using LanvaLix.Sport;

namespace Pelberia.Baseball.Data.Provider;

internal sealed class RostersDataProvider(
    IOfflineSupportDataProviderContext context,
    Web.WebRostersDataProvider webProvider,
    IRosterDataProvider localProvider,
    ISearchPermanentStore<BaseballTeamRoster> store,
    IChangesStore<BaseballTeamRoster> changesStore,
    IdFactory idFactory)
    : OfflineSupportDataProviderBase<IRosterDataProvider>(context, webProvider, localProvider)
    , IRosterDataProvider
{
    /// <summary>
    /// Search-capable permanent store for rosters; Download writes records through its Store and
    /// adds or removes the matching index entries alongside them.
    /// </summary>
    private readonly ISearchPermanentStore<BaseballTeamRoster> _teamRostersStore = store;
    /// <summary>
    /// Records local inserts, updates and deletes on the local path of Execute.
    /// </summary>
    private readonly IChangesStore<BaseballTeamRoster> _changeStore = changesStore;
    private readonly IdFactory _idFactory = idFactory;
    /// <summary>
    /// Upper bound on records handed to one Refresh/TryIndex call; 25000 rosters are saved as
    /// chunks of 10000, 10000 and 5000.
    /// </summary>
    private const int MaxSaveBatchSize = 10000;

    public Task<IEnumerable<BaseballTeamRoster>> GetById(
        IEnumerable<string> ids,
        CancellationToken cancellation = default)
    {
        // Reads hand the same call to Query for the web or local provider, with no follow-up
        // action, so nothing is copied into the local store here.
        return Query(_ => _.GetById(ids, cancellation),
            () => false,
            null,
            cancellation);

    }

    public async Task<IEnumerable<BaseballTeamRoster>> Download(
        MonikerRef sport,
        DateTime? lastUpdated = null,
        DateTime? startDate = null,
        CancellationToken cancellation = default,
        Action<(int Batch, int TotalBatches, int Total)>? progressReport = null,
        Func<Exception, int, Task>? onError = null)
    {
        this.LogDebug("OfflineData", $"Downloading {sport.Name} team rosters" + (lastUpdated.HasValue
                          ? $" changed since {lastUpdated.Value.ToShortDateString()}"
                          : " from scratch")
                      + (startDate.HasValue ? $" from start date {startDate.Value.ToShortDateString()}" : string.Empty)
                      + " ...");
        // Counts every record handled by ProcessBuffer, deleted ones included, and feeds both the
        // saved-batch estimate and the final log.
        var totalRecordsSavedToLocalDatabase = 0;
        // Every batch delivered by the web download is pushed here and collected by Buffer until
        // the next notification.
        var nextBatchDownloaded = new Subject<Web.BaseballTeamRosterEventArgs>();
        // Each signal closes the current buffer: it fires when a batch arrives while no save runs
        // and again after each save, so batches that arrived during a save are flushed together.
        var processBufferNotifier = new Subject<Unit>();
        // Set and cleared by ProcessBuffer on the scheduler thread and read by OnBatchDownloaded
        // to decide whether to trigger a flush itself.
        bool isSavingToLocalDbInProgress = false;

        void Batch(Web.BaseballTeamRosterEventArgs args)
        {
            if (args == null)
            {
                throw new ArgumentNullException(nameof(args));
            }

            int savedBatches = 0;
            if (args.BatchSize > 0)
            {
                // Converts saved records into batches, rounding up: 2500 records with a batch size
                // of 1000 give 3, and a zero batch size leaves 0.
                savedBatches = (int)Math.Ceiling(totalRecordsSavedToLocalDatabase / (double)args.BatchSize);
            }

            // Passes total batches, downloaded batches and the saved-batch estimate, in that
            // order.
            progressReport?.Invoke((args.TotalBatches, args.DownloadedBatches, savedBatches));
        }

        void ProcessBuffer(IList<Web.BaseballTeamRosterEventArgs> v)
        {
            cancellation.ThrowIfCancellationRequested();
            // An empty buffer returns before the notifier fires, so a flush with nothing pending
            // does not start another.
            if (v.Count == 0)
                return;
            isSavingToLocalDbInProgress = true;
            var records = v.SelectMany(x => x.Records)
                .ToArray();
            if (records.Any())
            {
                var msg = $"{records.Length} {sport.Name} team rosters to local database from {v.Count} batch(es); " +
                          $"records {v[0].TotalReadRecords - v[0].Records.Count}-{v[^1].TotalReadRecords}/{v[^1].TotalRecords}";
                this.LogDebug("OfflineData", $"Saving {msg} ...");
                // Deletions are handled only for incremental downloads, where lastUpdated is set;
                // in a full download, IsDeleted records are simply left out of the save below.
                if (lastUpdated.HasValue)
                {
                    var deletedIds = records.Where(r => r.IsDeleted).Select(r => r.Id).Distinct().ToArray();
                    if (deletedIds.Any())
                    {
                        _teamRostersStore.Store.Remove(deletedIds, cancellation);
                        _teamRostersStore.TryRemoveIndex(deletedIds, cancellation);
                        cancellation.ThrowIfCancellationRequested();
                        this.LogDebug("OfflineData", $"Removed {deletedIds.Length} {sport.Name} deleted team rosters from local database.");
                    }
                }
                var notDeletedRecords = records.Where(r => !r.IsDeleted).ToArray();
                if (notDeletedRecords.Any())
                {
                    var chunkNumber = 1;
                    foreach (var chunk in notDeletedRecords.Chunk(MaxSaveBatchSize))
                    {
                        this.LogDebug("OfflineData", $"Saving chunk #{chunkNumber++} with {chunk.Count()} rosters in it.");
                        _teamRostersStore.Store.Refresh(chunk, cancellation);
                        // Indexes every chunk unconditionally, whereas Insert and Update index
                        // only while IsOffline holds.
                        _teamRostersStore.TryIndex(chunk, () => true, cancellation);
                        cancellation.ThrowIfCancellationRequested();
                    }
                }

                totalRecordsSavedToLocalDatabase += records.Length;
                // Progress is reported with the last batch of the buffer, which carries the latest
                // batch size and counts.
                Batch(v[^1]);
            }
            // Clearing the flag and signalling lets batches that arrived during this save form the
            // next buffer.
            isSavingToLocalDbInProgress = false;
            processBufferNotifier.OnNext(Unit.Default);
        }

        // One dedicated thread runs the ProcessBuffer calls in order; it is disposed at method
        // exit, after the awaited save pipeline has completed.
        using var scheduler = new EventLoopScheduler();
        var saveToLocalDbObservable = nextBatchDownloaded
            // Send sequentially, don't start new sending until returned task is completed
            .Buffer(processBufferNotifier)
            .ObserveOn(scheduler)
            .Do(ProcessBuffer);
        cancellation.ThrowIfCancellationRequested();
        // The web call streams batches to OnBatchDownloaded; the second delegate, the local
        // Download, is passed as the alternative path to Execute.
        var downloadTask = Execute(
            () => ((Web.WebRostersDataProvider)Web).GetTeamRosters(sport, lastUpdated, startDate,
                OnBatchDownloaded, onError, cancellation),
            () => GetDownloadTask(sport, lastUpdated, startDate, cancellation),
            () => false,
            cancellation);
        // Waits for both the download and the save pipeline; ToTask subscribes to the pipeline and
        // finishes when it completes.
        await Task.WhenAll(
            Task.Run(async () =>
            {
                // Completing the subject in finally, even when the download fails or is cancelled,
                // makes Buffer emit what remains and end the sequence, so the save task can
                // finish.
                try
                {
                    await downloadTask;
                }
                finally
                {
                    //load buffer observable with pending notifications
                    nextBatchDownloaded.OnCompleted();
                }
            }, cancellation),
            saveToLocalDbObservable.ToTask(cancellation));

        this.LogDebug("OfflineData", $"Download {sport.Name} team rosters completed;" +
                      $" downloaded {downloadTask.Result.Count()} records," +
                      $" saved {totalRecordsSavedToLocalDatabase} records to local database.");
        // Result is already available because WhenAll awaited the download task.
        return downloadTask.Result;

        Task OnBatchDownloaded(Web.BaseballTeamRosterEventArgs args)
        {
            cancellation.ThrowIfCancellationRequested();
            Batch(args);
            nextBatchDownloaded.OnNext(args);
            // While a save runs, the batch just waits in the buffer until the signal at the end of
            // ProcessBuffer flushes it.
            if (!isSavingToLocalDbInProgress)
            {
                processBufferNotifier.OnNext(Unit.Default);
            }
            // Returning a completed task keeps the download from waiting on local saves.
            return Task.CompletedTask;
        }

        Task<IEnumerable<BaseballTeamRoster>> GetDownloadTask(
            MonikerRef sport,
            DateTime? lastUpdated,
            DateTime? startDate,
            CancellationToken cancellation) => Local.Download(sport, lastUpdated, startDate, cancellation);
    }

    public Task<int> GetDownloadBatches(
        string sportId,
        DateTime? lastUpdated = null,
        DateTime? startDate = null,
        CancellationToken cancellation = default)
    {
        return Query(_ => _.GetDownloadBatches(sportId, lastUpdated, startDate, cancellation),
            () => false,
            null, cancellation);
    }

    public Task<IEnumerable<BaseballTeamRoster>> GetByTeamAndTimePeriod(
        string teamId,
        DateTime startDate,
        DateTime? endDate = null,
        CancellationToken cancellation = default)
    {
        return Query(_ => _.GetByTeamAndTimePeriod(teamId, startDate, endDate, cancellation),
            () => false,
            null,
            cancellation);
    }

    public Task<IEnumerable<BaseballTeamRoster>> GetByPlayer(string playerId,
        Source? source = null,
        CancellationToken cancellation = default)
    {
        return Query(_ => _.GetByPlayer(playerId, source, cancellation),
            () => false,
            null,
            cancellation);
    }

    public Task<IEnumerable<BaseballTeamRoster>> GetByPlayer(IEnumerable<string> playerIds,
        DateTime? date = null,
        CancellationToken cancellation = default)
    {
        return Query(_ => _.GetByPlayer(playerIds, date, cancellation),
            () => false,
            null,
            cancellation);
    }

    public Task<IEnumerable<BaseballTeamRoster>> GetPlayerTeamHistory(
        IEnumerable<string> playerIds,
        CancellationToken cancellation = default)
    {
        return Query(_ => _.GetPlayerTeamHistory(playerIds, cancellation),
            () => false,
            null,
            cancellation);
    }

    public Task<IEnumerable<BaseballTeamRoster>> SearchByPrefix(string searchTerm,
        string sportId, DateTime? date = null, int skip = 0,
        int take = 15, CancellationToken cancellation = default)
    {
        return Query(_ => _.SearchByPrefix(searchTerm, sportId, date, skip, take, cancellation),
            () => false , null, cancellation);
    }

    /// <summary>
    /// Missing Ids get a new value from the id factory, and every roster gets local current time as
    /// Updated, before either path runs. Both delegates enumerate rosters again, so they see these
    /// changes when it yields the same objects each time.
    /// </summary>
    public async Task Insert(IEnumerable<BaseballTeamRoster> rosters)
    {
        foreach (var roster in rosters)
        {
            if (string.IsNullOrEmpty(roster.Id))
            {
                roster.Id = _idFactory.CreateId();
            }

            roster.Updated = DateTime.Now;
        }

        // The local path registers the additions in the changes store and indexes them with
        // IsOffline as the indexing condition.
        await Execute(_ => _.Insert(rosters),
            () => Task.WhenAll(
                _changeStore.RegisterAddAsync(rosters),
                _teamRostersStore.TryIndexAsync(rosters, () => IsOffline)),
            nameof(Insert));
    }

    public async Task Update(IEnumerable<BaseballTeamRoster> rosters)
    {
        foreach (var roster in rosters)
        {
            roster.Updated = DateTime.Now;
        }

        // Same as Insert, except existing Ids are kept and the changes are registered as updates.
        await Execute(_ => _.Update(rosters),
            () => Task.WhenAll(
                _changeStore.RegisterUpdateAsync(rosters),
                _teamRostersStore.TryIndexAsync(rosters, () => IsOffline)));
    }

    public Task DeleteById(IEnumerable<string> rosterIds)
    {
        // The local path registers the deletions and drops the ids from the search index.
        return Execute(_ => _.DeleteById(rosterIds),
            () => Task.WhenAll(
                _changeStore.RegisterDeleteAsync(rosterIds),
                _teamRostersStore.TryRemoveIndexAsync(rosterIds)));
    }

}
