/*
 * Wraps a web and a local entity-file provider behind IEntityFileDataProvider and passes each
 * read, insert and update to base-class helpers that receive both. Each read hands Query a call to
 * run on a provider, an offline check and an optional callback for web results. Only GetByGame
 * supplies a real check and a callback, which writes files of games marked for offline sync into
 * _store. Deleting by game or by session is refused at this level.
 */
using Pelberia.Baseball.Model;
using Pelberia.Data.OfflineSupport;
using LanvaLix.Assets;
using LanvaLix.Operations;

using LanvaLix.Annotation;

namespace Pelberia.Baseball.Data.Provider
{
    internal class EntityFilesDataProvider : AggRootChildDataProviderBase<EntityFile, IEntityFileDataProvider>, IEntityFileDataProvider
    {
        /// <summary>
        /// Offline store; in this class only the GetByGame callback writes to it.
        /// </summary>
        private readonly IPermanentStore<EntityFile> _store;

        internal EntityFilesDataProvider(IOfflineSupportDataProviderContext context, IEntityFileDataProvider webEntityFiles, IEntityFileDataProvider localEntityFiles, IPermanentStore<EntityFile> store, IChangesStore<EntityFile> changesStore)
                    : base(context, webEntityFiles, localEntityFiles, changesStore)
        {
            _store = store;
        }
        protected override (string, AggregateRootType) GetParentId(EntityFile child)
        {
            // Only game-owned files have a parent, so a file with EntityType.Game and EntityId g1
            // maps to (g1, Game), and any other type throws NotSupportedException.
            switch (child.EntityType)
            {
                case EntityType.Game:
                    return (child.EntityId, AggregateRootType.Game);
                default:
                    throw new NotSupportedException<EntityType>(child.EntityType);
            }
        }
        public Task<IEnumerable<EntityFile>> GetById(IEnumerable<string> ids, CancellationToken cancellation = new CancellationToken())
        {
            // The offline check is a constant false and no refresh callback is passed, so these
            // results never reach _store.
            return Query(p => p.GetById(ids, cancellation), () => false, null, cancellation);
        }
        public Task<IEnumerable<EntityFile>> GetByGame(IEnumerable<string> gameIds, CancellationToken cancellation = new CancellationToken())
        {
            // EntityId is checked as a game id, and only web files whose game is marked for
            // offline sync are refreshed into _store.
            return Query(p => p.GetByGame(gameIds, cancellation), () => _context.AllGamesSyncedToOffline(gameIds),
                        webFiles => _store.RefreshAsync(webFiles.Where(f => _context.ShoudSyncToOffline(f.EntityId, AggregateRootType.Game))), cancellation);
        }
        public Task<IEnumerable<UploadJobFile>> GetPitchCharts(string gameId, CancellationToken cancellation = new CancellationToken())
        {
            // Same shape as GetById, with no offline check and no store refresh.
            return Query(p => p.GetPitchCharts(gameId, cancellation), () => false, null, cancellation);
        }
        public Task Insert(IEnumerable<EntityFile> children) => Insert(children, Web.Insert, Local.Insert);

        public Task Update(IEnumerable<EntityFile> children) => Update(children, Web.Update, Local.Update);
        /// <summary>
        /// This is an explicit interface implementation, so it is reached only through
        /// IEntityFileDataProvider, where it always throws, and deletes must go to the web or local
        /// provider directly.
        /// </summary>
        Task IEntityFileDataProvider.DeleteByGame(IEnumerable<string> gameIds, bool cleanChangeStore)
        {
            throw new InvalidOperationException("Use web or local provider instead.");
        }
        Task IEntityFileDataProvider.DeleteBySession(IEnumerable<string> sessionIds, bool cleanChangesStore)
        {
            throw new InvalidOperationException("Use web or local provider instead.");
        }
        public Task<IEnumerable<PlayerNotesAnnotation>> LoadPlayerNotes(IEnumerable<string> playerIds, System.Threading.CancellationToken cancellation = default)
        {
            return Query(p => p.LoadPlayerNotes(playerIds, cancellation), () => false, null, cancellation);
        }
        /// <summary>
        /// Only the web provider's call is wrapped, so player notes have no local write here.
        /// </summary>
        public Task SavePlayerNotes(PlayerNotesAnnotation playerNotes) => ExecuteOnlineOnly(() => Web.SavePlayerNotes(playerNotes));
    }
}
