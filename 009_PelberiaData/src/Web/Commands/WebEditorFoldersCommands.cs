/*
 * Sends editor folder create, update, delete and reparent commands through a client made per call
 * by the injected factory. Each method derives a request token from CancellationToken.None through
 * the token factory. Create and Update check the response with ThrowIfFailedWhile. When
 * service-generated ids are relied on, Create copies the id the service returns onto the folder.
 */
using Pelberia.Data.Commands;
using Pelberia.Data.Composition;
using Pelberia.Client;
using LanvaLix;
using LanvaLix.Editor;

namespace Pelberia.Data.Web.Commands
{
    public class WebEditorFoldersCommands : IDataEditorFoldersCommands
    {
        private readonly Func<CancellationToken, ISynergyClient> _clientFactory;
        private readonly bool _relyOnServiceGeneratedIds;
        private readonly Func<CancellationToken, CancellationToken> _ctsFactory;

        public WebEditorFoldersCommands(Func<CancellationToken, ISynergyClient> clientFactory,
            bool relyOnServiceGeneratedIds,
            Func<CancellationToken, CancellationToken> ctsFactory)
        {
            _clientFactory = clientFactory;
            _relyOnServiceGeneratedIds = relyOnServiceGeneratedIds;
            _ctsFactory = ctsFactory;
        }

        /// <summary>
        /// Every method here calls it with no token, so the client is built with the default token
        /// and the derived token reaches only the request.
        /// </summary>
        private Pelberia.Api.Commands.Editor.IEditorFoldersCommands GetEditorFoldersCommands(CancellationToken cancellation = default)
            => _clientFactory(cancellation).Editor.EditorFolders;

        public async Task Create(EditorFolderState folder)
        {
            Pelberia.Api.Commands.Editor.IEditorFoldersCommands c = GetEditorFoldersCommands();
            // Seeded with None, so any cancellation comes only from what the injected token
            // factory adds.
            var cts = _ctsFactory(CancellationToken.None);
            var response = await c.Create(folder.Data, cts);
            response.ThrowIfFailedWhile("creating editor folder");

            // When false, the folder keeps the id it already had and response.Result is ignored.
            if (_relyOnServiceGeneratedIds)
            {
                folder.Data.Id = response.Result;
            }
        }

        public async Task Update(IEnumerable<EditorFolderState> folders)
        {
            Pelberia.Api.Commands.Editor.IEditorFoldersCommands c = GetEditorFoldersCommands();
            var cts = _ctsFactory(CancellationToken.None);
            // All folders go in one request, and the response is checked once for the whole batch.
            var response = await c.Update(folders.Select(f => f.Data), cts);
            response.ThrowIfFailedWhile("deleting editor folder");
        }

        public async Task Delete(IEnumerable<string> folderIds)
        {
            Pelberia.Api.Commands.Editor.IEditorFoldersCommands c = GetEditorFoldersCommands();
            var cts = _ctsFactory(CancellationToken.None);
            // Delete and SetParent return no response to check here; the client throws on an error
            // status, but drops the body of a Bad Request.
            await c.Delete(folderIds, cts);
        }

        public async Task SetParent(string folderId, string parentId)
        {
            Pelberia.Api.Commands.Editor.IEditorFoldersCommands c = GetEditorFoldersCommands();
            var cts = _ctsFactory(CancellationToken.None);
            // Only the two ids are sent; a null parentId is passed through as is.
            var request = new SetEditorFolderParentRequest
            {
                Id = folderId,
                ParentId = parentId,
            };
            await c.SetFolderParent(request, cts);
        }
    }
}
