/*
 * Scraped item states serialized by name and grouped by value: 1 to 6, ReSync variants at 10 and
 * 11, then Created, Updated and CoreOperationExcluded at 100 to 102.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LanvaLix.Scraped.Core
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ScrapedItemStatus
    {
        Pending = 1,
        UnresolvableDependencies = 2,
        Invalid = 3,
        Duplicate = 4,
        Conflict = 5,
        Ignored = 6,
        ReSync = 10,
        ReSyncAndCreateNew = 11,
        Created = 100,
        Updated = 101,
        CoreOperationExcluded = 102
    }
}
