using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using LanvaLix.Assets;

namespace Pelberia.Editor.Data.Model;

/// <summary>
/// Read-only converter that picks the concrete VideoSource subtype from the property present in the
/// JSON.
/// </summary>
public class VideoSourceConverter : JsonConverter
{
    public override bool CanConvert(Type objectType)
    {
        return (objectType == typeof(VideoSource));
    }

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
        var jObject = JObject.Load(reader);

        // MediaSourceType is checked first, so an object carrying both keys becomes a MediaFile.
        if (jObject["MediaSourceType"] != null)
        {
            return jObject.ToObject<MediaFile>(serializer);
        }
        else if (jObject["Asset"] != null)
        {
            return jObject.ToObject<HyperAsset>(serializer);
        }

        // An object with neither key yields null.
        return default;
    }

    public override bool CanWrite => false;

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        throw new NotSupportedException();
    }
}

/// <summary>
/// Reads JSON objects as string-keyed dictionaries whose nested values are read recursively.
/// </summary>
public class DictionaryConverter : CustomCreationConverter<IDictionary<string, object>>
{
    public override IDictionary<string, object> Create(Type objectType)
    {
        return new Dictionary<string, object>();
    }

    public override bool CanConvert(Type objectType)
    {
        // in addition to handling IDictionary<string, object>
        // we want to handle the deserialization of dict value
        // which is of type object
        return objectType == typeof(object) || base.CanConvert(objectType);
    }

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
        // Objects and nulls go to the base creation converter.
        if (reader.TokenType == JsonToken.StartObject
            || reader.TokenType == JsonToken.Null)
            return base.ReadJson(reader, objectType, existingValue, serializer);

        // if the next token is not an object
        // then fall back on standard deserializer (strings, numbers etc.)
        if (reader.TokenType == JsonToken.StartArray)
        {
            var list = new List<object>();
            // Every element is read recursively, so objects, strings, numbers and nested arrays
            // are all kept.
            while (reader.Read() && reader.TokenType != JsonToken.EndArray)
                list.Add(ReadJson(reader, objectType, existingValue, serializer));
            return list;
        }
        else
            return serializer.Deserialize(reader);
    }
}
