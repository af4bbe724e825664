/*
 * Sports serialized to JSON by name; Softball is 10, leaving 3 to 9 unassigned.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LanvaLix.Scraped.Core
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum Sport
    {
        Basketball = 1,
        Baseball = 2,
        Softball = 10
    }
}
