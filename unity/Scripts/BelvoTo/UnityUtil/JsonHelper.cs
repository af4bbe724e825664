/*
 * Wraps Newtonsoft.Json with one set of defaults. ToJson builds fresh settings with both Unity
 * converters on every call, and the generic FromJson reads with the same converters. The
 * non-generic FromJson passes the caller's settings through unchanged, so the converters apply
 * there only if the caller adds them.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace BelvoTo.UnityUtil
{
    /// <summary>
    /// Newtonsoft JSON with the app's defaults: nulls left out and no type names unless asked for, and Unity
    /// colours and vectors written as their channels and axes.
    /// </summary>
    public static class JsonHelper
    {
        public static string ToJson<T>(T value, bool indented = false, TypeNameHandling typeNameHandling = TypeNameHandling.None,
            NullValueHandling nullValueHandling = NullValueHandling.Ignore)
        {
            var settings = new JsonSerializerSettings
            {
                TypeNameHandling = typeNameHandling,
                NullValueHandling = nullValueHandling,
                Converters = { new ColorConverter(), new Vector3Converter() },
            };
            // typeof(T) is given as the root type, so with TypeNameHandling.Auto a $type is
            // written when the value's runtime type differs from T.
            return JsonConvert.SerializeObject(value, typeof(T), indented ? Formatting.Indented : Formatting.None, settings);
        }

        public static T FromJson<T>(string json)
        {
            // Type names in the JSON are not read, since TypeNameHandling stays at its default of
            // None.
            return JsonConvert.DeserializeObject<T>(json, new JsonSerializerSettings { Converters = { new ColorConverter(), new Vector3Converter() } });
        }

        public static object FromJson(string json, Type type, JsonSerializerSettings settings)
        {
            return JsonConvert.DeserializeObject(json, type, settings);
        }

        /// <summary>A Unity Color (or a nullable one) as {"r":..,"g":..,"b":..,"a":..}; its computed properties are not written.</summary>
        public class ColorConverter : JsonConverter
        {
            /// <summary>
            /// Color? also reaches this converter, so a null nullable colour is written as JSON
            /// null.
            /// </summary>
            public override bool CanConvert(Type objectType) => objectType == typeof(Color) || objectType == typeof(Color?);

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                if (value == null)
                {
                    writer.WriteNull();
                    return;
                }
                // A boxed non-null Color? is a boxed Color, so both unbox the same way.
                var color = (Color)value;
                writer.WriteStartObject();
                writer.WritePropertyName("r");
                writer.WriteValue(color.r);
                writer.WritePropertyName("g");
                writer.WriteValue(color.g);
                writer.WritePropertyName("b");
                writer.WriteValue(color.b);
                writer.WritePropertyName("a");
                writer.WriteValue(color.a);
                writer.WriteEndObject();
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                // A JSON null gives null for Color?; for Color it gives the existing value or
                // default(Color), all four channels 0.
                if (reader.TokenType == JsonToken.Null) return objectType == typeof(Color) ? existingValue ?? default(Color) : null;
                JObject channels = JObject.Load(reader);
                // Missing channels fall back to 0 for r, g and b and to 1 for alpha, so {"r":1}
                // reads as opaque red.
                return new Color(
                    channels.Value<float?>("r") ?? 0f,
                    channels.Value<float?>("g") ?? 0f,
                    channels.Value<float?>("b") ?? 0f,
                    channels.Value<float?>("a") ?? 1f);
            }
        }

        /// <summary>A Unity Vector3 (or a Vector3? that has one) as {"x":..,"y":..,"z":..}; its computed properties (normalized, magnitude) are not written.</summary>
        public class Vector3Converter : JsonConverter
        {
            public override bool CanConvert(Type objectType) => objectType == typeof(Vector3) || objectType == typeof(Vector3?);

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                var vector = (Vector3)value;
                writer.WriteStartObject();
                writer.WritePropertyName("x");
                writer.WriteValue(vector.x);
                writer.WritePropertyName("y");
                writer.WriteValue(vector.y);
                writer.WritePropertyName("z");
                writer.WriteValue(vector.z);
                writer.WriteEndObject();
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                // A JSON null gives null for Vector3?; for Vector3 it gives the existing value or
                // Vector3.zero.
                if (reader.TokenType == JsonToken.Null) return objectType == typeof(Vector3?) ? null : existingValue ?? Vector3.zero;
                JObject axes = JObject.Load(reader);
                // Missing axes read as 0, so {"x":2} gives (2, 0, 0).
                return new Vector3(axes.Value<float?>("x") ?? 0f, axes.Value<float?>("y") ?? 0f, axes.Value<float?>("z") ?? 0f);
            }
        }
    }
}
