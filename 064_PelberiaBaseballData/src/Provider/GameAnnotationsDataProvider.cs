/*
 * Wraps a web and a local provider of game annotations behind IGameAnnotationDataProvider and
 * routes reads, writes and deletes through base-class helpers that receive both. An annotation's
 * parent is the game named by its Document.Id. GetByGame supplies an offline check and a callback
 * that refreshes _store with annotations of games marked for offline sync. DeleteByGame either
 * passes the call straight through or loads the game's annotations and deletes them by id, grouped
 * per game.
 */
using Pelberia.Baseball.Model;
using Pelberia.Data.OfflineSupport;
using LanvaLix.Annotation;

namespace Pelberia.Baseball.Data.Provider
{
    internal sealed class GameAnnotationsDataProvider : AggRootChildDataProviderBase<BaseballTeamLoggerBaseballGameAnnotation, IGameAnnotationDataProvider>, IGameAnnotationDataProvider
    {
        /// <summary>
        /// Offline store; in this class only the GetByGame callback writes to it.
        /// </summary>
        private readonly IPermanentStore<BaseballTeamLoggerBaseballGameAnnotation> _store;

        internal GameAnnotationsDataProvider(IOfflineSupportDataProviderContext context, IGameAnnotationDataProvider webProvider, IGameAnnotationDataProvider localProvider, IPermanentStore<BaseballTeamLoggerBaseballGameAnnotation> store, IChangesStore<BaseballTeamLoggerBaseballGameAnnotation> changeStore)
                    : base(context, webProvider, localProvider, changeStore)
        {
            _store = store;
        }
        protected override (string, AggregateRootType) GetParentId(BaseballTeamLoggerBaseballGameAnnotation child) => (child.Document.Id, AggregateRootType.Game);
        public Task<IEnumerable<BaseballTeamLoggerBaseballGameAnnotation>> GetByGame(IEnumerable<string> gameIds, CancellationToken cancellation = new CancellationToken())
        {
            // Annotations with an empty Document.Id are dropped before grouping, so ids g1, g1, g2
            // and an empty one, with only g1 synced, refresh just the two g1 annotations.
            return Query(p => p.GetByGame(gameIds, cancellation), () => _context.AllGamesSyncedToOffline(gameIds),
                        webAnnotations => _store.RefreshAsync(webAnnotations.Where(a => !string.IsNullOrEmpty(a.Document.Id))
                                .GroupBy(a => a.Document.Id)
                                .Where(g => _context.ShoudSyncToOffline(g.Key, AggregateRootType.Game))
                                .SelectMany(g => g)), cancellation);
        }
        public Task<IEnumerable<BaseballTeamLoggerBaseballGameAnnotation>> GetById(IEnumerable<string> ids, CancellationToken cancellation = new CancellationToken())
        {
            // The offline check is a constant false and no refresh callback is passed, so these
            // annotations never reach _store.
            return Query(p => p.GetById(ids, cancellation), () => false, null, cancellation);
        }
        public Task Insert(IEnumerable<BaseballTeamLoggerBaseballGameAnnotation> annotations) => Insert(annotations, Web.Insert, Local.Insert);
        public Task Update(IEnumerable<BaseballTeamLoggerBaseballGameAnnotation> annotations) => Update(annotations, Web.Update, Local.Update);
        Task IGameAnnotationDataProvider.DeleteById(IEnumerable<string> annotationIds) => Execute(p => p.DeleteById(annotationIds));
        /// <summary>
        /// With cleanChangesStore set, Execute gets the flag unchanged and the method returns.
        /// Otherwise annotations are read through GetByGame without a cancellation token and their
        /// ids are grouped by parent, so a1 and a2 of g1 give {(g1, Game): [a1, a2]}. GroupBy keys
        /// are distinct, so ToDictionary never meets a duplicate key.
        /// </summary>
        async public Task DeleteByGame(IEnumerable<string> gameIds, bool cleanChangesStore)
        {
            if (cleanChangesStore)
            {
                await Execute(p => p.DeleteByGame(gameIds, cleanChangesStore));
                return;
            }
            var annotations = await GetByGame(gameIds);
            await Delete(annotations.GroupBy(GetParentId)
                    .ToDictionary(g => g.Key, g => g.Select(a => a.Id)), Web.DeleteById, Local.DeleteById);
        }

        /// <summary>
        /// Only the web provider's undelete is wrapped.
        /// </summary>
        public Task Undelete(IEnumerable<string> annotationIds) => ExecuteOnlineOnly(() => Web.Undelete(annotationIds));
    }
}
