/*
 * Declares asynchronous reads of operations data for games and users, plus saving and deleting
 * BaseballLoggerTracking records.
 */
using LanvaLix.Operations;
using LanvaLix.Operations.WorkflowConfigurations;
using LanvaLix.Payroll;
using LanvaLix.Ticketing;

namespace Pelberia.Baseball.Data.Provider
{
    public interface IOperationsDataProvider
    {
        IOperationsDataProvider Local { get; }

        Task<Job> GetJob(string jobId, CancellationToken cancellation = default);

        Task<IEnumerable<Ticket>> GetLoggerTickets(string gameId, CancellationToken cancellation = default);

        Task<BatballLoggerGameLoggingConfiguration> GetLoggingConfiguration(string gameId, CancellationToken cancellation = default);

        /// <summary>
        /// Takes a uint game identifier, unlike the string game ids used by the other reads in this
        /// contract.
        /// </summary>
        Task<GameTracker> GetGameTracker(uint gameIid, CancellationToken cancellation = default);

        Task<IEnumerable<BaseballLoggerTracking>> GetPendingRequests(CancellationToken cancellation = default);

        Task<IEnumerable<Job>> GetByAssignee(string userId, CancellationToken cancellation = default);

        /// <summary>
        /// Save and Delete take no cancellation token, unlike every read here.
        /// </summary>
        Task Save(BaseballLoggerTracking record);

        Task Delete(string id);
    }
}
