/*
 * Base JSON converter for T that wraps each value in an object holding a "$type" key and a
 * "$value" payload. The key comes from the ITypeResolver. On reading, the resolver creates the
 * instance and the serializer fills it from the payload.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace Pelberia.Editor.Services.Content.Export;

public abstract class JsonCreationConverter<T> : JsonConverter
{
  public JsonCreationConverter(ITypeResolver typeResolver, JsonSerializerSettings settings)
  {
    TypeResolver = typeResolver;
    Settings = settings;
  }

  public override bool CanConvert(Type objectType)
  {
    return typeof(T).IsAssignableFrom(objectType);
  }

  public override bool CanWrite => true;

  public ITypeResolver TypeResolver { get; }
  public JsonSerializerSettings Settings { get; }

  public override void WriteJson(JsonWriter writer, Object value, JsonSerializer serializer)
  {
    writer.WriteStartObject();
    writer.WritePropertyName("$type");
    writer.WriteValue(TypeResolver.TypeToKey((T)value));
    writer.WritePropertyName("$value");
    // The payload is serialized separately with Settings rather than with the outer serializer,
    // then written raw.
    string serializedProduct = JsonConvert.SerializeObject(value, Settings);
    writer.WriteRawValue(serializedProduct);
    writer.WriteEndObject();
  }

  /// <summary>
  /// Expects "$type" to come before "$value": the reads step to the type name, read its string,
  /// step past the "$value" name to the payload, and finally past the closing brace.
  /// </summary>
  public override Object ReadJson(JsonReader reader, Type objectType, Object existingValue, JsonSerializer serializer)
  {
    reader.Read();
    var resTypeStr = reader.ReadAsString();
    reader.Read();
    reader.Read();
    var jObject = JObject.Load(reader);
    T resource = (T)TypeResolver.CreateInstance(resTypeStr);
    serializer.Populate(jObject.CreateReader(), resource);
    reader.Read();
    return resource;
  }
}
