/*
 * Fetches practice event entities for a set of ids, with optional cancellation.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using LanvaLix.Baseball.Practice;

namespace Pelberia.Baseball.Data.Service;

public interface IPracticeSessionEventsDataService
{
    Task<IEnumerable<PracticeEventEntity>> GetById(IEnumerable<string> ids, CancellationToken cancellation = default);
}
