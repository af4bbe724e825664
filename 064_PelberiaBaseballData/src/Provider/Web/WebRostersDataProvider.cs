/*
 * Reads and writes baseball team rosters through the web client's TeamRosters endpoints for the
 * IRosterDataProvider contract. Reads either page by hand, advancing a skip offset until a page
 * comes back empty, or hand paging to the client's GetAll helper. The bulk download in
 * GetTeamRosters counts matching records first and then pages through them. It retries connection
 * failures and raises a BaseballTeamRosterEventArgs after every page so callers can track
 * progress. Player lookups split large id sets into chunks fetched in bounded parallel waves, and
 * inserts, updates and deletes send one request per roster at the same time.
 */
using Polly;
using Pelberia.Api.Commands.Baseball;
using Pelberia.Client;
using Pelberia.Data.OfflineSupport;
using LanvaLix;
using LanvaLix.Sport;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Baseball.Data.Provider.Web;

internal sealed class WebRostersDataProvider(
    ISynergyClient webClient,
    IdFactory idFactory
) : WebDataProviderBase<BaseballTeamRoster>(webClient, idFactory), IRosterDataProvider
{
    /// <summary>
    /// Passed to GetAll for each player chunk so that a chunk's own pages are requested with
    /// MaxParallelCalls set to 1; parallelism comes only from running chunks side by side.
    /// </summary>
    private static readonly GetAllOptions _getByPlayersGetAllOptions = new() { MaxParallelCalls = 1 };
    private const int GetByPlayersChunkSize = 150;
    private const int GetByPlayersMaxParallelChunks = 8;

    /// <summary>
    /// This web provider has no local counterpart, so reading Local always throws.
    /// </summary>
    IRosterDataProvider IRosterDataProvider.Local => throw new InvalidOperationException();

    /// <summary>
    /// Requests 300 records at a time, starting at offset 0, and stops after the first empty page;
    /// that empty page is the last request made.
    /// </summary>
    public override async Task<IEnumerable<BaseballTeamRoster>> GetById(IEnumerable<string> ids, CancellationToken cancellation = default)
    {
        var list = new List<BaseballTeamRoster>();
        int pageSize = 300;
        int skip = 0;
        PagedResponse<BaseballTeamRoster> rosters = null;
        do
        {
            rosters = await _webClient.Baseball.TeamRosters.Get(ids, skip, pageSize, cancellation);
            skip += pageSize;

            list.AddRange(rosters.Result);
        }
        while (rosters.Result.Any());
      
        return list;
    }

    /// <summary>
    /// Adapts GetTeamRosters to the public signature, turning each batch event into a progress
    /// tuple whose third item is always 0. A missing onError becomes a completed task so the retry
    /// callback never returns null.
    /// </summary>
    public Task<IEnumerable<BaseballTeamRoster>> Download(MonikerRef sport, DateTime? lastUpdated = null, DateTime? startDate = null,
            CancellationToken cancellation = default, Action<(int Batch, int TotalBatches, int Total)> progressReport = null,
            Func<Exception, int, Task> onError = null) =>
        GetTeamRosters(sport, lastUpdated, startDate, e =>
        {
            if (progressReport != null)
            {
                progressReport((e.TotalBatches, e.DownloadedBatches, 0));
            }

            return Task.CompletedTask;
        }, (ex, attempt) => onError?.Invoke(ex, attempt) ?? Task.CompletedTask, cancellation);

    internal async Task<IEnumerable<BaseballTeamRoster>> GetTeamRosters(MonikerRef sport, DateTime? lastUpdated, DateTime? startDate,
                                                 Func<BaseballTeamRosterEventArgs, Task> onBatchLoaded,
                                                 Func<Exception, int, Task> onError, CancellationToken cancellation = default)
    {
        // Any start date that is not UTC or has a time of day is replaced by midnight UTC on the
        // same calendar day. Its year, month and day are kept without time-zone conversion, so a
        // local value at 15:30 keeps its day and loses its time.
        if (startDate is { Kind: not DateTimeKind.Utc } or { TimeOfDay.Ticks: > 0L })
        {
            startDate = new DateTime(startDate.Value.Year, startDate.Value.Month, startDate.Value.Day, 0, 0, 0, DateTimeKind.Utc);
        }

        int rostersPageSize = 0;
        // Only exceptions that IsConnectionFailed accepts are retried, forever and with no delay,
        // and onError is told each attempt number; any other exception ends the download.
        var retryPolicy = Policy.Handle<Exception>(ex => ex.IsConnectionFailed(cancellation))
                                .WaitAndRetryForeverAsync(_ => TimeSpan.Zero,
                                                          (ex, attempt, _) => onError(ex, attempt));

        // The total is fetched once, up front, with the same filters as the page requests, and is
        // used to compute the batch totals reported for every page.
        long totalRecords = await _webClient.Baseball.TeamRosters.GetByLastUpdatedCount(
            sport.Id,
            lastUpdated,
            startDate,
            lastUpdated.HasValue,
            cancellation
        );

        return (await _webClient.GetAll(async o =>
        {
            // The offset comes from GetAll and is sent as the number of records already read.
            int alreadyRead = o.Skip;

            // ExecuteAndCaptureAsync returns the outcome instead of throwing, so a failure is
            // rethrown explicitly below.
            var response =
                await retryPolicy.ExecuteAndCaptureAsync(_ => _webClient.Baseball.TeamRosters
                                            .GetByLastUpdatedResults(sport.Id, lastUpdated, startDate, lastUpdated.HasValue, alreadyRead, cancellationToken: cancellation), cancellation);

            cancellation.ThrowIfCancellationRequested();

            if (response.Outcome == OutcomeType.Failure)
            {
                throw response.FinalException;
            }

            // The first page's size is fixed as the batch size. With 300 rows per page and 1000
            // records in total, the second page gives totalRead 600, so DownloadedBatches is 2 and
            // TotalBatches is ceil(1000/300) = 4. An empty first page leaves the size at 0 and
            // both counts at 0.
            rostersPageSize = rostersPageSize == 0 ? response.Result!.Count : rostersPageSize;
            int totalRead = alreadyRead + response.Result!.Count;

            var args = new BaseballTeamRosterEventArgs(
                rostersPageSize,
                rostersPageSize == 0 ? 0 : (int)Math.Ceiling(1D * totalRead / rostersPageSize),
                rostersPageSize == 0 ? 0 : (int)Math.Ceiling(1D * totalRecords / rostersPageSize),
                totalRead,
                totalRecords,
                response.Result!
            );

            // The batch callback is awaited before the page is handed back, so a slow handler
            // holds up the next request.
            await onBatchLoaded(args);

            return new PagedResponse<BaseballTeamRoster>(response.Result!, (int)totalRecords);
        }, cancellation: cancellation))!;
    }

    /// <summary>
    /// Returns the record count from the same count query GetTeamRosters uses, cast to int.
    /// </summary>
    public async Task<int> GetDownloadBatches(string sportId, DateTime? lastUpdated = null, DateTime? startDate = null, CancellationToken cancellation = default)
    {
        return (int)await _webClient.Baseball.TeamRosters.GetByLastUpdatedCount(
            sportId,
            lastUpdated,
            startDate,
            lastUpdated.HasValue,
            cancellation
        );
    }

    public Task<IEnumerable<BaseballTeamRoster>> GetByTeamAndTimePeriod(string teamId, DateTime startDate, DateTime? endDate = null, CancellationToken cancellation = default)
    {
        return _webClient.GetAll(o => _webClient.Baseball.TeamRosters.GetByTeamAndTimePeriod(teamId, startDate, endDate, o.Skip, cancellationToken: cancellation), cancellation: cancellation)!;
    }

    public Task<IEnumerable<BaseballTeamRoster>> GetByPlayer(string playerId, Source? source = null, CancellationToken cancellation = default)
    {
        return _webClient.GetAll(o => _webClient.Baseball.TeamRosters
                                     .GetByPlayers(new[] { playerId }, source: source,
                                         skip: o.Skip, cancellationToken: cancellation), cancellation: cancellation)!;
    }
    
    /// <summary>
    /// An empty id set returns at once without a request. Without a date, a fixed fallback date in
    /// UTC is used.
    /// </summary>
    public async Task<IEnumerable<BaseballTeamRoster>> GetByPlayer(IEnumerable<string> playerIds, DateTime? date = null, CancellationToken cancellation = default)
    {
        var ids = playerIds as string[] ?? playerIds.ToArray();
        if (ids.Length == 0)
            return Array.Empty<BaseballTeamRoster>();

        DateTime webDate = date?.ToWebDate() ?? new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        // Up to 150 ids fit in a single chunked query and need no splitting.
        if (ids.Length <= GetByPlayersChunkSize)
            return await GetByPlayersAtDate(ids, webDate, cancellation);

        // Splits the ids into chunks of 150. For 2000 ids that gives 14 chunks: 13 of 150 and one
        // of 50.
        string[][] chunks = ids
            .Chunk(GetByPlayersChunkSize)
            .Select(chunk => chunk.ToArray())
            .ToArray();

        var rosterResults = new List<BaseballTeamRoster>();
        int offset = 0;
        while (offset < chunks.Length)
        {
            // Each wave starts up to 8 chunk queries at once and waits for all of them before the
            // next wave, so 14 chunks run as waves of 8 and 6. Results are appended in chunk
            // order.
            IEnumerable<Task<IEnumerable<BaseballTeamRoster>>> waveTasks = chunks
                .Skip(offset)
                .Take(GetByPlayersMaxParallelChunks)
                .Select(chunkIds => GetByPlayersAtDate(chunkIds, webDate, cancellation));

            foreach (IEnumerable<BaseballTeamRoster> waveResult in await Task.WhenAll(waveTasks))
                rosterResults.AddRange(waveResult);

            offset += GetByPlayersMaxParallelChunks;
        }
        return rosterResults;
    }

    /// <summary>
    /// The same date is sent as both range bounds, asking for rosters in effect on that single day.
    /// </summary>
    private Task<IEnumerable<BaseballTeamRoster>> GetByPlayersAtDate(string[] playerIds, DateTime webDate, CancellationToken cancellation) =>
        _webClient.GetAll(
            o => _webClient.Baseball.TeamRosters.GetByPlayers(
                playerIds,
                webDate,
                webDate,
                skip: o.Skip,
                take: o.Take,
                cancellationToken: cancellation),
            cancellation: cancellation,
            options: _getByPlayersGetAllOptions)!;

    /// <summary>
    /// Same hand-paging loop as GetById, 300 per page, with no date filter, so all roster entries
    /// for the players are returned.
    /// </summary>
    public async Task<IEnumerable<BaseballTeamRoster>> GetPlayerTeamHistory(IEnumerable<string> playerIds, CancellationToken cancellation = default)
    {
        var rosters = new List<BaseballTeamRoster>();
        int pageSize = 300;
        int skip = 0;
        PagedResponse<BaseballTeamRoster> response = null;
        do
        {
            response = await _webClient.Baseball.TeamRosters.GetByPlayers(playerIds, skip: skip, take: pageSize, cancellationToken: cancellation);
            skip += pageSize;

            rosters.AddRange(response.Result);
        }
        while (response.Result.Any());

        return rosters;
    }

    public async Task<IEnumerable<BaseballTeamRoster>> SearchByPrefix(string searchTerm, string sportId, DateTime? date = null,
            int skip = 0, int take = 15, CancellationToken cancellation = default)
    {
        var timePeriodDate = date?.ToWebDate();
        // Results are ordered by last name, then first name, then position code.
        var sortOrders = new List<SortOrder>()
        {
            new SortOrder { By = BaseballTeamRosterOrderBy.LastName.ToString() },
            new SortOrder { By = BaseballTeamRosterOrderBy.FirstName.ToString() },
            new SortOrder { By = BaseballTeamRosterOrderBy.PositionCode.ToString() }
        };

         var rosters = await _webClient.Baseball.TeamRosters.SearchByPrefix(
             searchTerm,
             sportId,
             timePeriodDate,
             sortOrders,
             skip: skip,
             take: take,
             cancellationToken: cancellation
         );
         return rosters.Result;
    }

    /// <summary>
    /// Each roster's dates are converted in place before its create request, so callers see the
    /// converted values afterwards. ToArray starts every request at once, and the ids come back in
    /// input order with an always-empty error list.
    /// </summary>
    protected override async Task<Response<IEnumerable<string>>> InsertCore(IEnumerable<BaseballTeamRoster> rosters)
    {
        var tasks = rosters.Select(roster =>
        {
            roster.ToWebDates();
            return _webClient.Baseball.TeamRosters.CreateTemp(roster);
        })
            .ToArray();

        await Task.WhenAll(tasks);

        return new Response<IEnumerable<string>>
        {
            Result = tasks.Select(task => task.Result.Result).ToList(),
            Errors = new List<string>()
        };
    }

    /// <summary>
    /// Same in-place date conversion and concurrent requests as InsertCore; the individual
    /// responses are merged into one.
    /// </summary>
    protected override async Task<Response> UpdateCore(IEnumerable<BaseballTeamRoster> rosters)
    {
        var tasks = rosters.Select(roster =>
        {
            roster.ToWebDates();
            return _webClient.Baseball.TeamRosters.UpdateTemp(roster);
        })
            .ToArray();

        await Task.WhenAll(tasks);

        return tasks.Select(t => t.Result).Merge();
    }

    /// <summary>
    /// Task.WhenAll enumerates the lazy selection, starting one delete per id concurrently, and
    /// completes after all of them finish.
    /// </summary>
    public Task DeleteById(IEnumerable<string> rosterIds)
    {
        IEnumerable<Task> promises = rosterIds.Select(rosterId => _webClient.Baseball.TeamRosters.DeleteTemp(rosterId));
        return Task.WhenAll(promises);
    }
}

internal sealed class BaseballTeamRosterEventArgs
{
    internal BaseballTeamRosterEventArgs(int pageSize, int downloadedBatches, int totalBatches, long totalReadRecords, long totalRecords, IList<BaseballTeamRoster> records)
    {
        BatchSize = pageSize;
        DownloadedBatches = downloadedBatches;
        TotalBatches = totalBatches;
        TotalRecords = totalRecords;
        TotalReadRecords = totalReadRecords;
        Records = records;
    }

    /// <summary>
    /// True only for the event raised after a single batch has been read, as computed in
    /// GetTeamRosters.
    /// </summary>
    internal bool FirstBatch => DownloadedBatches == 1;
    internal int BatchSize { get; }
    internal long TotalRecords { get; }
    internal long TotalReadRecords { get; }
    internal int DownloadedBatches { get; }
    internal int TotalBatches { get; }
    internal IList<BaseballTeamRoster> Records { get; }
}
