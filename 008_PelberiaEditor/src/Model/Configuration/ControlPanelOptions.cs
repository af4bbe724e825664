/*
 * One options group for the control panel, holding a nullable volume and a mute volume, both
 * declared with a default of 1.0.
 */
using System.ComponentModel;
using Newtonsoft.Json;
using ReactiveUI.SourceGenerators;

namespace Pelberia.Editor.Model.Configuration;

public class ControlPanelOptions : OptionsBase<ControlPanelOptions>
{
    /// <summary>
    /// DefaultValueHandling.Populate makes Newtonsoft.Json set 1.0 when the property is absent from
    /// the JSON. An explicit null in the JSON is still assigned, since Volume is nullable.
    /// </summary>
    [DefaultValue(1.0)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    public double? Volume { get; set; }
    
    [DefaultValue(1.0)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    public double MuteVolume { get; set; }
}
