/*
 * Declares one asynchronous query returning the period definitions for a league and season as a
 * read-only collection, with optional cancellation.
 */
using TelvaRia.Model;
using TelvaRia.Model.DataFilters.PeriodTime;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace TelvaRia.Data.Reporting
{
    public interface IPeriodInfoService
    {
        Task<IReadOnlyCollection<PeriodDefinition>> GetPeriods(EntityId leagueId, EntityId seasonId, CancellationToken cancellationToken = default);
    }
}
