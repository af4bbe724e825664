/*
 * Read-write client for playlists under the editor base address plus "/playlists". It adds an
 * update call that puts the playlist to a path ending in the playlist's own id.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Api.Commands.Editor;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.Editor;

namespace Pelberia.Client.Web.Editor
{
    public class PlaylistsCommands : ReadWriteCommands<Playlist>, IPlaylistsCommands
    {
        private readonly IWebClientSettings settings;

        public PlaylistsCommands(IWebApiClient webApiClient, IUriBuilder uriBuilder, IWebClientSettings settings)
            : base(webApiClient, uriBuilder)
        {
            this.settings = settings;
        }

        protected override string UrlPath => $"{settings.EditorBaseAddress}/playlists";

        public async Task<Response> Update(Playlist playlist, CancellationToken cancellationToken)
        {
            // The id segment comes from the playlist, so the path and the body name the same
            // record.
            var uri = UriBuilder.Create(UrlPath, playlist.Id);
            return await WebApiClient.Put<Playlist, Response>(uri, playlist, cancellationToken);
        }
    }
}
