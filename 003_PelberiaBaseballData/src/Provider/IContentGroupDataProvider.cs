/*
 * Declares the ContentGroup store. It reads by group, game or session ids and does batch insert
 * and update. It deletes by ids, by games, by sessions or by a parent mapping, and undeletes by
 * ids. Local returns a second provider of the same interface.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Baseball.Model;
using LanvaLix.Assets;

namespace Pelberia.Baseball.Data.Provider
{
    public interface IContentGroupDataProvider
    {
        IContentGroupDataProvider Local { get; }

        Task<IEnumerable<ContentGroup>> GetById(IEnumerable<string> ids, CancellationToken cancellation = default);

        Task<IEnumerable<ContentGroup>> GetByGame(IEnumerable<string> gameIds, CancellationToken cancellation = default);

        Task<IEnumerable<ContentGroup>> GetBySession(IEnumerable<string> sessionIds, CancellationToken cancellation = default);

        Task Insert(IEnumerable<ContentGroup> groups);

        Task Update(IEnumerable<ContentGroup> groups);

        Task DeleteById(IEnumerable<string> groupIds);

        Task DeleteByGame(IEnumerable<string> gameIds, bool cleanChangeStore);

        Task DeleteBySession(IEnumerable<string> sessionIds, bool cleanChangeStore);

        /// <summary>
        /// Keys pair a parent id with its AggregateRootType, and each key maps to the group ids
        /// under that parent.
        /// </summary>
        Task Delete(IReadOnlyDictionary<(string parentId, AggregateRootType aggRootType), IEnumerable<string>> contentGroupsByParent);

        Task Undelete(IEnumerable<string> groupIds);
    }
}
