/*
 * Search comparison operators 1 to 7, serialized to JSON by name, so renaming a member changes the
 * serialized text.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LanvaLix.Scraped.Core
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ScrapedDataSearchOperator
    {
        StartsWith = 1,
        Equals = 2,
        Contains = 3,
        GreaterThan = 4,
        GreaterThanOrEquals = 5,
        LesserThan = 6,
        LesserThanOrEquals = 7
    }
}
