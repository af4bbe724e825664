using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Pelberia.Client.Serialization;

public abstract class JsonCreationConverter<T>(ITypeResolver<T> typeResolver, JsonSerializerSettings settings) : JsonConverter
{
    private readonly JsonSerializer _innerSerializer = JsonSerializer.Create(settings);

    /// <summary>
    /// Determine if T is assignable from the provided object type
    /// </summary>
    /// <param name="objectType">The provided object type</param>
    /// <returns>True if objectType is inherited from <see cref="T"/></returns>
    public override bool CanConvert(Type objectType) =>
        typeof (T).IsAssignableFrom(objectType);

    /// <summary>
    /// Flag that converter can provide writing functionality
    /// </summary>
    public override bool CanWrite => true;
    public ITypeResolver<T> TypeResolver { get; } = typeResolver;
    public JsonSerializerSettings Settings { get; } = settings;

    public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
    {
        // Output wraps the value as {"$type": key, "$value": object}; ReadJson expects exactly
        // this shape.
        writer.WriteStartObject();
        writer.WritePropertyName("$type");
        writer.WriteValue(TypeResolver.TypeToKey((T)value!));
        writer.WritePropertyName("$value");
        // The inner serializer is built from separate settings so serializing the value does not
        // re-enter this converter through the outer serializer.
        _innerSerializer.Serialize(writer, value);
        writer.WriteEndObject();
    }

    public override object? ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
    {
        if (reader.TokenType == JsonToken.Null)
            return null;
        var jsonObject = JObject.Load(reader);
        var key = (string)jsonObject["$type"]!;
        var instance = TypeResolver.CreateInstance(key);
        // Populate fills the resolver-created instance, so CreateInstance must return a non-null
        // object for every stored key.
        serializer.Populate(jsonObject["$value"]!.CreateReader(), instance!);
        return instance;
    }
}
