/*
 * Turns any object into plain values for event data: Newtonsoft serializes it to a JToken,
 * ignoring reference loops, and ToPlain walks that token into dictionaries, lists and primitive
 * values.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BelvoTo.InternalBackend.Analytics
{
    public static class AnalyticsUtil
    {
        /// <summary>
        /// The object as an event's data takes it: an object becomes a dictionary of its fields
        /// (nested objects too), a list a list, a value itself.
        /// </summary>
        public static object GetAnalyticsObject(object value)
        {
            if (value == null)
            {
                return null;
            }
            return ToPlain(JToken.FromObject(value, JsonSerializer.CreateDefault(new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore })));
        }

        private static object ToPlain(JToken token)
        {
            switch (token)
            {
                case JObject obj:
                    var dictionary = new Dictionary<string, object>();
                    foreach (var property in obj.Properties())
                    {
                        // Values recurse, so an object in an array in an object becomes
                        // dictionaries and lists all the way down.
                        dictionary[property.Name] = ToPlain(property.Value);
                    }
                    return dictionary;
                case JArray array:
                    var list = new List<object>();
                    foreach (var item in array)
                    {
                        list.Add(ToPlain(item));
                    }
                    return list;
                case JValue jValue:
                    // A JSON null comes back as null; integers come back as long.
                    return jValue.Value;
                default:
                    // Other token kinds, such as a JConstructor, come out as null.
                    return null;
            }
        }
    }
}
