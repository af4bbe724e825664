/*
 * Resolves type keys to concrete types found in the given assemblies. At construction it indexes
 * every non-abstract type that carries a TypeKeyAttribute, keyed by that attribute's TypeKey.
 * Creating an instance looks the key up there. Getting a key reads the attribute from the value's
 * runtime type.
 */
using Pelberia.Editor.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Pelberia.Editor.Services.Content.Export;

public class TypeByTypeKeyResolver : ITypeResolver
{
  private readonly Dictionary<string, Type> _types = new Dictionary<string, Type>();

  public TypeByTypeKeyResolver(IEnumerable<Assembly> typeHolders)
  {
    // ToDictionary throws if two types in the assemblies share a TypeKey.
    _types = typeHolders.SelectMany(SelectTypes).ToDictionary(e => e.Key, e => e.Value);
  }

  static IEnumerable<KeyValuePair<string, Type>> SelectTypes(Assembly assembly)
  {
    return assembly.GetTypes()
          .Where(t => !t.IsAbstract)
          .Select(t => new KeyValuePair<string, Type>(t.GetCustomAttribute<TypeKeyAttribute>()?.TypeKey, t))
          .Where(v => v.Key != null);
  }

  public object CreateInstance(string key)
  {
    if (_types.TryGetValue(key, out var type))
    {
      return Activator.CreateInstance(type);
    }

    // Falls back to matching the short or full name, searched only among types that have a
    // TypeKeyAttribute.
    var tmp = _types.Values.FirstOrDefault(vt => vt.Name == key || vt.FullName == key);
    if (tmp != null)
    {
      // Activator.CreateInstance needs a public parameterless constructor on the found type.
      return Activator.CreateInstance(tmp);
    }

    throw new InvalidOperationException("Unable to find type " + key);
  }

  public string TypeToKey(object value)
  {
    var key = value.GetType().GetCustomAttribute<TypeKeyAttribute>()?.TypeKey;

    if (key == null)
    {
      throw new InvalidOperationException($"Unable to find TypeKeyAttribute for {value.GetType()}");
    }

    return key;
  }
}
