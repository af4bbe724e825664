/*
 * Resolves objects of type T to and from string keys, where a key is a type's full name.
 * CreateInstance searches the supplied assemblies for that name, and TypeToKey produces the name.
 */
using System.Reflection;
using Pelberia.Client.Serialization;

namespace Pelberia.Client.Controls.TextOverlay.Serialization.Persistence;

public class DefaultTypeResolver<T> : ITypeResolver<T>
{
    private readonly Dictionary<Type, string> _typeKeys = new();

    public DefaultTypeResolver(IEnumerable<Assembly> typeHolders)
    {
        TypeHolders = typeHolders;
    }

    public IEnumerable<Assembly> TypeHolders { get; }

    public T? CreateInstance(string key)
    {
        // Assemblies are searched in enumeration order, and the first one that defines the key
        // wins. The created type needs a parameterless constructor.
        foreach (var typeHolder in TypeHolders)
        {
            var type = typeHolder.GetType(key);
            if (type != null)
            {
                return (T?)Activator.CreateInstance(type);
            }
        }

        throw new InvalidOperationException($"Unable to find type {key}");
    }

    public string TypeToKey(T value)
    {
        var valueType = value.GetType();
        // Full names are cached per runtime type, so each type is looked up once.
        if (!_typeKeys.TryGetValue(valueType, out var result))
        {
            result = _typeKeys[valueType] = valueType.FullName;
        }

        return result;
    }
}
