/*
 * Fetches baseball event entities for a set of ids, with optional cancellation.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LanvaLix.Baseball.Consolidated;

namespace Pelberia.Baseball.Data.Service;

public interface IEventsDataService
{
    Task<IEnumerable<BaseballEventEntity>> GetById(IEnumerable<string> ids, CancellationToken cancellation = default);
}
