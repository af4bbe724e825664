// Stand-in for Newtonsoft.Json-for-Unity.Converters (jilleJr, namespace Newtonsoft.Json.UnityConverters): once the
// engine loads it puts JSON converters for Unity's value types into JsonConvert.DefaultSettings, so a Vector3,
// Quaternion, Bounds… (plain or nullable) is written as its fields ({"x":..,"y":..,"z":..}) instead of looping through its computed
// properties (normalized, eulerAngles…). Only the types the XR app's data holds.
using System;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Newtonsoft.Json.UnityConverters
{
    public static class UnityConverterInitializer
    {
        /// <summary>
        /// A module initializer registers these converters when this assembly loads, unlike the
        /// package, which registers them through Unity's RuntimeInitializeOnLoadMethod. Each call
        /// to the DefaultSettings factory then adds the converters on top of whatever settings the
        /// earlier factory returned.
        /// </summary>
        [ModuleInitializer]
        internal static void Init()
        {
            var previous = JsonConvert.DefaultSettings;
            JsonConvert.DefaultSettings = () =>
            {
                var settings = previous?.Invoke() ?? new JsonSerializerSettings();
                settings.Converters.Add(new FieldsConverter<Vector2>("x", "y"));
                settings.Converters.Add(new FieldsConverter<Vector3>("x", "y", "z"));
                settings.Converters.Add(new FieldsConverter<Vector4>("x", "y", "z", "w"));
                settings.Converters.Add(new FieldsConverter<Quaternion>("x", "y", "z", "w"));
                settings.Converters.Add(new FieldsConverter<Vector2Int>("x", "y"));
                settings.Converters.Add(new FieldsConverter<Vector3Int>("x", "y", "z"));
                settings.Converters.Add(new FieldsConverter<Rect>("x", "y", "width", "height"));
                settings.Converters.Add(new BoundsConverter());
                return settings;
            };
        }
    }

    /// <summary>A struct (or a nullable one) written and read as the named fields or properties, each a number.</summary>
    public class FieldsConverter<T> : JsonConverter where T : struct
    {
        private readonly string[] _names;

        public FieldsConverter(params string[] names) { _names = names; }

        public override bool CanConvert(Type objectType) => objectType == typeof(T) || objectType == typeof(T?);

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null) { writer.WriteNull(); return; }
            writer.WriteStartObject();
            foreach (var name in _names)
            {
                writer.WritePropertyName(name);
                writer.WriteValue(Get((T)value, name));
            }
            writer.WriteEndObject();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null) return objectType == typeof(T) ? existingValue ?? default(T) : null;
            var obj = JObject.Load(reader);
            object boxed = existingValue is T existing ? existing : default(T);
            foreach (var name in _names)
            {
                var token = obj[name];
                if (token != null) Set(boxed, name, token);
            }
            return boxed;
        }

        private static object Get(T value, string name)
        {
            var type = typeof(T);
            var field = type.GetField(name);
            if (field != null) return field.GetValue(value);
            return type.GetProperty(name).GetValue(value);
        }

        private static void Set(object boxed, string name, JToken token)
        {
            var type = typeof(T);
            var field = type.GetField(name);
            if (field != null) { field.SetValue(boxed, token.ToObject(field.FieldType)); return; }
            var property = type.GetProperty(name);
            property.SetValue(boxed, token.ToObject(property.PropertyType));
        }
    }

    /// <summary>Bounds (or nullable ones) as their centre and size.</summary>
    public class BoundsConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType) => objectType == typeof(Bounds) || objectType == typeof(Bounds?);

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null) { writer.WriteNull(); return; }
            var bounds = (Bounds)value;
            writer.WriteStartObject();
            writer.WritePropertyName("center");
            serializer.Serialize(writer, bounds.center);
            writer.WritePropertyName("size");
            serializer.Serialize(writer, bounds.size);
            writer.WriteEndObject();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null) return objectType == typeof(Bounds) ? existingValue ?? default(Bounds) : null;
            var obj = JObject.Load(reader);
            return new Bounds(obj["center"]?.ToObject<Vector3>(serializer) ?? Vector3.zero, obj["size"]?.ToObject<Vector3>(serializer) ?? Vector3.zero);
        }
    }
}
