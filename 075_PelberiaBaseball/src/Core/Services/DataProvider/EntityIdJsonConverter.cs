/*
 * Reads an EntityId from a JSON object's string "Id" and unsigned "Iid" properties. Writing is not
 * supported and throws.
 */
#nullable enable
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Pelberia.Baseball.Model;

namespace Pelberia.Baseball.Core.Services.DataProvider;

public sealed class EntityIdJsonConverter : JsonConverter
{
    public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
        => throw new NotImplementedException();

    public override object ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
    {
        var jo = JObject.Load(reader);
        var id = (string)jo["Id"]!;
        var iid = (uint)jo["Iid"]!;
        // A null or empty Id gives EntityId.Empty, and the Iid that was read is dropped.
        return string.IsNullOrEmpty(id) ? EntityId.Empty : new EntityId(id, iid);
    }

    public override bool CanConvert(Type objectType)
        => objectType == typeof(EntityId);
}
