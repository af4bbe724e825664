/*
 * Loads lists of assets from the remote asset service, reading every page of the response into one
 * sequence. GetAll chooses between the current user's assets and a given list of ids, and
 * GetByCurrentUserTeam reads the team's assets. Both pass a page callback to
 * PagedResponseExtensions.ReadAll.
 */
using Pelberia.Client;
using Pelberia.Data.Queries;
using LanvaLix.Assets;

namespace Pelberia.Data.Web.Queries
{
    using Asset = LanvaLix.Assets.Asset;
    public class WebAssetsProvider : IDataAssetsProvider
    {
        /// <summary>
        /// Page size sent with each request. The callback gets the number of assets already read,
        /// so each page asks for at most this many more.
        /// </summary>
        private const int MaxAssetsPerRequest = 10000;
        private readonly Func<CancellationToken, ISynergyClient> _clientFactory;
        private readonly Func<CancellationToken, CancellationToken> _ctsFactory;

        public WebAssetsProvider(Func<CancellationToken, ISynergyClient> clientFactory, Func<CancellationToken, CancellationToken> ctsFactory)
        {
            _clientFactory = clientFactory;
            _ctsFactory = ctsFactory;
        }

        public async Task<IEnumerable<Asset>> GetAll(string[]? assetIds = null, bool excludeEventHistory = false, bool includeUploadedOnly = false, CancellationToken cancellation = default)
        {
            var client = _clientFactory.Invoke(cancellation);
            IEnumerable<Asset>? assets = null;
            // A null or empty id array means all of the current user's assets. includeUploadedOnly
            // is sent only on that path.
            if (assetIds == null || !assetIds.Any())
            {
                // _ctsFactory is called for each page request, so each page gets a token derived
                // from the caller's cancellation.
                assets = await PagedResponseExtensions.ReadAll("retrieving user assets", async (alreadyRead) => await client.Asset.Assets.GetByCurrentUser(alreadyRead, MaxAssetsPerRequest, includeUploadedOnly, excludeEventHistory, _ctsFactory(cancellation)));
            }
            else
            {
                assets = await PagedResponseExtensions.ReadAll("retrieving specific assets", async (alreadyRead) => await client.Asset.Assets.Get(assetIds, alreadyRead, MaxAssetsPerRequest, excludeEventHistory, _ctsFactory(cancellation)));
            }
            return assets;
        }

        public async Task<IEnumerable<Asset>> GetByCurrentUserTeam(bool excludeEventHistory = false, bool includeUploadedOnly = false, CancellationToken cancellation = default)
        {
            var client = _clientFactory.Invoke(cancellation);
            return await PagedResponseExtensions.ReadAll("retrieving team assets", async (alreadyRead) => await client.Asset.Assets.GetByCurrentUserTeam(alreadyRead, MaxAssetsPerRequest, includeUploadedOnly, excludeEventHistory, _ctsFactory(cancellation)));
        }
    }
}
