/*
 * Lineup groups that Newtonsoft.Json serializes by their names, not integers.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LanvaLix.Scraped.Baseball
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum LineupType
    {
        Starting = 0,
        Bench = 1,
        Bullpen = 2
    }
}
