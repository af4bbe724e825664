/*
 * Reads editor folders by id, all at once, or filtered by content type, each with an optional
 * cancellation token.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LanvaLix.Editor;

namespace Pelberia.Data.Queries;

public interface IDataEditorFoldersProvider
{
	Task<EditorFolder> Get(string folderId, CancellationToken cancellation = default);

	Task<IEnumerable<EditorFolder>> GetAll(CancellationToken cancellation = default);

	Task<IEnumerable<EditorFolder>> GetByType(EditorFolderContentType contentType, CancellationToken cancellation = default);
}
