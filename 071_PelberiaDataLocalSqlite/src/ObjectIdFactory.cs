/*
 * Supplies document ids as the text form of newly generated BSON ObjectIds.
 */
using MongoDB.Bson;
using Pelberia.Data.OfflineSupport;

namespace Pelberia.Data.Local.Sqlite;

public class ObjectIdFactory : IdFactory
{
    public string CreateId()
    {
        return ObjectId.GenerateNewId().ToString();
    }
}
