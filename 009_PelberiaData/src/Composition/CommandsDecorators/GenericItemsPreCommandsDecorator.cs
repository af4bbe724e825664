/*
 * Runs a visitor on each generic item before it is created, then delegates; updates and deletions
 * pass through unchanged. For a batch, every item is visited before the inner Create is called. A
 * visitor exception on any item therefore stops the whole batch before anything is passed on.
 */
using Pelberia.Data.Commands;
using Pelberia.Data.Composition.Decorators;
using LanvaLix.Editor;

namespace Pelberia.Data.Composition.CommandsDecorators;

internal class GenericItemsPreCommandsDecorator : IDataGenericItemsCommands
{
    private IDataGenericItemsCommands _decoratedCommands;
    private readonly IArgumentVisitor<GenericItem> _genericItemCreateVisitor;

    public GenericItemsPreCommandsDecorator(IDataGenericItemsCommands decoratedCommands, IArgumentVisitor<GenericItem> genericItemCreateVisitor)
    {
        _decoratedCommands = decoratedCommands;
        _genericItemCreateVisitor = genericItemCreateVisitor;
    }

    /// <summary>
    /// This method is not async, so a visitor exception escapes synchronously rather than as a
    /// faulted Task.
    /// </summary>
    public Task Create(GenericItem genericItem)
    {
        _genericItemCreateVisitor.Visit(genericItem);

        return _decoratedCommands.Create(genericItem);
    }

    public Task Create(IEnumerable<GenericItem> genericItems)
    {
        foreach (var genericItem in genericItems)
        {
            _genericItemCreateVisitor.Visit(genericItem);
        }

        return  _decoratedCommands.Create(genericItems);
    }

    public Task Update(GenericItem genericItem)
    {
        return _decoratedCommands.Update(genericItem);
    }

    public Task Update(IEnumerable<GenericItem> genericItems)
    {
        return _decoratedCommands.Update(genericItems);
    }

    /// <summary>
    /// The call is awaited here, so even a synchronous throw from the inner Delete comes back as a
    /// faulted Task.
    /// </summary>
    public async Task Delete(IEnumerable<string> genericItemIds)
    {
        await _decoratedCommands.Delete(genericItemIds);
    }

    public Task Delete(string genericItemId)
    {
        return _decoratedCommands.Delete(genericItemId);
    }
}
