/*
 * Client-side wrapper for the assets service's asset endpoints. Every method builds an address
 * under the settings' assets base plus "/assets" through the URI builder, makes one call on the
 * web API client and returns its task. Reads mostly use GET, calls carrying id lists or new data
 * use POST, the two Update overloads and Restore use PUT, and Delete uses DELETE. The class also
 * extends ReadOnlyCommands<Asset>, which is given the same client and builder, and the bulk get
 * uses its UriBuilder and WebApiClient members.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Api.Commands;
using Pelberia.Api.Commands.Assets;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.Assets;

namespace Pelberia.Client.Web.Assets
{
    using Asset = LanvaLix.Assets.Asset;
    public class AssetsCommands : ReadOnlyCommands<Asset>, IAssetsCommands
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        public AssetsCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
            : base(webApiClient, uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        /// <summary>
        /// Recomputed on each access, so a change to AssetsBaseAddress after construction affects
        /// the next request.
        /// </summary>
        protected override string UrlPath => $"{settings.AssetsBaseAddress}/assets";

        public Task<PagedResponse<Asset>> Get(IEnumerable<string> ids, int? skip = null, int? take = null, bool excludeEventHistory = false, CancellationToken cancellationToken = default)
        {
            // Ids go in the POST body rather than the address; the path is {UrlPath}/bulk/get,
            // then paging and the flag are appended in that order.
            var uri = uriBuilder.Create(UrlPath, "bulk", "get");
            uri = UriBuilder.AppendPagingParameters(uri, skip, take);
            // bool.ToString yields "True" or "False", so the flag is always sent, even when false.
            uri = uriBuilder.AppendQueryParameters(uri, new KeyValuePair<string, string>("excludeEventHistory", excludeEventHistory.ToString()));
            return WebApiClient.Post<IEnumerable<string>, PagedResponse<Asset>>(uri, ids, cancellationToken);
        }

        public Task<Response<Asset>> GetByIdAndCurrentUser(string id, bool excludeEventHistory = false, CancellationToken cancellationToken = default)
        {
            // Targets {UrlPath}/{id}, with the id passed as one path segment.
            var uri = uriBuilder.Create(UrlPath, id);
            uri = uriBuilder.AppendQueryParameters(uri, new KeyValuePair<string, string>("excludeEventHistory", excludeEventHistory.ToString()));
            return webApiClient.Get<Response<Asset>>(uri, cancellationToken);
        }

        public Task<PagedResponse<Asset>> GetByCurrentUser(int? skip = null, int? take = null, bool includeUploadedOnly = false, bool excludeEventHistory = false, CancellationToken cancellationToken = default)
        {
            // An empty segment array keeps the address at the collection root, so only paging and
            // the two flags shape this request.
            var uri = uriBuilder.Create(UrlPath, new string[0], skip, take);
            uri = uriBuilder.AppendQueryParameters(uri, new KeyValuePair<string, string>("includeUploadedOnly", includeUploadedOnly.ToString()));
            uri = uriBuilder.AppendQueryParameters(uri, new KeyValuePair<string, string>("excludeEventHistory", excludeEventHistory.ToString()));
            return webApiClient.Get<PagedResponse<Asset>>(uri, cancellationToken);
        }

        public Task<PagedResponse<Asset>> GetByCurrentUserTeam(int? skip = null, int? take = null, bool includeUploadedOnly = false, bool excludeEventHistory = false, CancellationToken cancellationToken = default)
        {
            // Same as GetByCurrentUser except for the single "team" segment, giving {UrlPath}/team
            // with paging, then both flags.
            var uri = uriBuilder.Create(UrlPath, new[] { "team" }, skip, take);
            uri = uriBuilder.AppendQueryParameters(uri, new KeyValuePair<string, string>("includeUploadedOnly", includeUploadedOnly.ToString()));
            uri = uriBuilder.AppendQueryParameters(uri, new KeyValuePair<string, string>("excludeEventHistory", excludeEventHistory.ToString()));
            return webApiClient.Get<PagedResponse<Asset>>(uri, cancellationToken);
        }

        /// <summary>
        /// Path is {UrlPath}/game/{gameId}; skip and take go to the four-argument Create overload
        /// rather than being appended separately.
        /// </summary>
        public Task<PagedResponse<Asset>> GetByGameId(string gameId, int? skip = null, int? take = null, CancellationToken cancellationToken = default) =>
            webApiClient.Get<PagedResponse<Asset>>(uriBuilder.Create(UrlPath, new[] { "game", gameId }, skip, take), cancellationToken);

        public Task<PagedResponse<Asset>> GetByPracticeSessionId(string practiceSessionId, int? skip = null, int? take = null, CancellationToken cancellationToken = default) =>
            webApiClient.Get<PagedResponse<Asset>>(uriBuilder.Create(UrlPath, new[] { "practice-session", practiceSessionId }, skip, take), cancellationToken);

        /// <summary>
        /// The skip and take arguments are placed in the address as paging parameters.
        /// </summary>
        public Task<PagedResponse<LinkedGameAsset>> GetByLinkedGamesForCurrentUserTeam(uint[] gameIids, int? skip = null, int? take = null, CancellationToken cancellationToken = default) =>
            webApiClient.Post<uint[], PagedResponse<LinkedGameAsset>>(uriBuilder.Create(UrlPath, new[] { "linkedgames" }, skip, take), gameIids, cancellationToken);

        /// <summary>
        /// A null or an empty gameIds both become an empty sequence, so the body posted to
        /// {UrlPath}/anglespergame is never null.
        /// </summary>
        public Task<Response<IEnumerable<AnglesPerGame>>> GetAnglesPerGame(IEnumerable<string> gameIds = null, CancellationToken cancellationToken = default) =>
            webApiClient.Post<IEnumerable<string>, Response<IEnumerable<AnglesPerGame>>>(uriBuilder.Create(UrlPath, "anglespergame"), gameIds != null && gameIds.Any() ? gameIds : Enumerable.Empty<string>(), cancellationToken);

        /// <summary>
        /// Unlike GetAnglesPerGame, the ids are posted as given, with no substitution for null.
        /// </summary>
        public Task<Response<IEnumerable<AnglesPerPracticeSession>>> GetAnglesPerPracticeSessions(IEnumerable<string> practiceSessionIds, CancellationToken cancellationToken = default)
            => webApiClient.Post<IEnumerable<string>, Response<IEnumerable<AnglesPerPracticeSession>>>(uriBuilder.Create(UrlPath, "angles-per-practice-session"), practiceSessionIds, cancellationToken);
        /// <summary>
        /// The whole request object is posted to {UrlPath}/assetsfullvmp4, and the results come
        /// back in one Response.
        /// </summary>
        public Task<Response<IEnumerable<DownloadableVideoResponse>>> GetAssetsFullVmp4(DownloadableVideoRequest assets, CancellationToken cancellationToken = default)
        {
            var uri = uriBuilder.Create(UrlPath, "assetsfullvmp4");
            return webApiClient.Post<DownloadableVideoRequest, Response<IEnumerable<DownloadableVideoResponse>>>(uri, assets, cancellationToken);
        }

        /// <summary>
        /// The single update PUTs to the collection root and returns the client's bool; the bulk
        /// overload below PUTs to {UrlPath}/bulk and returns a Response.
        /// </summary>
        public Task<bool> Update(Asset asset, CancellationToken cancellationToken = default) =>
            webApiClient.Put<Asset, bool>(uriBuilder.Create(UrlPath), asset, cancellationToken);

        public Task<Response> Update(IEnumerable<Asset> assets, CancellationToken cancellationToken = default) =>
            webApiClient.Put<IEnumerable<Asset>, Response>(uriBuilder.Create(UrlPath, "bulk"), assets, cancellationToken);

        /// <summary>
        /// Casting to object selects the client's Post overload that returns a string, which is
        /// passed straight back to the caller.
        /// </summary>
        public Task<string> Create(Asset asset, CancellationToken cancellationToken = default) =>
            webApiClient.Post(uriBuilder.Create(UrlPath), (object)asset, cancellationToken);

        /// <summary>
        /// Bulk create POSTs the assets to {UrlPath}/bulk and returns the server's strings as a
        /// sequence.
        /// </summary>
        public Task<IEnumerable<string>> Create(IEnumerable<Asset> assets, CancellationToken cancellationToken = default) =>
            webApiClient.Post<IEnumerable<Asset>, IEnumerable<string>>(uriBuilder.Create(UrlPath, "bulk"), assets, cancellationToken);

        /// <summary>
        /// Deletes at {UrlPath}/{id}, the same address GetByIdAndCurrentUser reads.
        /// </summary>
        public Task Delete(string id, CancellationToken cancellationToken = default) =>
            webApiClient.Delete(uriBuilder.Create(UrlPath, id), cancellationToken);

        /// <summary>
        /// The ids are the PUT body for {UrlPath}/restore/bulk; the method awaits the call and
        /// returns no value.
        /// </summary>
        public async Task Restore(IEnumerable<string> ids, CancellationToken cancellationToken = default) =>
            await webApiClient.Put(uriBuilder.Create(UrlPath, "restore", "bulk"), ids, cancellationToken);

        /// <summary>
        /// The string-to-int dictionary is posted as an object; the string the client returns is
        /// discarded.
        /// </summary>
        public async Task UpdateOrders(IDictionary<string, int> assetsOrders, CancellationToken cancellationToken = default)
        {
            var uri = uriBuilder.Create(UrlPath, "updateorders");
            await webApiClient.Post(uri, (object)assetsOrders, cancellationToken);
        }

        /// <summary>
        /// Posts full assets rather than a string-to-int map to {UrlPath}/updateordersandangles;
        /// the returned string is discarded.
        /// </summary>
        public async Task UpdateOrdersAndAngles(IEnumerable<Asset> assets, CancellationToken cancellationToken = default)
        {
            var uri = uriBuilder.Create(UrlPath, "updateordersandangles");
            await webApiClient.Post(uri, (object)assets, cancellationToken);
        }
    }
}
