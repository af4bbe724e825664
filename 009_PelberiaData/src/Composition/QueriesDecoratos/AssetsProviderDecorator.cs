/*
 * Wraps an assets provider and passes the task from each of its two queries through the decorator,
 * forwarding every argument, including the defaults, unchanged.
 */
using Pelberia.Data.Composition.Decorators;
using Pelberia.Data.Queries;
using LanvaLix.Assets;

namespace Pelberia.Data.Composition.QueriesDecoratos;

using Asset = LanvaLix.Assets.Asset;

internal class AssetsProviderDecorator : IDataAssetsProvider
{
    private readonly IDataAssetsProvider _assetsProvider;
    private readonly IDecorator _decorator;

    public AssetsProviderDecorator(IDataAssetsProvider assetsProvider, IDecorator decorator)
    {
        _assetsProvider = assetsProvider;
        _decorator = decorator;
    }

    /// <summary>
    /// A null assetIds is forwarded as is, and how it filters is left to the wrapped provider.
    /// </summary>
    public Task<IEnumerable<Asset>> GetAll(string[]? assetIds = null, bool excludeEventHistory = false, bool includeUploadedOnly = false, CancellationToken cancellation = default)
        => _decorator.Decorate(_assetsProvider.GetAll(assetIds, excludeEventHistory, includeUploadedOnly, cancellation));

    /// <summary>
    /// Differs from GetAll only in which wrapped method it calls, and the same decorator is
    /// applied.
    /// </summary>
    public Task<IEnumerable<Asset>> GetByCurrentUserTeam(bool excludeEventHistory = false, bool includeUploadedOnly = false, CancellationToken cancellation = default)
        => _decorator.Decorate(_assetsProvider.GetByCurrentUserTeam(excludeEventHistory, includeUploadedOnly, cancellation));
}
