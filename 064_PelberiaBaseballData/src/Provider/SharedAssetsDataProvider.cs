/*
 * Shares assets through a web provider held directly, with no local counterpart, and returns a
 * public link, a permanent link and an expiry time.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Data.OfflineSupport;

namespace Pelberia.Baseball.Data.Provider;

internal sealed class SharedAssetsDataProvider : OfflineSupportDataProviderBase, ISharedAssetDataProvider
{
    private readonly ISharedAssetDataProvider _webProvider;

    public SharedAssetsDataProvider(IOfflineSupportDataProviderContext context, ISharedAssetDataProvider webProvider) :
        base(context)
    {
        _webProvider = webProvider;
    }

    public Task<(string publicUrl, string permanentUrl, DateTime expire)> ShareAssets(IEnumerable<string> assetIds,
        int? expiration = null,
        CancellationToken cancellation = default)
    {
        // Goes through QueryOnlineOnly, since there is no local provider to fall back to.
        return QueryOnlineOnly(() => _webProvider.ShareAssets(assetIds, expiration, cancellation), cancellation);
    }
}
