/*
 * Declares access to EntityFile records by id or by game, and to pitch-chart UploadJobFile entries
 * for one game. It also does batch insert and update, and deletion by games or sessions. It loads
 * and saves PlayerNotesAnnotation records. Local returns another provider of the same interface.
 */
using LanvaLix.Annotation;
using LanvaLix.Assets;
using LanvaLix.Operations;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Baseball.Model;

namespace Pelberia.Baseball.Data.Provider
{
    public interface IEntityFileDataProvider
    {
        IEntityFileDataProvider Local { get; }

        Task<IEnumerable<EntityFile>> GetById(IEnumerable<string> ids, CancellationToken cancellation = default);

        Task<IEnumerable<EntityFile>> GetByGame(IEnumerable<string> gameIds, CancellationToken cancellation = default);

        Task<IEnumerable<UploadJobFile>> GetPitchCharts(string gameId, CancellationToken cancellation = default);

        Task Insert(IEnumerable<EntityFile> files);

        Task Update(IEnumerable<EntityFile> files);

        /// <summary>
        /// cleanChangesStore defaults to false here, whereas the asset and content group versions
        /// make callers pass it.
        /// </summary>
        Task DeleteByGame(IEnumerable<string> gameIds, bool cleanChangesStore = false);

        Task DeleteBySession(IEnumerable<string> sessionIds, bool cleanChangesStore = false);

        Task<IEnumerable<PlayerNotesAnnotation>> LoadPlayerNotes(IEnumerable<string> playerIds, CancellationToken cancellation = default);

        Task SavePlayerNotes(PlayerNotesAnnotation playerNotes);
    }
}
