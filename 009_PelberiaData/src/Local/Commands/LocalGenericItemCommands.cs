/*
 * Offline commands for generic items, writing directly to a local permanent store built once in
 * the constructor. Create and Update make the same Refresh call, so this class does not tell a new
 * item from an existing one. The single-id Delete wraps its id in a one-element collection and
 * shares the batch Remove.
 */
using Pelberia.Data.Commands;
using Pelberia.Data.OfflineSupport;
using LanvaLix.Editor;

namespace Pelberia.Data.Local.Commands;

public class LocalGenericItemCommands : IDataGenericItemsCommands
{
    private readonly IPermanentStore<GenericItem> _genericItemsStore;

    public LocalGenericItemCommands(IPermanentStoreFactory permanentStoreFactory)
    {
        _genericItemsStore = permanentStoreFactory.CreateGenericItemsStore();
    }

    public Task Create(GenericItem genericItem)
    {
        return _genericItemsStore.Refresh(genericItem);
    }

    public Task Create(IEnumerable<GenericItem> genericItems)
    {
        return _genericItemsStore.Refresh(genericItems);
    }

    public Task Update(GenericItem genericItem)
    {
        return _genericItemsStore.Refresh(genericItem);
    }

    public Task Update(IEnumerable<GenericItem> genericItems)
    {
        return _genericItemsStore.Refresh(genericItems);
    }

    public Task Delete(IEnumerable<string> genericItemIds)
    {
        return _genericItemsStore.Remove(genericItemIds);
    }

    public Task Delete(string genericItemId)
    {
        return _genericItemsStore.Remove([genericItemId]);
    }
}
