/*
 * A per-team customer tag cache where each call also names a consumer Type. CancelResultsWait
 * takes only that type, with no team id.
 */
namespace TelvaRia.Model.Services;

using System;
using TelvaRia.Model.Games;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

public interface ITagsCache : ICache
{
    Task EnsureCustomerTagsCached(Type consumerType, EntityId teamId, CancellationToken cancellationToken = default);

    Task<IReadOnlyCollection<CustomerTag>> GetCustomerTags(Type consumerType, EntityId teamId, CancellationToken cancellationToken = default);

    /// <summary>
    /// Takes the same parameters as GetCustomerTags.
    /// </summary>
    Task<IReadOnlyCollection<CustomerTag>> GetLatestCustomerTags(Type consumerType, EntityId teamId, CancellationToken cancellationToken = default);

    void CancelResultsWait(Type consumerType);
}
