/*
 * Adapts single folders, ids or folder sequences to IDataEditorFoldersCommands calls. Batch create
 * awaits one Create per folder, in order. Update and delete forward a one-element or projected
 * collection in a single call.
 */
using System.Threading.Tasks;
using System.Collections.Generic;
using Pelberia.Data.Commands;
using Pelberia.Data.Queries;
using LanvaLix;
using System.Linq;

namespace Pelberia.Data.Commands;

public static class IDataEditorFoldersCommandsExtensions
{
	public static async Task Create(this IDataEditorFoldersCommands commands, IEnumerable<EditorFolderState> folders)
	{
		foreach (var folder in folders)
		{
			await commands.Create(folder);
		}
	}

	public static async Task SetParent(this IDataEditorFoldersCommands commands, EditorFolderState folder, string? parentId)
	{
		// The passed folder state is changed before the save, so the caller's object holds the new
		// parent even if the update then fails.
		folder.Data.ParentFolder = DocumentRefFactory.CreateOrDefault(parentId);
		await Update(commands, folder);
	}

	public static Task Update(this IDataEditorFoldersCommands commands, EditorFolderState folder)
	{
		return commands.Update([folder]);
	}

	public static Task Delete(this IDataEditorFoldersCommands commands, string folderId)
	{
		return commands.Delete([folderId]);
	}

	public static Task Delete(this IDataEditorFoldersCommands commands, EditorFolderState folder)
	{
		return Delete(commands, [folder]);
	}

	public static Task Delete(this IDataEditorFoldersCommands commands, IEnumerable<EditorFolderState> folders)
	{
		// Deletes by each folder's Data.Id; Select is deferred, so the folders are enumerated only
		// when the command reads the ids.
		return commands.Delete(folders.Select(f => f.Data.Id));
	}
}
