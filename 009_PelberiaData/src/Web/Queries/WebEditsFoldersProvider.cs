/*
 * Reads edits folders from the web service, one by id or all of them page by page, and throws on a
 * failed response.
 */
using System.Runtime.CompilerServices;

using Pelberia.Api.Commands.Editor;
using Pelberia.Client;
using Pelberia.Client.Data.Web.Utils;
using Pelberia.Data.Queries;
using LanvaLix;
using LanvaLix.Editor;

namespace Pelberia.Data.Web.Queries;

public class WebEditsFoldersProvider : IDataEditsFoldersProvider
{
    private readonly Func<CancellationToken, ISynergyClient> _clientFactory;
    private readonly Func<CancellationToken, CancellationToken> _ctsFactory;
    
    public WebEditsFoldersProvider(
        Func<CancellationToken, ISynergyClient> clientFactory,
        Func<CancellationToken, CancellationToken> ctsFactory)
    {
        _clientFactory = clientFactory;
        _ctsFactory = ctsFactory;
    }

    private IEditsFoldersCommands GetEditsFoldersCommands(CancellationToken cancellation = default)
    {
        return _clientFactory.Invoke(cancellation).Editor.EditsFolders;
    }

    public async Task<EditsFolder> Get(string folderId, CancellationToken cancellation = default)
    {
        // The caller's token is given both to the client factory and to ctsFactory, which supplies
        // the token actually used for the request.
        var response = await GetEditsFoldersCommands(cancellation).Get(folderId, _ctsFactory.Invoke(cancellation));
        response.ThrowIfFailedWhile("retrieving edits folder");
        return response.Result;
    }
    
    public async Task<IEnumerable<EditsFolder>> GetAll(CancellationToken cancellation = default)
    {
        var commands = GetEditsFoldersCommands(cancellation);
        // ReadAll is given a callback that requests up to 5000 folders per page after the
        // alreadyRead value. A null page is replaced by an empty PagedResponse, and a
        // GenericDataModelComparer is also passed to ReadAll.
        return await PagedResponseExtensions.ReadAll("retrieving edits folders",
            async alreadyRead =>
                await commands.Get(alreadyRead, 5000, _ctsFactory.Invoke(cancellation)) ??
                new PagedResponse<EditsFolder>(), new GenericDataModelComparer());
    }
}
