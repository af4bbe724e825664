/*
 * Security commands that go only to the web implementation through _online.TryQuery. Token lookup,
 * token persistence and access-token retrieval all throw NotSupportedInOfflineModeException when
 * disconnected. They throw SynergyWebServiceException when the query fails. SendFingerprint
 * behaves differently: when offline it returns without doing anything, and it ignores whether the
 * query succeeded, so sending a fingerprint never surfaces an error from these checks.
 */
using Pelberia.Data.Commands;
using Pelberia.Data.Local;
using Pelberia.Data.Web;
using LanvaLix;
using LanvaLix.Security;
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;

namespace Pelberia.Data.Composition.OfflineSupport;

internal class SecurityCommands : IDataSecurityCommands
{
	private readonly IDataSecurityCommands _webCommands;
	private readonly IOnline _online;

	public SecurityCommands(IDataSecurityCommands webCommands, IOnline online, IOffline offline, IFlow flow)
	{
		_webCommands = webCommands;
		_online = online ?? throw new ArgumentNullException(nameof(online));
	}

    public async Task<bool> ExternalRefreshTokenExists(string clientId)
    {
		if (!_online.IsConnected)
			throw new NotSupportedInOfflineModeException("Not available offline", nameof(ExternalRefreshTokenExists));

		var result = await _online.TryQuery(() => _webCommands.ExternalRefreshTokenExists(clientId));

		if (result.Success)
			return result.Result;

		throw new SynergyWebServiceException(nameof(ExternalRefreshTokenExists), null);
	}

    public async Task PersistExternalRefreshToken(string clientId, string refreshToken)
    {
		if (!_online.IsConnected)
			throw new NotSupportedInOfflineModeException("Not available offline", nameof(PersistExternalRefreshToken));

		// PersistExternalRefreshToken returns no value, so it is wrapped to return Unit.Default
		// for TryQuery.
		var result = await _online.TryQuery(async () =>
		{
			await _webCommands.PersistExternalRefreshToken(clientId, refreshToken);
			return Unit.Default;
		});

		if (!result.Success)
			throw new SynergyWebServiceException(nameof(PersistExternalRefreshToken), null);
	}

	public async Task SendFingerprint(string appName, string appVersion)
	{
		// Unlike the other methods, being offline is not treated as an error here; the fingerprint
		// is simply not sent.
		if (!_online.IsConnected)
			return;

		// The TryQuery result is discarded, so a failed send completes normally.
		await _online.TryQuery(async () =>
		{
			await _webCommands.SendFingerprint(appName, appVersion);
			return Unit.Default;
		});
	}

    public async Task<Response<List<ExternalAccessToken>>?> GetExternalAccessToken(string clientId)
    {
        if (!_online.IsConnected)
            throw new NotSupportedInOfflineModeException("Not available offline", nameof(GetExternalAccessToken));

		// A successful query may still carry a null response, which is returned as is, matching
		// the nullable return type.
		var result = await _online.TryQuery(() => _webCommands.GetExternalAccessToken(clientId));

		if (result.Success)
			return result.Result;
			
        throw new SynergyWebServiceException(nameof(GetExternalAccessToken), null);
    }
}
