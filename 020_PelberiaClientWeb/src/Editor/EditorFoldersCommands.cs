/*
 * Sends editor folder requests under {EditorBaseAddress}/editorFolders. Reading folders by content
 * type uses GET with paging, and changing a folder's parent uses POST. The class keeps only the
 * settings and relies on the base class for the client and URI builder.
 */
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Api.Commands.Editor;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.Editor;

namespace Pelberia.Client.Web.Editor
{
    public sealed class EditorFoldersCommands : ReadWriteCommands<EditorFolder>, IEditorFoldersCommands
    {
        private readonly IWebClientSettings settings;

        public EditorFoldersCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder) : base(webApiClient, uriBuilder)
        {
            this.settings = settings;
        }

        protected override string UrlPath => $"{settings.EditorBaseAddress}/editorFolders";

        public async Task SetFolderParent(SetEditorFolderParentRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            // UriBuilder and WebApiClient are inherited from the base class, because this class
            // stores no copies of its own.
            var uri = UriBuilder.Create(UrlPath, "SetFolderParent");
            await WebApiClient.Post(uri, request, cancellationToken);
        }

        public async Task<PagedResponse<EditorFolder>> GetFoldersByType(EditorFolderContentType type, int? skip = default(int?),
            int? take = default(int?),
            CancellationToken cancellationToken = default(CancellationToken))
        {
            // The enum goes in the path as its integer value, so a member with value 2 gives
            // {UrlPath}/type/2.
            var uri = UriBuilder.Create(UrlPath, "type", ((int)type).ToString());
            uri = UriBuilder.AppendPagingParameters(uri, skip, take);

            return await WebApiClient.Get<PagedResponse<EditorFolder>>(uri, cancellationToken);
        }

    }
}
