/*
 * Holds the guard the command decorators share: an entity with a pending Add change and no Delete
 * change in its changes store makes the call throw AddBeforeUpdateException naming the entity
 * type.
 */
using Pelberia.Data.OfflineSupport;

namespace Pelberia.Client.Data.Composition.WebCommandsDecorators;

internal class BaseWebCommandsDecorator
{
    protected static async Task ThrowIfHasAddChange<T>(IChangesStore<T> changesStore, string entityId)
    {
        var changes = (await changesStore.GetByEntityId(entityId)).ToList();
        if (changes.Any(c => c.Type == ChangeType.Add) && changes.All(c => c.Type != ChangeType.Delete))
            throw new AddBeforeUpdateException(typeof(T));
    }
}

public class AddBeforeUpdateException(Type entityType) : Exception
{
    public Type EntityType { get; } = entityType;
}
