/*
 * Converts a Json.NET JObject into a tree of plain dictionaries and object arrays. ToObject leaves
 * nested values as JObject or JArray, so those keys are found and replaced by recursive
 * conversion.
 */
using Newtonsoft.Json.Linq;

namespace Pelberia.Editor.Infrastructure.Extensions;

public static class JObjectExtensions
{
    public static IDictionary<string, object> ToDictionary(this JObject @object)
    {
        var result = @object.ToObject<Dictionary<string, object>>();

        // The keys are collected into lists before any replacement, so the dictionary is not
        // changed while it is being enumerated.
        var jObjectKeys = result.Select(r => new { r, r.Key })
            .Select(a => new { a, value = a.r.Value })
            .Where(a => a.value?.GetType() == typeof(JObject))
            .Select(a => a.a.Key)
            .ToList();

        var jArrayKeys = result.Select(r => new { r, r.Key })
            .Select(a => new { a, value = a.r.Value })
            .Where(a => a.value?.GetType() == typeof(JArray))
            .Select(a => a.a.Key)
            .ToList();

        jArrayKeys.ForEach(key =>
        {
            // Each array element is converted to a plain value, a dictionary or an object array.
            result[key] = result[key] is JArray innerArray
                ? innerArray.Select(ToPlainObject).ToArray()
                : result[key];
        });

        jObjectKeys.ForEach(key => result[key] = ToDictionary(result[key] as JObject));

        return result;
    }

    /// <summary>
    /// A JValue yields its underlying CLR value; any other token kind is returned unchanged.
    /// </summary>
    private static object ToPlainObject(JToken token) => token switch
    {
        JObject obj => ToDictionary(obj),
        JArray array => array.Select(ToPlainObject).ToArray(),
        JValue value => value.Value,
        _ => token
    };
}
