/*
 * StringEnumConverter makes Json.NET write and read these as names, such as "Right", rather than
 * numbers.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LanvaLix.Scraped.Softball
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ArmDexterity
    {
        Right = 0,
        Left = 1,
        Switch = 2
    }
}
