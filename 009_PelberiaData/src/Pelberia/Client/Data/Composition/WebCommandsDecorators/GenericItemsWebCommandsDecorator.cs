/*
 * Wraps generic item commands so that single and batch updates first check the generic item
 * changes store. They throw when an item has a pending Add without a Delete, while create and
 * delete pass through. The batch update checks each item in turn and stops at the first that
 * fails, so the wrapped command is never called for that batch.
 */
using Pelberia.Data.Commands;
using Pelberia.Data.OfflineSupport;
using LanvaLix.Editor;

namespace Pelberia.Client.Data.Composition.WebCommandsDecorators;

internal class GenericItemsWebCommandsDecorator(
    IDataGenericItemsCommands decoratedCommands,
    IChangesStoreFactory changesStoreFactory)
    : BaseWebCommandsDecorator, IDataGenericItemsCommands
{
    private readonly IDataGenericItemsCommands _decoratedCommands = decoratedCommands;
    private readonly IChangesStore<GenericItem> _genericItemChangesStore = changesStoreFactory.CreateGenericItemChangesStore();

    public Task Create(GenericItem genericItem) => _decoratedCommands.Create(genericItem);

    public Task Create(IEnumerable<GenericItem> genericItems) => _decoratedCommands.Create(genericItems);

    public async Task Update(GenericItem genericItem)
    {
        await ThrowIfHasAddChange(_genericItemChangesStore, genericItem.Id);
        await _decoratedCommands.Update(genericItem);
    }

    public async Task Update(IEnumerable<GenericItem> genericItems)
    {
        foreach (var c in genericItems)
        {
            await ThrowIfHasAddChange(_genericItemChangesStore, c.Id);
        }
        await _decoratedCommands.Update(genericItems);
    }

    public Task Delete(IEnumerable<string> genericItemIds) => _decoratedCommands.Delete(genericItemIds);

    public Task Delete(string genericItemId) => _decoratedCommands.Delete(genericItemId);
}
