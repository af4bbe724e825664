/*
 * Contract for types that carry a Mongo document id as a string.
 */
namespace LanvaLix
{
    public interface IMongoId
    {
        string MongoId { get; set; }
    }
}
