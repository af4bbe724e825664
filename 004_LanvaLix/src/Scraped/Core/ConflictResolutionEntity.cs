/*
 * Entity kinds 1 to 5 for conflict resolution, serialized to JSON by name rather than number.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LanvaLix.Scraped.Core
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ConflictResolutionEntity
    {
        Player = 1,
        Team = 2,
        Game = 3,
        GameLineup = 4,
        PlayByPlay = 5
    }
}
