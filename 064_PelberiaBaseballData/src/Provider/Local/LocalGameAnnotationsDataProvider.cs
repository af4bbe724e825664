/*
 * Reads and deletes game annotations held in the local permanent store, reached through the
 * game-annotation provider interface. Both lookups return an empty sequence at once for an empty
 * id list, without querying the store. Game-level deletes give the base class's DeleteByParent a
 * loader and a predicate that select by the same game ids.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Data.OfflineSupport;
using LanvaLix.Annotation;

namespace Pelberia.Baseball.Data.Provider.Local;

internal sealed class LocalGameAnnotationsDataProvider :
    LocalAggRootChildDataProvider<BaseballTeamLoggerBaseballGameAnnotation>,
    IGameAnnotationDataProvider
{
    internal LocalGameAnnotationsDataProvider(IPermanentStore<BaseballTeamLoggerBaseballGameAnnotation> store, IChangesStore<BaseballTeamLoggerBaseballGameAnnotation> changeStore, IdFactory idFactory) :
        base(store, changeStore, idFactory) {}

    /// <summary>
    /// The interface's Local accessor resolves to this same instance.
    /// </summary>
    IGameAnnotationDataProvider IGameAnnotationDataProvider.Local => this;

    public async Task<IEnumerable<BaseballTeamLoggerBaseballGameAnnotation>> GetByGame(IEnumerable<string> gameIds, CancellationToken cancellation = new())
    {
        // Matches each annotation's Document.Id against the given ids. The query result is
        // awaited, then passed with DeleteById to Unique, and that second task is awaited too.
        return gameIds.IsEmpty()
            ? Enumerable.Empty<BaseballTeamLoggerBaseballGameAnnotation>()
            : await (await _store.QueryAsync(a => gameIds.Contains(a.Document.Id), cancellation)).Unique(DeleteById);
    }

    public Task<IEnumerable<BaseballTeamLoggerBaseballGameAnnotation>> GetById(IEnumerable<string> ids, CancellationToken cancellation = new())
    {
        return ids.IsEmpty()
            ? Task.FromResult(Enumerable.Empty<BaseballTeamLoggerBaseballGameAnnotation>())
            : _store.QueryAsync(a => ids.Contains(a.Id), cancellation);
    }

    public Task Delete(IEnumerable<BaseballTeamLoggerBaseballGameAnnotation> annotations) => DeleteById(annotations.Select(a => a.Id));

    public Task DeleteByGame(IEnumerable<string> gameIds, bool cleanChangesStore)
    {
        return DeleteByParent(
            parentIds: gameIds,
            cleanChangeStore: cleanChangesStore,
            getChildrenByParents: () => GetByGame(gameIds),
            selector: a => gameIds.Contains(a.Document.Id)
        );
    }
}
