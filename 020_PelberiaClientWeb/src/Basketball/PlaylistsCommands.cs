using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Api.Commands.Basketball;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.Assets;
using LanvaLix.Basketball;

namespace Pelberia.Client.Web.Basketball
{
    /// <summary>
    /// Synergy API basketball playlists commands.
    /// </summary>
    public class PlaylistsCommands : ReadWriteCommands<PossessionEntity>, IPlaylistsCommands
    {
        /// <summary>
        /// These copies match the ones handed to the base class and serve the playlist calls below.
        /// </summary>
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        /// <inheritdoc/>
        public PlaylistsCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder) : base(webApiClient, uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        /// <summary>
        /// <para>
        /// Creates possession-based playlist
        /// </para>
        /// </summary>
        /// <param name="descriptor">Possession report playlist descriptor</param>
        /// <param name="skip">The number of items to skip</param>
        /// <param name="take">The number of items to take</param>
        /// <param name="cancellationToken">An optional cancellation token.</param>
        /// <returns>A task with colection containing the identifiers of the media objects contained in the playlist.</returns>
        /// <exception cref="Exceptions.ApiCommandsWebErrorException">API error code: 401 - The session token is expired or is not authenticated. Synergy error code: 521</exception>
        /// <exception cref="Exceptions.ApiCommandsWebErrorException">API error code: 403 - The user is not allowed to access the requested resource. Synergy error code: 520</exception>
        /// <exception cref="Exceptions.ApiCommandsWebErrorException">API error code: 500 - The api unexpected error occurred, Synergy error code: 901</exception>
        public Task<IEnumerable<int>> Create(PossessionReportPlaylistDescriptor descriptor, int skip, int take, CancellationToken cancellationToken = default)
        {
            // The address is the basketball base address plus "/playlists"; skip and take are
            // required, so paging is always sent.
            var uri = uriBuilder.Create(settings.BasketballBaseAddress, "playlists");
            uri = uriBuilder.AppendPagingParameters(uri, skip, take);
            return webApiClient.Post<PossessionReportPlaylistDescriptor, IEnumerable<int>>(uri, descriptor, cancellationToken);
        }

        /// <inheritdoc/>
        public Task<Response<Playlist>> GetPlaylistForGame(GetPlaylistForGameRequest request, int? skip, int? take, CancellationToken cancellationToken = default)
        {
            // The game id forms a path segment, so the call fails early here rather than build a
            // broken address.
            if (string.IsNullOrEmpty(request.GameId))
            {
                throw new ArgumentException("No gameId specified.");
            }

            var uri = uriBuilder.Create(settings.BasketballBaseAddress, "games", request.GameId, "clips");

            // FullGameVideo and Statistic are always sent, while the other parameters are added
            // only when they have values.
            var queryParams = new Dictionary<string, string>
            {
                { "FullGameVideo", request.FullGameVideo.ToString() },
                { "Statistic", request.Statistic.ToString() }
            };
            // Id arrays are joined with commas into one value, for example ["1","2"] becomes
            // "1,2".
            TryAddQueryParameter(queryParams, "PlayerIds", request.PlayerIds);            
            TryAddQueryParameter(queryParams, "SecondaryPlayerIds", request.SecondaryPlayerIds);
            TryAddQueryParameter(queryParams, "OffensivePlayerIds", request.OffensivePlayerIds);
            TryAddQueryParameter(queryParams, "DefensivePlayerIds", request.DefensivePlayerIds);
            TryAddQueryParameter(queryParams, "TeamId", request.TeamId);
            TryAddQueryParameter(queryParams, "OffensiveTeamId", request.OffensiveTeamId);
            TryAddQueryParameter(queryParams, "DefensiveTeamId", request.DefensiveTeamId);

            // Filters come first and paging goes last.
            uri = uriBuilder.AppendQueryParameters(uri, queryParams.ToArray());
            uri = uriBuilder.AppendPagingParameters(uri, skip, take);

            return webApiClient.Get<Response<Playlist>>(uri, cancellationToken);
        }

        /// <inheritdoc/>
        public Task<Response<DocumentRef>> GeneratePlaylist(GeneratePlaylist command, CancellationToken cancellationToken = default)
        {
            // The playlist id is a path segment, and the whole command is sent as the PUT body.
            var uri = uriBuilder.Create(settings.BasketballBaseAddress, "playlists", command.PlaylistId);
            return webApiClient.Put<GeneratePlaylist, Response<DocumentRef>>(uri, command, cancellationToken);
        }

        /// <summary>
        /// Adds the values as a single comma-joined parameter; a null or empty array adds nothing.
        /// </summary>
        private static void TryAddQueryParameter(Dictionary<string, string> pairs, string paramName, string[] paramValues)
        {
            if (pairs == null)
            {
                throw new ArgumentNullException(nameof(pairs));
            }
            if (string.IsNullOrEmpty(paramName))
            {
                throw new ArgumentException(nameof(paramName));
            }

            if (paramValues != null && paramValues.Length > 0)
            {
                // Dictionary.Add throws if the name is already present, so each name may be added
                // only once per request.
                pairs.Add(paramName, string.Join(",", paramValues));
            }
        }

        /// <summary>
        /// Adds the parameter only when the value is neither null nor empty.
        /// </summary>
        private static void TryAddQueryParameter(Dictionary<string, string> pairs, string paramName, string paramValue)
        {
            if (pairs == null)
            {
                throw new ArgumentNullException(nameof(pairs));
            }
            if (string.IsNullOrEmpty(paramName))
            {
                throw new ArgumentException(nameof(paramName));
            }

            if (!string.IsNullOrEmpty(paramValue))
            {
                // As above, adding a name a second time throws.
                pairs.Add(paramName, paramValue);
            }
        }

        /// <inheritdoc/>
        protected override string UrlPath => settings.BasketballBaseAddress + "/playlists";
    }
}
