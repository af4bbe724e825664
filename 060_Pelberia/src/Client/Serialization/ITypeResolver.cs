/*
 * Maps instances of T to string keys and creates instances back from those keys.
 */
namespace Pelberia.Client.Serialization;

public interface ITypeResolver<T>
{
    string TypeToKey(T value);
    T CreateInstance(string key);
}
