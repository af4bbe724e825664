/*
 * Builds the IAuthentication implementations. One gives web-only authentication. The other pairs
 * the same web authentication with a local authentication, which stores its data in a permanent
 * key-value store over the local database, and with an IOnline signal, all inside the
 * offline-support Authentication.
 */
using Pelberia.Data.Local.Storage;
using Pelberia.Data.Local;
using Pelberia.Data.OfflineSupport;
using Pelberia.Data.Web;

namespace Pelberia.Data.Composition;

public static class AuthenticationFactory
{
	public static IAuthentication OnlineAuthentication(
		IClientFactory clientFactory,
		IClientHttpClientFactory httpClientFactory,
		IOidcClientFactory       oidcClientFactory)
		=> new WebAuthentication(clientFactory, httpClientFactory, oidcClientFactory);
	
	public static IAuthentication AuthenticationWithOfflineSupport(
		IClientFactory clientFactory,
		ILocalDatabaseFactory localDatabaseFactory,
		IClientHttpClientFactory httpClientFactory,
		IOidcClientFactory       oidcClientFactory,
		IOnline online)
	{
		// The local side gets its persistence only through this store factory, which wraps the
		// supplied local database factory.
		var keyValueStoreFactory = new PermanentStoreFactory(localDatabaseFactory);
		var localAuthentication  = new LocalAuthentication(keyValueStoreFactory);
		
		var webAuthentication = new WebAuthentication(clientFactory, httpClientFactory, oidcClientFactory);

		// Local comes first, then web, then the online signal, matching the constructor's
		// parameter order.
		return new Composition.OfflineSupport.Authentication(
			localAuthentication,
			webAuthentication,
			online
		);
	}
}
