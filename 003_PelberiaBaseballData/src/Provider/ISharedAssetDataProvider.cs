/*
 * Shares a set of assets and returns a public URL, a permanent URL and an expiry time.
 */
namespace Pelberia.Baseball.Data.Provider;

public interface ISharedAssetDataProvider
{      
    Task<(String publicUrl, String permanentUrl, DateTime expire)> ShareAssets(IEnumerable<String> assetIds, Int32? expiration = null, CancellationToken cancellation = default);
}
