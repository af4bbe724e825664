/*
 * Tracks file download entries in a lazily created local store, looked up by status, game, asset
 * or all at once, with saves and deletes that skip empty input.
 */
using System.Linq.Expressions;
using Pelberia.Data.OfflineSupport;
using LanvaLix.Local;

namespace Pelberia.Baseball.Data.Provider.Local;

internal sealed class LocalFileDownloadDataProvider : ILocalDataProvider, IFileDownloadDataProvider
{
	private readonly Lazy<IPermanentStore<FileDownloadEntry>> _store;

	internal LocalFileDownloadDataProvider(Lazy<IPermanentStore<FileDownloadEntry>> store)
	{
		this._store = store;
	}

	/// <summary>
	/// A null filter returns every entry.
	/// </summary>
	public Task<IEnumerable<FileDownloadEntry>> GetAll(CancellationToken cancellation = default) => this._store.Value.QueryAsync(null, cancellation);

	/// <summary>
	/// Calling with no statuses gives an empty array, so no entry matches.
	/// </summary>
	public Task<IEnumerable<FileDownloadEntry>> GetByDownloadStatus(params int[] statuses) => this._store.Value.QueryAsync(e => statuses.Contains(e.DownloadStatus));

	/// <summary>
	/// The entity id is matched against each entry's GameId.
	/// </summary>
	public Task<IEnumerable<FileDownloadEntry>> GetByEntity(string entityId) => this._store.Value.QueryAsync(f => f.GameId == entityId);

	public Task<IEnumerable<FileDownloadEntry>> GetVideoDownloads(IEnumerable<string> assetIds)
	{
		// An empty asset list returns at once without querying.
		if(assetIds.IsEmpty()) return Task.FromResult(Enumerable.Empty<FileDownloadEntry>());
		return this._store.Value.QueryAsync(f => assetIds.Contains(f.AssetId));
	}

	public Task Save(IEnumerable<FileDownloadEntry> downloads)
	{
		if(downloads.Any())
		{
			this._store.Value.Refresh(downloads);
		}

		return Task.CompletedTask;
	}

	public Task Delete(IEnumerable<string> downloadIds)
	{
		if(downloadIds.Any())
		{
			this._store.Value.Remove(downloadIds);
		}

		return Task.CompletedTask;
	}

	public Task DeleteByRoot(string aggRootId, Baseball.Model.AggregateRootType rootType)
	{
		return Task.CompletedTask;
	}
}
