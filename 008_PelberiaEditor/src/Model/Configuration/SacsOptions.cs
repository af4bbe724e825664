/*
 * Persisted options for a panel placement and an action choice. Each property combines
 * DefaultValue with Populate, so a JSON document that lacks it still deserializes to the stated
 * default instead of the enum's zero value.
 */
using System.ComponentModel;
using Newtonsoft.Json;
using Pelberia.Editor.Model.Enums;
using Pelberia.Editor.Model.Events;

namespace Pelberia.Editor.Model.Configuration;

public class SacsOptions : OptionsBase<SacsOptions>
{
    [DefaultValue(PanelPlacement.BottomLeft)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    public PanelPlacement OpenToPlacement { get; set; }

    [DefaultValue(CreateEditWithSelectionAction.CreateTimeline)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    public CreateEditWithSelectionAction CreateEditWithSelectedSacsGamesAction { get; set; }
}
