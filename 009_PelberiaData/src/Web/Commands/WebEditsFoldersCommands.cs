/*
 * Sends edits-folder commands to the web service through a client built per call, and turns failed
 * create and update responses into exceptions.
 */
using Pelberia.Api.Commands.Editor;
using Pelberia.Client;
using Pelberia.Data.Commands;
using LanvaLix;
using LanvaLix.Editor;

namespace Pelberia.Data.Web.Commands;

public class WebEditsFoldersCommands : IDataEditsFoldersCommands
{
    private readonly Func<CancellationToken, ISynergyClient> _clientFactory;
    /// <summary>
    /// When true, Create replaces the folder's own id with the id the service returns.
    /// </summary>
    private readonly bool _relyOnServiceGeneratedIds;
    private readonly Func<CancellationToken, CancellationToken> _ctsFactory;

    public WebEditsFoldersCommands(
        Func<CancellationToken, ISynergyClient> clientFactory,
        bool relyOnServiceGeneratedIds,
        Func<CancellationToken, CancellationToken> ctsFactory)
    {
        _clientFactory = clientFactory;
        _relyOnServiceGeneratedIds = relyOnServiceGeneratedIds;
        _ctsFactory = ctsFactory;
    }

    /// <summary>
    /// A client is requested from the factory on each command, not kept between calls.
    /// </summary>
    private IEditsFoldersCommands GetEditsFoldersCommands(CancellationToken cancellation = default)
    {
        return _clientFactory.Invoke(cancellation).Editor.EditsFolders;
    }

    public async Task Create(EditsFolderState folder)
    {
        var commands = GetEditsFoldersCommands();
        // The token comes from ctsFactory given a default token, so none of these commands can be
        // cancelled by their caller.
        var cancellation = _ctsFactory.Invoke(default);
        var response = await commands.Create(folder.Data, cancellation);
        // A failed response throws here, before the id is copied, so the folder keeps its old id.
        response.ThrowIfFailedWhile("creating edits folder");

        if (_relyOnServiceGeneratedIds)
        {
            folder.Data.Id = response.Result;
        }
    }

    public async Task Update(IEnumerable<EditsFolderState> folders)
    {
        var commands = GetEditsFoldersCommands();
        var cancellation = _ctsFactory.Invoke(default);
        var response = await commands.Update(folders.Select(f => f.Data), cancellation);
        response.ThrowIfFailedWhile("updating edits folder");
    }

    public async Task Delete(IEnumerable<string> folderIds)
    {
        var commands = GetEditsFoldersCommands();
        var cancellation = _ctsFactory.Invoke(default);
        // The Delete response is not inspected, unlike those of Create and Update.
        await commands.Delete(folderIds, cancellation);
    }

    public async Task SetParent(string folderId, string parentId)
    {
        var commands = GetEditsFoldersCommands();
        var cancellation = _ctsFactory.Invoke(default);
        await commands.SetParent(folderId, parentId, cancellation);
    }
}
