using Newtonsoft.Json.Linq;

namespace Pelberia.Editor.Infrastructure.Extensions;

public static class JObjectExtensions
{
    /// <summary>
    /// Converts a JObject into plain dictionaries recursively: nested objects become dictionaries,
    /// arrays become object arrays.
    /// </summary>
    public static IDictionary<string, object> ToDictionary(this JObject @object)
    {
        var result = ((JToken)@object).ToObject<Dictionary<string, object>>();

        // Keys are gathered into lists before any rewrite so the dictionary is not modified while
        // it is being enumerated.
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
            // Each array element is cast to JValue, so an array holding objects or arrays throws
            // an InvalidCastException.
            result[key] = result[key] is JArray innerArray
                ? innerArray.Select(x => ((JValue)x).Value).ToArray()
                : result[key];
        });

        jObjectKeys.ForEach(key => result[key] = ToDictionary(result[key] as JObject));

        return result;
    }
}
