/*
 * Reads enum values from JSON numbers. Any number that is not a defined member is replaced by the
 * first value Enum.GetValues returns, or by 0 for an enum with no members. Writing is not
 * supported.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;

namespace Pelberia.Baseball.Core.Services.DataProvider;

public sealed class EnumSafeConverter : JsonConverter
{
    /// <summary>
    /// Holds each enum type's defined values as ints, filled on the first read of that type.
    /// </summary>
    private static Dictionary<Type, int[]> _enumValues = new Dictionary<Type, int[]>();

    public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
        => throw new NotImplementedException();

    public override object ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
    {
        int value = Convert.ToInt32(reader.Value);

        if (!_enumValues.TryGetValue(objectType, out var array))
        {
            array = Enum.GetValues(objectType).Cast<int>().ToArray();
            _enumValues[objectType] = array;
        }

        if (array.Contains(value))
            return value;

        // For an enum with values 1, 2 and 5, an input of 3 returns 1.
        return array.Any() ? array.First() : 0;
    }

    public override bool CanConvert(Type objectType)
        => objectType.GetTypeInfo().IsEnum;
}
