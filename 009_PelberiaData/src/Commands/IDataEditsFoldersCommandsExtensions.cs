/*
 * Convenience overloads over IDataEditsFoldersCommands that turn single folders, ids and folder
 * lists into calls on its other Create, Update and Delete methods, so implementations need only
 * handle the collection forms.
 */
using LanvaLix;

namespace Pelberia.Data.Commands;

public static class IDataEditsFoldersCommandsExtensions
{
    public static async Task Create(this IDataEditsFoldersCommands commands, IEnumerable<EditsFolderState> folders)
    {
        // Folders are created one at a time, each awaited before the next, so an exception stops
        // the loop and later folders are not sent.
        foreach (var m in folders)
        {
            await commands.Create(m);
        }
    }

    public static async Task SetParent(this IDataEditsFoldersCommands commands, EditsFolderState folder, string parentId)
    {
        // The caller's folder object is changed before Update runs, so it keeps the new parent
        // even if the update throws.
        folder.Data.ParentFolder = DocumentRefFactory.CreateOrDefault(parentId);
        await commands.Update(folder);
    }

    public static Task Update(this IDataEditsFoldersCommands commands, EditsFolderState folder)
    {
        return commands.Update(new [] { folder });
    }

    public static Task Delete(this IDataEditsFoldersCommands commands, string folderId)
    {
        return commands.Delete(new[] { folderId });
    }

    public static Task Delete(this IDataEditsFoldersCommands commands, EditsFolderState folder)
    {
        return commands.Delete(new[] { folder });
    }

    public static Task Delete(this IDataEditsFoldersCommands commands, IEnumerable<EditsFolderState> folders)
    {
        return commands.Delete(folders.Select(f => f.Data.Id));
    }
}
