/*
 * Answers baseball team roster queries from the permanent store inherited from
 * LocalDataProviderBase. GetByTeamAndTimePeriod runs a date-bounded store query. When no end date
 * is given, it also runs one follow-up query per doubtful player and drops that player's rosters
 * if their latest roster is with another team. The GetByPlayer overloads filter by owner, or pick
 * one roster per player by date through FindRosterByDate. Download calls throw
 * InvalidOperationException, and history and prefix search return empty results.
 */
using Pelberia.Data;
using Pelberia.Data.OfflineSupport;
using LanvaLix;
using LanvaLix.Sport;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Baseball.Data.Provider.Local
{
    internal sealed class LocalRostersDataProvider : LocalDataProviderBase<BaseballTeamRoster>, IRosterDataProvider
    {
        internal LocalRostersDataProvider(IPermanentStore<BaseballTeamRoster> store, IChangesStore<BaseballTeamRoster> changeStore, IdFactory idFactory)
            : base(store, changeStore, idFactory)
        {
        }

        IRosterDataProvider IRosterDataProvider.Local => this;

        public Task<IEnumerable<BaseballTeamRoster>> GetById(IEnumerable<string> ids, CancellationToken cancellation = default)
        {
            if (ids.IsEmpty())
            {
                return Task.FromResult(Enumerable.Empty<BaseballTeamRoster>());
            }
            return _store.QueryAsync(r => ids.Contains(r.Id), cancellation);
        }

        Task<IEnumerable<BaseballTeamRoster>> IRosterDataProvider.Download(MonikerRef sport,
                                        DateTime? lastUpdated,
                                        DateTime? startDate,
                                        CancellationToken cancellation,
                                        Action<(int Batch, int TotalBatches, int Total)> progressReport,
                                        Func<Exception, int, Task> onError) => throw new InvalidOperationException();

        Task<int> IRosterDataProvider.GetDownloadBatches(string sportId, DateTime? lastUpdated, DateTime? startDate, CancellationToken cancellation) => throw new InvalidOperationException();

        public async Task<IEnumerable<BaseballTeamRoster>> GetByTeamAndTimePeriod(string teamId, DateTime startDate, DateTime? endDate = null, CancellationToken cancellation = default)
        {
            // The start day is widened to its full span. For a start at 14:30, maxStartDate is
            // 23:59:59 and minStartDate is 00:00:00 of that same day.
            DateTime maxStartDate = NormalizeDateTime(startDate, 23, 59, 59);
            DateTime minStartDate = NormalizeDateTime(startDate, 0, 0, 0);
            if (endDate.HasValue)
            {
                // The end date also moves to the last second of its day, so a roster must end no
                // earlier than 23:59:59 of that day to match.
                endDate = NormalizeDateTime(endDate.Value, 23, 59, 59);
            }

            // Every roster must start by the end of the start day. With an end date, it must also
            // end at or after the end of the end day. Without one, it need only end no earlier
            // than one year before startDate, for example at or after 14:30 a year before a 14:30
            // start.
            Expression<Func<BaseballTeamRoster, bool>> expr = endDate.HasValue
                    ? (tr => tr.Team.Id == teamId && tr.StartDate <= maxStartDate && tr.EndDate >= endDate)
                    : (tr => tr.Team.Id == teamId && tr.StartDate <= maxStartDate && tr.EndDate >= startDate.AddYears(-1));
            var result = (await _store.QueryAsync(expr, cancellation)).ToList();

            if (!endDate.HasValue)
            {
                // A player is doubtful when every fetched roster of theirs ended before the start
                // day began, so none covers the start date.
                var suspiciousPlayers = result.GroupBy(r => r.Player.Id).Where(g => g.All(tr => tr.EndDate < minStartDate)).Select(g => g.Key).ToArray();
                // One query per doubtful player is started without awaiting. Each fetches all of
                // that player's rosters, with any team, that start by the end of the start day,
                // keyed by player id.
                var otherTeamByPlayerId = suspiciousPlayers.ToDictionary(p => p, playerId => _store.QueryAsync(tr => tr.Player.Id == playerId && tr.StartDate <= maxStartDate, cancellation));
                // All queries finish here, so reading Result below does not block.
                await Task.WhenAll(otherTeamByPlayerId.Values);
                // A doubtful player's rosters are removed only when ShouldRemoveTeamRoster finds
                // their latest roster is with another team. The rosters of every other player
                // stay.
                result.RemoveAll(r => otherTeamByPlayerId.TryGetValue(r.Player.Id, out Task<IEnumerable<BaseballTeamRoster>> rosters) && ShouldRemoveTeamRoster(rosters.Result.ToArray(), teamId));
            }

            return result;
        }

        /// <summary>
        /// Returns false for an empty array. Otherwise it checks whether the roster with the latest
        /// EndDate belongs to a team other than teamId.
        /// </summary>
        private static bool ShouldRemoveTeamRoster(BaseballTeamRoster[] otherTeamRosters, string teamId)
        {
            if (!otherTeamRosters.Any())
            {
                return false;
            }

            var otherTeamRoster = otherTeamRosters.OrderBy(tr => tr.EndDate).Last();
            return otherTeamRoster.Team.Id != teamId;
        }

        /// <summary>
        /// Keeps the date and replaces the time of day. The result has DateTimeKind.Unspecified
        /// whatever the Kind of dt was.
        /// </summary>
        private static DateTime NormalizeDateTime(DateTime dt, int h, int m, int s) => new(dt.Year, dt.Month, dt.Day, h, m, s);

        public Task<IEnumerable<BaseballTeamRoster>> GetByPlayer(string playerId, Source? source = default, CancellationToken cancellation = default)
        {
            if (source == null) return _store.QueryAsync(r => r.Player.Id == playerId, cancellation);

            switch (source)
            {
                // Official and MyTeam share one filter, rosters with no Owner. Opponent takes
                // rosters that have an Owner. Any other value throws NotSupportedException.
                case Source.Official:
                case Source.MyTeam: return _store.QueryAsync(r => r.Player.Id == playerId && r.Owner == null, cancellation);
                case Source.Opponent: return _store.QueryAsync(r => r.Player.Id == playerId && r.Owner != null, cancellation);
                default: throw new NotSupportedException($"{source.GetType()} {source} is not supported.");
            }
        }

        public async Task<IEnumerable<BaseballTeamRoster>> GetByPlayer(IEnumerable<string> playerIds, DateTime? date = null, CancellationToken cancellation = default)
        {
            // A given date keeps only rosters starting on or before it, so FindRosterByDate never
            // sees later ones. A null date keeps every roster of the listed players.
            var rosters = await _store.QueryAsync(r => r.Player != null && playerIds.Contains(r.Player.Id) && (date == null || r.StartDate <= date), cancellation);
            // Returns at most one roster per player: the one whose date range holds the given
            // date, or without a date the latest one. Players with no roster holding a given date
            // are left out, as the fallback to the latest roster is then turned off.
            return rosters.GroupBy(r => r.Player.Id)
                          .Select(g => FindRosterByDate(g, date, date == null))
                          .Where(r => r != null)
                          .ToArray();
        }

        /// <summary>
        /// Takes the first roster whose range holds the date, in stored order. If none does and the
        /// fallback is on, it takes the roster with the latest StartDate. It returns null when
        /// neither applies, for example for no rosters.
        /// </summary>
        private static BaseballTeamRoster FindRosterByDate(IEnumerable<BaseballTeamRoster> playerRosters, DateTime? date = null, bool takeLastRosterIfEmpty = true)
        {
            BaseballTeamRoster result = null;
            if (date != null)
            {
                result = playerRosters.FirstOrDefault(r => r.StartDate <= date && date <= r.EndDate);
            }

            if (result == null && takeLastRosterIfEmpty)
            {
                result = playerRosters.OrderBy(r => r.StartDate).LastOrDefault();
            }

            return result;
        }

        public Task<IEnumerable<BaseballTeamRoster>> GetPlayerTeamHistory(IEnumerable<string> playerIds, CancellationToken cancellation = default) => Task.FromResult(Enumerable.Empty<BaseballTeamRoster>());

        Task<IEnumerable<BaseballTeamRoster>> IRosterDataProvider.SearchByPrefix(string searchTerm, string sportId, DateTime? date, int skip, int take, CancellationToken cancellation) => Task.FromResult(Enumerable.Empty<BaseballTeamRoster>());
    }
}
