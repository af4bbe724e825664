/*
 * Side of a game, Away at 1 or Home at 2, serialized by name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LanvaLix.Scraped.Core
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum TeamAffiliation
    {
        Away = 1,
        Home = 2
    }
}
