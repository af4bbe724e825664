/*
 * Converts arrays of double or TimeSpan ranges, and dictionaries of them keyed by pitch type, by
 * loading the current token into a JArray or JObject and turning it into the requested type.
 * Writing passes the value back to the serializer.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.Persistance;
using System;
using System.Collections.Generic;

namespace Pelberia.Baseball.Core.Services.DataProvider
{
    internal sealed class RangeConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(IDictionary<FilterPitchTypeOptions, RangeData<double>[]>) ||
                objectType == typeof(IDictionary<FilterPitchTypeOptions, RangeData<TimeSpan>[]>) ||
                objectType == typeof(RangeData<double>[]) ||
                objectType == typeof(RangeData<TimeSpan>[]);
        }
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
                return null;
            else if (reader.TokenType == JsonToken.StartArray)
            {
                var array = JArray.Load(reader);
                // ToObject is called without the outer serializer, so the outer settings and
                // converters, this one included, are not applied to the loaded token. Null tokens
                // return null before anything is loaded.
                return array.ToObject(objectType);
            }
            else
            {
                var obj = JObject.Load(reader);
                return obj.ToObject(objectType);
            }
        }
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            serializer.Serialize(writer, value);
        }
    }
}
