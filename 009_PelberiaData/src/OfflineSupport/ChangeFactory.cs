/*
 * Builds Change<T> journal records for offline changes. Each record gets a new journal id from the
 * IdFactory. The changed entity's id comes from the entity through IdSelector, or is passed in
 * directly for deletes. A missing entity id only logs a warning, and the record is still built.
 */
using Serilog;
using System;

namespace Pelberia.Data.OfflineSupport;

public class ChangeFactory<T>
{
    private readonly IdFactory _idFactory;
    private readonly IdSelector _idSelector;

    public ChangeFactory(
        IdFactory idFactory,
        IdSelector idSelector
    )
    {
        _idFactory = idFactory;
        _idSelector = idSelector;
    }

    /// <summary>
    /// The entity object itself is kept on the record together with the requested change type.
    /// </summary>
    public Change<T> Create(T entity, ChangeType type)
    {
        var journalId = _idFactory.CreateId();
        var entityId = _idSelector.GetIdFromEntity(entity);


        AssertAndLogEntityId(entityId, type);

        return new Change<T>
        {
            ChangedEntityId = entityId,
            Entity = entity,
            JournalId = journalId,
            Type = type
        };
    }

    public Change<T> Delete(T entity)
    {
        var entityId = _idSelector.GetIdFromEntity(entity);
        return Delete(entityId);
    }

    /// <summary>
    /// Delete records carry only the entity id and leave Entity at its default, so consumers of
    /// delete changes must not rely on Entity.
    /// </summary>
    public Change<T> Delete(string entityId)
    {
        AssertAndLogEntityId(entityId, ChangeType.Delete);

        var journalId = _idFactory.CreateId();
        return new Change<T>
        {
            ChangedEntityId = entityId,
            JournalId = journalId,
            Type = ChangeType.Delete
        };
    }

    /// <summary>
    /// Null or empty ids are logged with the change type and T's name, and nothing is thrown.
    /// </summary>
    private static void AssertAndLogEntityId(string entityId, ChangeType changeType)
    {
        if (!string.IsNullOrEmpty(entityId))
        {
            return;
        }

        Logger.Warning(
            "Registering offline {ChangeType} change without entity id for {EntityType}",
            changeType,
            typeof(T).Name
        );
    }
}
