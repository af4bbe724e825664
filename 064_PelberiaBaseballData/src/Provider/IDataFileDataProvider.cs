/*
 * Reads, saves and deletes DataFile records by id or by game, and lists unfinished uploads. The
 * offline provider backs it with a local store created on first use.
 */
using LanvaLix.Local;
using LanvaLix.Sport;

namespace Pelberia.Baseball.Data.Provider;

public interface IDataFileDataProvider
{
    Task<IEnumerable<DataFile>> Get(IEnumerable<string> fileIds, CancellationToken cancellation = default);
    Task<IEnumerable<DataFile>> GetByGame(string gameId, CancellationToken cancellation = default);
    Task<IEnumerable<DataFile>> GetUnfinishedUploads(CancellationToken cancellation = default);
    Task Save(IEnumerable<DataFile> entities);
    Task Delete(IEnumerable<string> entityIds);
}
