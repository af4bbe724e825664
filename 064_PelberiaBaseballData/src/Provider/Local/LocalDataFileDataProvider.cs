/*
 * Keeps data file records in a lazily created local store, offering lookups by file id, by game
 * and for uploads not yet completed, plus saving and deleting.
 */
using System.Linq.Expressions;
using Pelberia.Data.OfflineSupport;
using LanvaLix.Local;

namespace Pelberia.Baseball.Data.Provider.Local;

internal class LocalDataFileDataProvider : ILocalDataProvider, IDataFileDataProvider
{
	/// <summary>
	/// The store is only created on the first access to Value, not when the provider is
	/// constructed.
	/// </summary>
	private readonly Lazy<IPermanentStore<DataFile>> _store;

	internal LocalDataFileDataProvider(Lazy<IPermanentStore<DataFile>> store)
	{
		this._store = store;
	}

	public Task<IEnumerable<DataFile>> Get(IEnumerable<string> fileIds, CancellationToken cancellation = default)
	{
		if(fileIds.IsEmpty()) return Task.FromResult(Enumerable.Empty<DataFile>());
		return this._store.Value.QueryAsync(f => fileIds.Contains(f.FileId), cancellation);
	}

	public Task<IEnumerable<DataFile>> GetByGame(string gameId, CancellationToken cancellation = default) => this._store.Value.QueryAsync(f => f.GameId == gameId, cancellation);

	public Task<IEnumerable<DataFile>> GetUnfinishedUploads(CancellationToken cancellation = default) => this._store.Value.QueryAsync(f => !f.UploadCompleted, cancellation);

	public Task Save(IEnumerable<DataFile> files)
	{
		// Empty input skips the store call; Delete does the same.
		if(files.Any())
		{
			this._store.Value.Refresh(files);
		}

		return Task.CompletedTask;
	}

	public Task Delete(IEnumerable<string> fileIds)
	{
		if(fileIds.Any())
		{
			this._store.Value.Remove(fileIds);
		}

		return Task.CompletedTask;
	}
}
