/*
 * Reads and writes entity ids by checking at run time whether the entity implements IDocument or
 * IDataEntity. IDocument is checked first, so a type that implements both is handled as a
 * document. Any other type throws NotImplementedException.
 */
using LanvaLix;
using System;

namespace Pelberia.Data.OfflineSupport;

public class IdSelector
{
    public string GetIdFromEntity<T>(T entity)
    {
        return entity switch
        {
            IDocument document => document.Id,
            IDataEntity dataEntity => dataEntity.Id,
            _ => throw new NotImplementedException($"Entity type ${entity.GetType()} is not recognized")
        };
    }

    public void SetIdOfEntity<T>(T entity, string id)
    {
        switch (entity)
        {
            case IDocument document:
                document.Id = id;

                return;
            // The id of an IDataEntity can only be read, so setting one throws, just as an
            // unrecognized type does.
            case IDataEntity:
                throw new NotImplementedException($"Entity type ${entity.GetType()} is IDataEntity which ID is read-only");
            default:
                throw new NotImplementedException($"Entity type ${entity.GetType()} is not recognized");
        }
    }
}
