/*
 * Same handedness names and values as the Baseball namespace, serialized to JSON by name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LanvaLix.Scraped.Batball
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ArmDexterity
    {
        Right = 0,
        Left = 1,
        Switch = 2
    }

}
