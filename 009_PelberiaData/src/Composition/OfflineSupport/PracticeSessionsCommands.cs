/*
 * Exposes practice-session commands that work only while connected. Each method first checks
 * _online.IsConnected and throws NotSupportedInOfflineModeException when offline. It then runs the
 * web call inside _online.TryQuery and turns an unsuccessful result into
 * SynergyWebServiceException. No offline path exists, so nothing is queued for later.
 */
using Pelberia.Data.Commands;
using Pelberia.Data.OfflineSupport;
using Pelberia.Data.OfflineSupport.Audit;
using Pelberia.Data.Web;
using LanvaLix.Editor;
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;

namespace Pelberia.Data.Composition.OfflineSupport;

internal class PracticeSessionsCommands : IDataPracticeSessionsCommands
{
    private readonly IDataPracticeSessionsCommands _webCommands;
    private readonly IDataPracticeSessionsCommands _localCommands;
    private readonly IOnline _online;

    public PracticeSessionsCommands(IDataPracticeSessionsCommands localCommands, IDataPracticeSessionsCommands webCommands, IChangesStoreFactory changesStoreFactory, IAuditStoreFactory auditStoreFactory, IOnline online)
    {
        _localCommands = localCommands; 
        _webCommands = webCommands;
        _online = online ?? throw new ArgumentNullException(nameof(online));
    }

    public async Task Create(CreatePracticeSessionRequest practiceSessionRequest)
    {
        if (!_online.IsConnected)
            throw new NotSupportedInOfflineModeException("Not available offline", nameof(Create));

		// The web Create returns no value, so it is wrapped to yield Unit.Default. This lets it
		// fit TryQuery, which produces a result with a Success flag.
		var result = await _online.TryQuery(async () =>
		{
			await _webCommands.Create(practiceSessionRequest);
			return Unit.Default;
		});

        if (!result.Success)
            throw new SynergyWebServiceException(nameof(Create), null);
    }

	public async Task<bool> DeleteByEdit(string editId)
    {
		if (!_online.IsConnected)
			throw new NotSupportedInOfflineModeException("Not available offline", nameof(DeleteByEdit));

		// The boolean from the web call is passed through unchanged when the query succeeds.
		var result = await _online.TryQuery(() => _webCommands.DeleteByEdit(editId));

		if (result.Success)
			return result.Result;

		throw new SynergyWebServiceException(nameof(DeleteByEdit), null);
	}
}
