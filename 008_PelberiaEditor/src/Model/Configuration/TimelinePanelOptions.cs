/*
 * Persisted timeline panel title, left null when absent from JSON.
 */
using System.ComponentModel;
using Newtonsoft.Json;

namespace Pelberia.Editor.Model.Configuration;

public class TimelinePanelOptions : OptionsBase<TimelinePanelOptions>
{
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    public string? PerspectiveTitle { get; set; }
}
