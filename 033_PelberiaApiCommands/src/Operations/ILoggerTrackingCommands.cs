/*
 * Declares logger activity tracking. The generic interface records and searches one tracked
 * activity type, and the non-generic interface fixes that type to the base LoggerTracking.
 */
using LanvaLix;
using LanvaLix.Payroll;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Api.Commands.Operations
{
    /// <summary>
    /// The constraint limits T to LoggerTracking or a type derived from it, so sport-specific
    /// trackers can reuse these signatures.
    /// </summary>
    public interface ILoggerTrackingCommands<T> : IReadOnlyCommands<T>
        where T : LoggerTracking
    {
        /// <summary>
        /// Records a single activity and returns only a status Response.
        /// </summary>
        Task<Response> TrackActivity(T activity, CancellationToken cancellationToken = default);

        /// <summary>
        /// loggerId is the only required filter. Every other filter, skip and take can be left null
        /// to leave it unset.
        /// </summary>
        Task<PagedResponse<T>> Search(string loggerId,
            string jobId = null,
            string gameId = null,
            DateTime? timestampFrom = null,
            LoggerTrackingActionType[] actionTypes = null,
            LoggerTrackingActionCategory[] actionCategories = null,
            int? skip = null,
            int? take = null,
            CancellationToken cancellationToken = default
        );
    }

    /// <summary>
    /// Logger activity of any sport, as the base LoggerTracking.
    /// </summary>
    public interface ILoggerTrackingCommands : ILoggerTrackingCommands<LoggerTracking>
    {
    }
}
