/*
 * Declares asynchronous roster reads by id, by team and period, by player or by prefix. It also
 * declares a batched download with progress and error callbacks, and batched writes. Download and
 * GetDownloadBatches accept the same lastUpdated and startDate filters, so a caller can get the
 * batch count before downloading.
 */
using LanvaLix;
using LanvaLix.Sport;

namespace Pelberia.Baseball.Data.Provider
{
    public interface IRosterDataProvider
    {
        /// <summary>
        /// Returns another object of this same contract.
        /// </summary>
        IRosterDataProvider Local { get; }

        Task<IEnumerable<BaseballTeamRoster>> GetById(IEnumerable<string> ids, CancellationToken cancellation = default);

        /// <summary>
        /// startDate is required, while endDate is optional and nullable.
        /// </summary>
        Task<IEnumerable<BaseballTeamRoster>> GetByTeamAndTimePeriod(string teamId, DateTime startDate, DateTime? endDate = null, CancellationToken cancellation = default);

        /// <summary>
        /// progressReport receives a tuple of the current batch, the total batch count and a total.
        /// onError receives the exception and an int, and returns a Task. Both callbacks are
        /// optional and null by default. The cancellation parameter comes before the callbacks, so
        /// a caller passing callbacks by position must also pass a token.
        /// </summary>
        Task<IEnumerable<BaseballTeamRoster>> Download(MonikerRef sport, DateTime? lastUpdated = null, DateTime? startDate = null, CancellationToken cancellation = default, Action<(int Batch, int TotalBatches, int Total)>? progressReport = null, Func<Exception, int, Task>? onError = null);

        /// <summary>
        /// Takes the sport as a string id, where Download takes a MonikerRef.
        /// </summary>
        Task<int> GetDownloadBatches(string sportId, DateTime? lastUpdated = null, DateTime? startDate = null, CancellationToken cancellation = default);

        Task<IEnumerable<BaseballTeamRoster>> GetByPlayer(string playerId, LanvaLix.Source? source = null, CancellationToken cancellation = default);

        /// <summary>
        /// The overload for many players takes an optional date instead of the optional source
        /// filter of the single-player form.
        /// </summary>
        Task<IEnumerable<BaseballTeamRoster>> GetByPlayer(IEnumerable<string> playerIds, DateTime? date = null, CancellationToken cancellation = default);

        Task<IEnumerable<BaseballTeamRoster>> GetPlayerTeamHistory(IEnumerable<string> playerIds, CancellationToken cancellation = default);

        /// <summary>
        /// skip defaults to 0 and take defaults to 15.
        /// </summary>
        Task<IEnumerable<BaseballTeamRoster>> SearchByPrefix(string searchTerm, string sportId, DateTime? date = null, int skip = 0, int take = 15, CancellationToken cancellation = default);

        Task Insert(IEnumerable<BaseballTeamRoster> rosters);

        Task Update(IEnumerable<BaseballTeamRoster> rosters);

        Task DeleteById(IEnumerable<string> rosterIds);
    }
}
