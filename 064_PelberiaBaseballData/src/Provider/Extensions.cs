/*
 * Extension helpers on the offline context check whether aggregate roots already exist offline and
 * mark roots of one type as ready for sync.
 */
using Pelberia.Baseball.Model;

namespace Pelberia.Baseball.Data.Provider;

public static partial class Extensions
{
    /// <summary>
    /// All returns true for an empty sequence, so no ids counts as fully synced; it stops at the
    /// first missing root.
    /// </summary>
    internal static bool AllSyncedToOffline(this IOfflineSupportDataProviderContext context, IEnumerable<(string id, AggregateRootType type)> aggRoots)
        => aggRoots.All(x => context.AggregateRootExists(x.id, x.type));
    
    public static bool AllGamesSyncedToOffline(this IOfflineSupportDataProviderContext context, IEnumerable<string> gameIds)
        => gameIds.All(x => context.AggregateRootExists(x, AggregateRootType.Game));

    public static bool AllSessionsSyncedToOffline(this IOfflineSupportDataProviderContext context, IEnumerable<string> sessionIds)
        => sessionIds.All(x => context.AggregateRootExists(x, AggregateRootType.PracticeSession));
    
    /// <summary>
    /// Wraps the single type and its ids in a one-entry dictionary for the context's dictionary
    /// overload.
    /// </summary>
    internal static Task MarkAsReadyForSync(this IOfflineSupportDataProviderContext context,AggregateRootType rootType, IEnumerable<string> rootIds) 
        => context.MarkAsReadyForSync(new Dictionary<AggregateRootType, IEnumerable<string>> { { rootType, rootIds } });
}
