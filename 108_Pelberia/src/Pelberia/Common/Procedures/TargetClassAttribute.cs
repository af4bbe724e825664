/*
 * Attribute tying an enum member to a Type, plus a helper that reads those attributes back into a
 * dictionary from enum value to target type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Pelberia.Common.Procedures
{
public class TargetClassAttribute : Attribute
{
    public Type Type { get; }

    public TargetClassAttribute(Type type)
    {
        Type = type;
    }

    public static Dictionary<T1, Type> GetMapping<T1>()
    {
        // Each member name is resolved to its static field, because the attribute sits on the
        // field, not on the value.
        var staticFields = Enum.GetNames(typeof(T1))
            .Select(typeName => typeof(T1).GetField(typeName));

        var result = new Dictionary<T1, Type>();
        foreach (var fieldInfo in staticFields)
        {
            var enumValue = (T1)fieldInfo.GetRawConstantValue();
            var attribute = fieldInfo.GetCustomAttribute<TargetClassAttribute>();
            if (attribute != null)
            {
                result.Add(enumValue, attribute.Type);
            }
            else
            {
                // Members without the attribute are only warned about and left out of the result,
                // so lookups for them miss.
                Debug.LogWarning($"[{nameof(TargetClassAttribute)}] Missing target class for enum value: {enumValue}");
            }
        }

        return result;
    }
}
}
