/*
 * Serialized by name through StringEnumConverter, while the explicit values keep Starting, Bench
 * and Bullpen at 0 to 2.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LanvaLix.Scraped.Softball
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum LineupType
    {
        Starting = 0,
        Bench = 1,
        Bullpen = 2
    }
}
