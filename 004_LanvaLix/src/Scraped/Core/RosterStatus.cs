/*
 * Roster item outcomes 1 to 4, serialized to JSON by their names instead of numbers.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LanvaLix.Scraped.Core
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum RosterStatus
    {
        Ignored = 1,
        NewPlayer = 2,
        Processed = 3,
        UnresolvedDependency = 4
    }
}
