/*
 * Routes content-group reads and writes between a web provider and a local provider through
 * base-class helpers, keyed by the game or practice session each group belongs to. Game and
 * session reads give Query a check of whether every requested parent is synced offline, plus a
 * callback that refreshes the permanent store with online groups whose parent should sync.
 * Inserts, updates and deletes pass both the web and local operations to the base helpers.
 * Undelete runs online only.
 */
using Pelberia.Baseball.Model;
using Pelberia.Data.OfflineSupport;
using LanvaLix;
using LanvaLix.Assets;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Baseball.Data.Provider
{
    internal sealed class ContentGroupsDataProvider : AggRootChildDataProviderBase<ContentGroup, IContentGroupDataProvider>, IContentGroupDataProvider
    {
        /// <summary>
        /// Refreshed by GetByGame and GetBySession with online groups whose parent is marked for
        /// offline sync.
        /// </summary>
        private readonly IPermanentStore<ContentGroup> _store;

        internal ContentGroupsDataProvider(IOfflineSupportDataProviderContext context, IContentGroupDataProvider web, IContentGroupDataProvider local, IPermanentStore<ContentGroup> store, IChangesStore<ContentGroup> changesStore)
            : base(context, web, local, changesStore)
        {
            _store = store;
        }

        /// <summary>
        /// Game is checked before PracticeSession, so a group with both is keyed to its game, and
        /// one with neither yields (empty string, None). This key shapes the dictionaries passed to
        /// Delete.
        /// </summary>
        protected override (string, AggregateRootType) GetParentId(ContentGroup child)
        {
            if (child.Game != null)
            {
                return (child.Game.Id, AggregateRootType.Game);
            }
            else if (child.PracticeSession != null)
            {
                return (child.PracticeSession.Id, AggregateRootType.PracticeSession);
            }

            return (string.Empty, AggregateRootType.None);
        }

        public Task<IEnumerable<ContentGroup>> GetById(IEnumerable<string> ids, CancellationToken cancellation = default)
        {
            // The condition here is always false and no store refresh callback is given, unlike
            // the game and session lookups.
            return Query(p => p.GetById(ids, cancellation), () => false, cancellation: cancellation);
        }

        public Task<IEnumerable<ContentGroup>> GetByGame(IEnumerable<string> gameIds, CancellationToken cancellation = default)
        {
            return Query(p => p.GetByGame(gameIds, cancellation),
                        () => _context.AllGamesSyncedToOffline(gameIds),
                        onlineGroups => _store.RefreshAsync(onlineGroups.Where(cg => cg.Game != null)
                                                                        .GroupBy(cg => cg.Game.Id)
                                                                        .Where(g => _context.ShoudSyncToOffline(g.Key, AggregateRootType.Game))
                                                                        .SelectMany(g => g)),
                        cancellation);
        }

        public Task<IEnumerable<ContentGroup>> GetBySession(IEnumerable<string> sessionIds, CancellationToken cancellation = default)
        {
            return Query(p => p.GetBySession(sessionIds, cancellation),
                        () => _context.AllSessionsSyncedToOffline(sessionIds),
                        onlineGroups => _store.RefreshAsync(onlineGroups.Where(cg => cg.PracticeSession != null)
                                                                        .GroupBy(cg => cg.PracticeSession.Id)
                                                                        .Where(g => _context.ShoudSyncToOffline(g.Key, AggregateRootType.PracticeSession))
                                                                        .SelectMany(g => g)),
                        cancellation);
        }

        public Task Undelete(IEnumerable<string> contentGroupIds) => ExecuteOnlineOnly(() => Web.Undelete(contentGroupIds));

        public Task Insert(IEnumerable<ContentGroup> groups) => Insert(groups, Web.Insert, Local.Insert);

        public Task Update(IEnumerable<ContentGroup> groups) => Update(groups, Web.Update, Local.Update);

        /// <summary>
        /// Explicit interface implementation, so it can be called only through
        /// IContentGroupDataProvider.
        /// </summary>
        Task IContentGroupDataProvider.DeleteById(IEnumerable<string> groupIds) => Execute(p => p.DeleteById(groupIds));

        public async Task DeleteByGame(IEnumerable<string> gameIds, bool cleanChangeStore)
        {
            if (cleanChangeStore)
            {
                await Execute(p => p.DeleteByGame(gameIds, cleanChangeStore));
            }
            else
            {
                // Groups are loaded first so their ids can be deleted per parent; e.g. groups g1
                // and g2 of game X become {(X, Game): [g1, g2]}. GroupBy makes keys distinct, so
                // ToDictionary never meets duplicates.
                IEnumerable<ContentGroup> contentGroups = await GetByGame(gameIds);
                await Delete(contentGroups.GroupBy(GetParentId)
                                          .ToDictionary(g => g.Key, g => g.Select(cg => cg.Id)));
            }
        }

        public async Task DeleteBySession(IEnumerable<string> sessionIds, bool cleanChangeStore)
        {
            if (cleanChangeStore)
            {
                await Execute(p => p.DeleteBySession(sessionIds, cleanChangeStore));
            }
            else
            {
                // Mirrors DeleteByGame, with groups keyed by practice session.
                IEnumerable<ContentGroup> contentGroups = await GetBySession(sessionIds);
                await Delete(contentGroups.GroupBy(GetParentId)
                                          .ToDictionary(g => g.Key, g => g.Select(cg => cg.Id)));
            }
        }

        public Task Delete(IReadOnlyDictionary<(string parentId, AggregateRootType aggRootType), IEnumerable<string>> contentGroupsByParent) => Delete(contentGroupsByParent, Web.DeleteById, Local.DeleteById);
    }
}
