/*
 * Extends the base sport service with a lookup of seasons by their string ids.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Data.Service;

public interface ISportDataService : ISportDataServiceBase
{
    Task<IEnumerable<Season>> GetSeasons(IEnumerable<string> seasonIds, CancellationToken cancellationToken = default);
}
