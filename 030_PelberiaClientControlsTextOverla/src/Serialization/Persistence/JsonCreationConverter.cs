/*
 * Wraps each value assignable to T in a JSON object where "$type" holds the resolver's key and
 * "$value" holds the object serialized with the stored settings. Reading walks that same shape
 * token by token, asks the resolver for a new instance from the key, and then fills it from the
 * "$value" object.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace Pelberia.Client.Controls.TextOverlay.Serialization.Persistence
{
    public abstract class JsonCreationConverter<T> : JsonConverter
    {
        public JsonCreationConverter(ITypeResolver<T> typeResolver, JsonSerializerSettings settings)
        {
            TypeResolver = typeResolver;
            Settings = settings;
        }

        public override bool CanConvert(Type objectType)
        {
            return typeof(T).IsAssignableFrom(objectType);
        }

        public override bool CanWrite
        {
            get
            {
                return true;
            }
        }

        public ITypeResolver<T> TypeResolver { get; }

        public JsonSerializerSettings Settings { get; }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteStartObject();
            writer.WritePropertyName("$type");
            // This key is what ReadJson later passes to CreateInstance to recreate the type.
            writer.WriteValue(TypeResolver.TypeToKey((T)value));
            writer.WritePropertyName("$value");
            // The value is serialized with Settings rather than the calling serializer, then
            // written raw as the nested value.
            string json = JsonConvert.SerializeObject(value, Settings);
            writer.WriteRawValue(json);
            writer.WriteEndObject();
        }

        public override object? ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
        {
            //{
            reader.Read();

            //    "$type": "Synergy.Client.Controls.TextOverlay.ViewModels.ArrowViewModel",
            string typeProperty = reader.ReadAsString()!;
            // Moves onto the "$value" property name, so these fixed steps need "$type" to appear
            // first.
            reader.Read();

            //    "$value":
            reader.Read();

            //      {
            //      }
            JObject values = JObject.Load(reader);

            T result = TypeResolver.CreateInstance(typeProperty);

            // The instance is filled through the calling serializer, not through Settings.
            serializer.Populate(values.CreateReader(), result!);

            //}
            reader.Read();

            return result;
        }
    }
}
