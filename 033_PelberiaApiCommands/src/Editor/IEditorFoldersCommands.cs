/*
 * Adds folder reparenting and a paged query by content type to the read-write commands for
 * EditorFolder.
 */
using System.Threading;
using System.Threading.Tasks;
using LanvaLix;
using LanvaLix.Editor;

namespace Pelberia.Api.Commands.Editor
{
    public interface IEditorFoldersCommands : IReadWriteCommands<EditorFolder>
    {
        Task SetFolderParent(SetEditorFolderParentRequest request, CancellationToken cancellationToken = default);
        /// <summary>
        /// skip and take default to null.
        /// </summary>
        Task<PagedResponse<EditorFolder>> GetFoldersByType(EditorFolderContentType type, int? skip = null, int? take = null, CancellationToken cancellationToken = default);
    }
}
