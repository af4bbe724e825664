/*
 * Same lineup group names and values as the Baseball namespace, serialized to JSON by name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LanvaLix.Scraped.Batball
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum LineupType
    {
        Starting = 0,
        Bench = 1,
        Bullpen = 2
    }
}
