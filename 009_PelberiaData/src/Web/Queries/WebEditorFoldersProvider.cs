using Pelberia.Api.Commands.Editor;
using Pelberia.Client;
using Pelberia.Client.Data;
using Pelberia.Client.Data.Web.Utils;
using Pelberia.Data.Queries;
using LanvaLix;
using LanvaLix.Editor;

namespace Pelberia.Data.Web.Queries;

/// <summary>
///     Provides editor folders via web using Synergy client commands.
/// </summary>
public class WebEditorFoldersProvider(
    Func<CancellationToken, ISynergyClient> clientFactory,
    Func<CancellationToken, CancellationToken> ctsFactory) : IDataEditorFoldersProvider
{
    /// <summary>
    /// Each call resolves a fresh command set from the factory, keyed on the caller's token.
    /// </summary>
    private IEditorFoldersCommands GetEditorFoldersCommands(CancellationToken cancellation = default)
    {
        return clientFactory(cancellation).Editor.EditorFolders;
    }

    /// <summary>
    ///     Retrieves an editor folder by its ID.
    /// </summary>
    /// <param name="folderId">The unique identifier for the folder.</param>
    /// <param name="cancellation">A token to cancel the operation.</param>
    /// <returns>The EditorFolder object.</returns>
    public async Task<EditorFolder> Get(string folderId, CancellationToken cancellation = default)
    {
        var commands = GetEditorFoldersCommands(cancellation);

        // The request gets a token derived by ctsFactory from the caller's token, not the caller's
        // token itself.
        var response = await commands.Get(folderId, ctsFactory(cancellation));
        ServiceResponseChecker.ThrowIfFailedWhile(response, "retrieving edits folder");

        return response.Result!;
    }

    /// <summary>
    ///     Gets all editor folders.
    /// </summary>
    /// <param name="cancellation">Cancellation token.</param>
    /// <returns>List of editor folders.</returns>
    public async Task<IEnumerable<EditorFolder>> GetAll(CancellationToken cancellation = default)
    {
        var commands = GetEditorFoldersCommands(cancellation);
        // The comparer is handed to ReadAll alongside the page reader, presumably to match items
        // across pages.
        var comparer = new GenericDataModelComparer();
        // Pages are read 5000 at a time, with the count already read passed as the offset; 12000
        // folders take three requests (0, 5000, 10000).
        var response = await PagedResponseExtensions.ReadAll(
            "retrieving editor folders",
            async (alreadyRead) => await commands.Get(alreadyRead, 5000, ctsFactory(cancellation)) ?? new PagedResponse<EditorFolder>(),
            comparer
        );
        return response;
    }

    /// <summary>
    ///     Gets all editor folders of a specified content type.
    /// </summary>
    /// <param name="contentType">The folder content type.</param>
    /// <param name="cancellation">Cancellation token.</param>
    /// <returns>List of editor folders.</returns>
    public async Task<IEnumerable<EditorFolder>> GetByType(EditorFolderContentType contentType, CancellationToken cancellation = default)
    {
        var commands = GetEditorFoldersCommands(cancellation);
        var comparer = new GenericDataModelComparer();
        // Same paging as GetAll, 5000 per page, but filtered on the server by content type.
        var response = await PagedResponseExtensions.ReadAll(
            "retrieving editor folders",
            async (alreadyRead) => await commands.GetFoldersByType(contentType, alreadyRead, 5000, ctsFactory(cancellation)) ?? new PagedResponse<EditorFolder>(),
            comparer
        );
        return response;
    }
}
