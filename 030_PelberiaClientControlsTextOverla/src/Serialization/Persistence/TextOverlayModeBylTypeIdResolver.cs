using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Pelberia.Client.Controls.Skia.ViewModels.Serialization;
using Pelberia.Client.Serialization;
using Pelberia.Client.Skia.Shapes.Interfaces;

namespace Pelberia.Client.Controls.TextOverlay.Serialization.Persistence;

/// <summary>
/// Maps TextOverlayTypeIdAttribute ids to concrete types, in both directions.
/// </summary>
public class TextOverlayModeBylTypeIdResolver<T> : ITypeResolver<T> where T : IShapeConfiguration
{
    private readonly Dictionary<string, Type> _types;
    private readonly Dictionary<Type, string> _typeKeys;

    public TextOverlayModeBylTypeIdResolver(IEnumerable<Assembly> typeHolders)
    {
        // ToDictionary throws when two types share an id, so ids must be unique across the scanned
        // assemblies.
        _types = typeHolders.SelectMany(SelectTypes)
                            .ToDictionary(e => e.Key, e => e.Value);

        // Also throws when one type appears twice, for example if the same assembly is passed
        // twice.
        _typeKeys = _types.ToDictionary(e => e.Value, e => e.Key);
    }

    public T CreateInstance(string key)
    {
        if (_types.TryGetValue(key, out var type))
        {
            // Needs a public parameterless constructor, or CreateInstance throws.
            return (T)Activator.CreateInstance(type);
        }

        // Falls back to the short or full type name, so data written with type names instead of
        // ids still loads.
        var vt = _types.Values.FirstOrDefault(vt => vt.Name == key || vt.FullName == key);
        if (vt != null)
        {
            return (T)Activator.CreateInstance(vt);
        }

        throw new InvalidOperationException("Unable to find type " + key);
    }

    public string TypeToKey(T value)
    {
        if (_typeKeys.TryGetValue(value.GetType(), out var key))
        {
            return key;
        }

        throw new InvalidOperationException($"Unable to find TextOverlayTypeIdAttribute for {value.GetType()}");
    }

    private static IEnumerable<KeyValuePair<string, Type>> SelectTypes(Assembly assembly)
    {
        // GetTypes throws when some types in an assembly cannot be loaded. Only an id declared on
        // the type itself counts: a subclass without its own id is not one of the known types (all
        // parts build into one assembly, which holds subclasses from other parts too).
        return assembly.GetTypes()
                       .Select(t => new KeyValuePair<string, Type>(t.GetCustomAttribute<TextOverlayTypeIdAttribute>(inherit: false)
                                                                    ?.ModelTypeId,
                                                                   t))
                       .Where(v => v.Key != null);
    }
}
