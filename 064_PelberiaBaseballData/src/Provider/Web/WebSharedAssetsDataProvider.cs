/*
 * Shares a set of assets through the web client's shared-video endpoint and passes the optional
 * expiration through unchanged.
 */
using Pelberia.Client;

namespace Pelberia.Baseball.Data.Provider.Web;

internal sealed class WebSharedAssetsDataProvider : WebDataProviderBase, ISharedAssetDataProvider
{
	internal WebSharedAssetsDataProvider(ISynergyClient webClient)
		: base(webClient) { }

	public async Task<(string publicUrl, string permanentUrl, DateTime expire)> ShareAssets(
		IEnumerable<string> assetIds,
		int? expiration = null,
		CancellationToken cancellation = default)
	{
		var result = await _webClient.Baseball.SharedVideos.Create(assetIds.ToArray(), expiration, cancellation);
		// ShareId fills publicUrl, ShareUrl fills permanentUrl, and ValidUntil fills expire.
		return (result.ShareId, result.ShareUrl, result.ValidUntil);
	}
}
