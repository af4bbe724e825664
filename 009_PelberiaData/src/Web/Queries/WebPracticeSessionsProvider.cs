/*
 * Reads practice sessions from the editor service, either all of them or the one tied to an edit,
 * with one request each. There is no token-mapping factory, so the caller's token goes straight to
 * each request.
 */
using Polly;
using Pelberia.Client;
using Pelberia.Data.Queries;
using LanvaLix.Editor;

namespace Pelberia.Data.Web.Queries;

public class WebPracticeSessionsProvider : IDataPracticeSessionsProvider
{
	private readonly Func<CancellationToken, ISynergyClient> _clientFactory;

	public WebPracticeSessionsProvider(
		Func<CancellationToken, ISynergyClient> clientFactory) {
		_clientFactory = clientFactory;
	}

	public async Task<IEnumerable<PracticeSession>> GetAll(CancellationToken cancellation = default) {
		var client = _clientFactory(cancellation);
		var serverResponse = await client.Editor.PracticeSessions.Get(null, null, cancellation);
		ServiceResponseChecker.ThrowIfFailedWhile(serverResponse, "retrieving practice sessions");
		return serverResponse.Result;
	}

	public async Task<PracticeSession?> GetByEditId(string editId, CancellationToken cancellation = default) {
		var client = _clientFactory(cancellation);
		var serverResponse = await client.Editor.PracticeSessions.GetByEditId(editId, cancellation);
		ServiceResponseChecker.ThrowIfFailedWhile(serverResponse, "retrieving practice session by edit id");
		// Returns null when the checked response carries no result, matching the nullable return
		// type.
		return serverResponse?.Result;
	}
}
