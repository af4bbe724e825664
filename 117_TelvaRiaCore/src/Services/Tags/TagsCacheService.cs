/*
 * Wraps another ITagsCache so that customer tag loads are reported through the tag reports state
 * provider. Cancelling waits and clearing the cache pass straight to the inner cache. The three
 * loading calls each run the inner call inside a message scope built from the load-started and
 * load-finished messages. Results and exceptions from the inner cache reach the caller unchanged.
 */
using System.Threading;
using Pelberia.Common;
using System.Threading.Tasks;
using TelvaRia.Core.Extensions;
using TelvaRia.Core.StateProviders;
using TelvaRia.Model;
using TelvaRia.Model.Games;
using TelvaRia.Model.Services;

namespace TelvaRia.Core.Services.Tags;

public class TagsCacheService : ITagsCache
{
    private readonly ITagsCache _tagsCache;
    private readonly ITagReportsStateProvider _tagReportsStateProvider;

    public TagsCacheService(ITagsCache tagsCache, ITagReportsStateProvider tagReportsStateProvider)
    {
        _tagsCache = tagsCache;
        _tagReportsStateProvider = tagReportsStateProvider;
    }

    /// <summary>
    /// Forwarded without a message scope, so no load messages are produced.
    /// </summary>
    public void CancelResultsWait(Type consumerType)
    {
        _tagsCache.CancelResultsWait(consumerType);
    }

    public void ClearCache()
    {
        _tagsCache.ClearCache();
    }

    public async Task EnsureCustomerTagsCached(
        Type consumerType,
        EntityId teamId,
        CancellationToken cancellationToken = default)
    {
        // The scope is disposed only after the awaited inner call completes, throws or is
        // cancelled, so the scope always ends after the load ends.
        using (_tagReportsStateProvider.CustomerTagsLoadStarted.CreateMessageScope(
                   _tagReportsStateProvider.CustomerTagsLoadFinished))
        {
            await _tagsCache.EnsureCustomerTagsCached(consumerType, teamId, cancellationToken);
        }
    }

    public async Task<IReadOnlyCollection<CustomerTag>> GetCustomerTags(
        Type consumerType,
        EntityId teamId,
        CancellationToken cancellationToken = default)
    {
        using (_tagReportsStateProvider.CustomerTagsLoadStarted.CreateMessageScope(
                   _tagReportsStateProvider.CustomerTagsLoadFinished))
        {
            // Awaiting inside the using keeps the scope open for the whole load. Returning the
            // task without awaiting would dispose the scope before the load finished.
            return await _tagsCache.GetCustomerTags(consumerType, teamId, cancellationToken);
        }
    }
    
    public async Task<IReadOnlyCollection<CustomerTag>> GetLatestCustomerTags(
        Type consumerType,
        EntityId teamId,
        CancellationToken cancellationToken = default)
    {
        using (_tagReportsStateProvider.CustomerTagsLoadStarted.CreateMessageScope(
                   _tagReportsStateProvider.CustomerTagsLoadFinished))
        {
            return await _tagsCache.GetLatestCustomerTags(consumerType, teamId, cancellationToken);
        }
    }
}
