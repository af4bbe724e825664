/*
 * A cache of possession events looked up by unsigned event ids. EnsureEventsCached prepares a set
 * of ids and GetEvents returns them; both are cancellable.
 */
namespace TelvaRia.Model.Services;

using TelvaRia.Model.Games;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

public interface IPossessionEventsCache : ICache
{
    Task EnsureEventsCached(IReadOnlyCollection<uint> eventIds, CancellationToken cancellationToken = default);

    Task<IReadOnlyCollection<PossessionEvent>> GetEvents(IReadOnlyCollection<uint> eventIds, CancellationToken cancellationToken = default);
}
