/*
 * Maps each T value to a string key and creates new instances back from such keys.
 */
namespace Pelberia.Client.Controls.TextOverlay.Serialization.Persistence
{
    public interface ITypeResolver<T>
    {
        string TypeToKey(T value);

        T CreateInstance(string key);
    }
}
