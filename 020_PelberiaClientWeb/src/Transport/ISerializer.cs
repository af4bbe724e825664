/*
 * Converts typed values to strings and back through generic methods.
 */
namespace Pelberia.Client.Web.Transport
{
    public interface ISerializer
    {
        string Serialize<T>(T data);

        T Deserialize<T>(string serializedData);
    }
}
