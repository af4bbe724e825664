/*
 * Creates practice sessions and deletes the one tied to an edit through the editor service, taking
 * a token from _ctsFactory for each operation.
 */
using Pelberia.Client.Web.Transport;
using Pelberia.Client;
using System.Net;
using Pelberia.Api.Commands;
using Pelberia.Data.Commands;
using LanvaLix;
using LanvaLix.Editor;

namespace Pelberia.Data.Web.Commands;

public class WebPracticeSessionsCommands : IDataPracticeSessionsCommands
{
    private readonly Func<CancellationToken, ISynergyClient> _clientFactory;
    private readonly bool _relyOnServiceGeneratedIds;
    private readonly Func<CancellationToken, CancellationToken> _ctsFactory;

    public WebPracticeSessionsCommands(Func<CancellationToken, ISynergyClient> clientFactory, bool relyOnServiceGeneratedIds, Func<CancellationToken, CancellationToken> ctsFactory)
    {
        _clientFactory = clientFactory;
        _relyOnServiceGeneratedIds = relyOnServiceGeneratedIds;
        _ctsFactory = ctsFactory;
    }

    public async Task Create(CreatePracticeSessionRequest practiceSessionRequest)
    {
        var cancellationToken = _ctsFactory(CancellationToken.None);

        var result = await _clientFactory(cancellationToken).Editor.PracticeSessions.Create(
            practiceSessionRequest, cancellationToken);

        // The response goes to the checker with a description of the action; nothing is returned
        // to the caller.
        ServiceResponseChecker.ThrowIfFailedWhile(result, "creating local capture event");
    }

    public async Task<bool> DeleteByEdit(string editId)
    {
        var cancellation = _ctsFactory(CancellationToken.None);
        try
        {
            // The same token serves both the lookup and the delete.
            var result = await _clientFactory(cancellation).Editor.PracticeSessions.GetByEditId(editId, cancellation);

            if (result.Result != null)
            {
                await _clientFactory(cancellation).Editor.PracticeSessions.Delete(
                    result.Result.Id, cancellation);
            }

            // True is returned whether or not a session was found for the edit.
            return true;
        }
        catch (HttpRequestException e)
        {
            // A not-found HTTP status becomes false; any other HTTP failure is rethrown with its
            // original stack through the bare throw.
            if (e.GetHttpStatusCode() == HttpStatusCode.NotFound)
            {
                return false;
            }
            else
                throw;
        }
    }
}
