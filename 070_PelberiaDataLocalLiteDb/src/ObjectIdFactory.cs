/*
 * Supplies string ids made from new LiteDB ObjectIds in their ToString form.
 */
using LiteDB;
using Pelberia.Data.OfflineSupport;

namespace Pelberia.Data.Local.LiteDb
{
    public class ObjectIdFactory : IdFactory
    {
        public string CreateId()
        {
            ObjectId objectId = ObjectId.NewObjectId();
            return objectId.ToString();
        }
    }
}
