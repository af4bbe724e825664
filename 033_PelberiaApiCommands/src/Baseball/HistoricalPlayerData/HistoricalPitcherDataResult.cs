using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LanvaLix.Baseball.HistoricalPlayerData;

/// <summary>
/// One row of the historical pitcher data report: the values the service computed for the requested
/// expressions, kept as they come.
/// </summary>
public class HistoricalPitcherDataResult
{
    /// <summary>The player the row is about; the offline store keys the row by it.</summary>
    public string PlayerId { get; set; }

    [JsonExtensionData]
    public IDictionary<string, JToken> Values { get; set; } = new Dictionary<string, JToken>();
}
