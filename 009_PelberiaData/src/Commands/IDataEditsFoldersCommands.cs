/*
 * Declares the write operations on edits folders: creating a single folder, and updating or
 * deleting several at once.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Pelberia.Data.Commands;

public interface IDataEditsFoldersCommands
{
    Task Create(EditsFolderState folder);
    Task Update(IEnumerable<EditsFolderState> folders);
    Task Delete(IEnumerable<string> folderIds);
}
