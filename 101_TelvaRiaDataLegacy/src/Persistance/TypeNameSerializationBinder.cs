/*
 * Maps a fixed set of filter and expression state types to short names when Json.NET writes or
 * reads type information, and leaves every other type to the default binder. Both directions scan
 * the same name–type list, so each name and each type should appear only once.
 */
using Newtonsoft.Json.Serialization;
using TelvaRia.Model.DataFilters.Persistance.Tags;

namespace TelvaRia.Data.Legacy.Persistance;

public class TypeNameSerializationBinder : DefaultSerializationBinder
{
    List<(string name, Type type)> _mapping;

    public TypeNameSerializationBinder()
    {
        // The name written for PelberiaTagDataFilterState differs from the type's own name, so
        // JSON holding that name still binds to this type.
        _mapping =
        [
            ("ConstantExpressionState", typeof(ConstantExpressionState)),
            ("BinaryExpressionState", typeof(BinaryExpressionState)),
            ("SynergyTagDataFilterState", typeof(PelberiaTagDataFilterState)),
            ("CustomerTagState", typeof(CustomerTagState)),
        ];
    }

    public override void BindToName(Type serializedType, out string? assemblyName, out string? typeName)
    {
        string? mappedName = GetNameForType(serializedType);

        if (mappedName is not null)
        {
            // A null assembly name leaves only the short mapped name in the written type
            // information.
            assemblyName = null;
            typeName = mappedName;
            return;
        }

        base.BindToName(serializedType, out assemblyName, out typeName);
    }

    public override Type BindToType(string? assemblyName, string typeName)
    {
        Type? mappedType = GetTypeForName(typeName);

        if (mappedType != null)
        {
            return mappedType;
        }

        return base.BindToType(assemblyName, typeName);
    }

    string? GetNameForType(Type type)
    {
        (string name, Type type) mapItem = _mapping.FirstOrDefault(i => i.type == type);
        // A type with no entry comes back as the default tuple with both members null, which this
        // comparison catches.
        if (mapItem != default)
        {
            return mapItem.name;
        }

        return null;
    }

    Type? GetTypeForName(string name)
    {
        (string name, Type type) mapItem = _mapping.FirstOrDefault(i => i.name == name);
        if (mapItem != default)
        {
            return mapItem.type;
        }

        return null;
    }
}
