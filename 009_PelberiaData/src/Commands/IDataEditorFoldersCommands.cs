/*
 * Declares write operations on editor folders: create one, update or delete a batch (deletion by
 * id), and set a folder's parent by id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using LanvaLix.Editor;

namespace Pelberia.Data.Commands;

public interface IDataEditorFoldersCommands
{
	Task Create(EditorFolderState folder);

	Task Update(IEnumerable<EditorFolderState> folders);

	Task Delete(IEnumerable<string> folderIds);

	Task SetParent(string folderId, string parentId);
}
