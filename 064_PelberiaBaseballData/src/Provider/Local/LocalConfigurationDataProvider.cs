/*
 * Reads application storage entries from the local store, using the store, change tracking and id
 * creation passed to the shared local provider base, and matches entries by application, owner and
 * directory.
 */
using System.Linq.Expressions;
using Pelberia.Data.OfflineSupport;
using LanvaLix.Config;
using ApplicationId = LanvaLix.Config.ApplicationId;

namespace Pelberia.Baseball.Data.Provider.Local;

internal sealed class LocalConfigurationDataProvider : LocalDataProviderBase<AppStorage>, IConfigurationDataProvider
{
	internal LocalConfigurationDataProvider(IPermanentStore<AppStorage> store, IChangesStore<AppStorage> changeStore, IdFactory idFactory) : base(store, changeStore, idFactory)
	{
	}

	/// <summary>
	/// Matches entries for one application, owner and directory; application ids are compared by
	/// their numeric values.
	/// </summary>
	public Task<IEnumerable<AppStorage>> GetByOwner(ApplicationId clientId, string ownerId, string directory, CancellationToken cancellation = default)
		=> this._store.QueryAsync(e => (int)e.Appid == (int)clientId &&
									   e.Userid == ownerId &&
									   e.Directoryname == directory &&
									   e.Id.Substring(0, 1) != null, cancellation);

	public Task<IEnumerable<AppStorage>> GetById(IEnumerable<string> ids, CancellationToken cancellation = default)
		=> this._store.QueryAsync(c => ids.Contains(c.Id), cancellation);

	public async Task<AppStorage?> GetGlobal(ApplicationId clientId, string directory, CancellationToken cancellation = default)
	{
		// An entry with a null or empty user id counts as global; the first match is returned, or
		// null when none matches.
		var results = await this._store.QueryAsync(e => (int)e.Appid == (int)clientId &&
														(e.Userid == null || e.Userid == "") &&
														e.Directoryname == directory, cancellation);

		return results.FirstOrDefault();
	}
}
