/*
 * Handedness values that Newtonsoft.Json serializes by name rather than by number.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LanvaLix.Scraped.Baseball
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ArmDexterity
    {
        Right = 0,
        Left = 1,
        Switch = 2
    }

}
