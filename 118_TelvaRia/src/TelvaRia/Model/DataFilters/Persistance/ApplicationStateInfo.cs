/*
 * Describes one saved state; Newtonsoft.Json leaves out Id, IsLegacy and Updated, so only Name,
 * CreatedBy and Labels go into the JSON.
 */
using System;
using Newtonsoft.Json;

namespace TelvaRia.Model.DataFilters.Persistance
{
    public class ApplicationStateInfo
    {
        [JsonIgnore]
        public string Id { get; set; }

        public string Name { get; set; }
        [JsonIgnore]
        public bool IsLegacy { get; set; }
        public string CreatedBy { get; set; }
        [JsonIgnore]
        public DateTime Updated { get; set; }
        /// <summary>
        /// Starts as an empty array rather than null.
        /// </summary>
        public string[] Labels { get; set; } = Array.Empty<string>();
    }
}
