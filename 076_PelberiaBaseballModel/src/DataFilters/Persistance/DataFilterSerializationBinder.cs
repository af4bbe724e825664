/*
 * Restricts which CLR types Json.NET may create while reading saved filter state. BindToType first
 * maps two older type names to PlayerSeasonId. It then resolves the name, rejects types that fail
 * IsPermittedType, and swaps one dictionary shape for the one DataFilterSelectionState uses.
 */
using Pelberia.Baseball.Model.Persistance;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Model.DataFilters.Persistance;

public class DataFilterSerializationBinder : DefaultSerializationBinder
{
    /// <summary>
    /// This assembly defines the model types that may be bound regardless of namespace.
    /// </summary>
    private static readonly Assembly ModelAssembly = typeof(DataFilterSelectionState).Assembly;
    public override Type BindToType(string assemblyName, string typeName)
    {
        if (typeName.Equals("Pelberia.Baseball.Model.DataFilters.Persistance.PlayerSeasonSelectionState") ||
            typeName.Equals("Pelberia.Baseball.Model.DataFilters.PlayerSeasonId"))
        {
            return typeof(PlayerSeasonId);
        }

        // The assemblyName argument is ignored, and resolution uses the type name alone. A name
        // that does not resolve passes through as null without the permission check.
        var type = Type.GetType(typeName)!;

        if (type != null && !IsPermittedType(type))
        {
            throw new JsonSerializationException($"Type '{typeName}' is not permitted in data filter state.");
        }

        // This swap runs after the permission check, so the original dictionary type must itself
        // pass IsPermittedType.
        if (type == typeof(Dictionary<PitchType, RangeData<int>[]>))
        {
            type = typeof(Dictionary<FilterPitchTypeOptions, RangeData<double>[]>);
        }

        return type;
    }

    /// <summary>
    /// Arrays and other element types are checked through their element type. Generics need a
    /// permitted definition and every type argument permitted recursively. For example, int?[]
    /// reduces to Nullable&lt;int&gt;, whose definition and argument are both allowed. An enum from
    /// any assembly passes.
    /// </summary>
    private static bool IsPermittedType(Type type)
    {
        if (type.HasElementType)
        {
            return IsPermittedType(type.GetElementType()!);
        }

        if (type.IsGenericType)
        {
            var definition = type.GetGenericTypeDefinition();
            var definitionPermitted = definition.Assembly == ModelAssembly ||
                                      definition.Namespace == "System.Collections.Generic" ||
                                      definition == typeof(Nullable<>);
            return definitionPermitted && type.GetGenericArguments().All(IsPermittedType);
        }

        return type.Assembly == ModelAssembly ||
               type.IsPrimitive ||
               type.IsEnum ||
               type == typeof(string) ||
               type == typeof(decimal) ||
               type == typeof(DateTime) ||
               type == typeof(DateTimeOffset) ||
               type == typeof(TimeSpan) ||
               type == typeof(Guid);
    }
}
