/*
 * Sends edits-folder requests under {EditorBaseAddress}/editsfolders. It fetches folders changed
 * since a given time, fetches folders by sport and edit type with paging, and sets a folder's
 * parent. The methods use the inherited client and URI builder, and only the settings are stored
 * here.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Api.Commands.Editor;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.Editor;

namespace Pelberia.Client.Web.Editor
{
    public class EditsFoldersCommands : ReadWriteCommands<EditsFolder>, IEditsFoldersCommands
    {
        private readonly IWebClientSettings settings;

        public EditsFoldersCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder) : base(webApiClient, uriBuilder)
        {
            this.settings = settings;
        }

        protected override string UrlPath => $"{settings.EditorBaseAddress}/editsfolders";

        public async Task<PagedResponse<EditsFolder>> GetUpdated(DateTime? since = null,
            int? skip = default(int?),
            int? take = default(int?),
            CancellationToken cancellationToken = new CancellationToken())
        {
            var uri = UriBuilder.Create(UrlPath, "updated");

            // Without a since value, the query omits the parameter. With one, the value is
            // converted to UTC and written in round-trip form with a trailing Z, so a local 14:30
            // at UTC+2 is sent as 12:30Z. InvariantCulture keeps the text the same on every
            // machine.
            if (since != null)
                uri =
                    UriBuilder.AppendQueryParameters(uri,
                        new System.Collections.Generic.KeyValuePair<string, string>("since",
                            since.Value.ToUniversalTime().ToString("O", CultureInfo.InvariantCulture)));
            // Paging is appended after "since", so both can appear in one query string.
            uri = UriBuilder.AppendPagingParameters(uri, skip, take);

            return await WebApiClient.Get<PagedResponse<EditsFolder>>(uri, cancellationToken);
        }

        public async Task<PagedResponse<EditsFolder>> GetBySportAndType(string sportId, EditType editType, int? skip = default(int?),
            int? take = default(int?),
            CancellationToken cancellationToken = new CancellationToken())
        {
            // Both filters are carried in the path, and the edit type is sent as its integer
            // value, giving {UrlPath}/sport/{sportId}/type/{n}.
            var uri = UriBuilder.Create(UrlPath, "sport", sportId, "type", ((int)editType).ToString());
            uri = UriBuilder.AppendPagingParameters(uri, skip, take);

            return await WebApiClient.Get<PagedResponse<EditsFolder>>(uri, cancellationToken);
        }

        public async Task SetParent(string id, string parentId, CancellationToken cancellationToken = new CancellationToken())
        {
            var uri = UriBuilder.Create(UrlPath, "set", id, "parent", parentId);
            // The ids travel in the path, so an empty string is posted as the body.
            await WebApiClient.Post(uri, string.Empty, cancellationToken);
        }
    }
}
