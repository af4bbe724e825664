/*
 * Export settings stored through Json.NET. Properties marked DefaultValueHandling.Include are
 * written even when equal to their DefaultValue, which is metadata only and assigns nothing by
 * itself.
 */
using Newtonsoft.Json;
using Pelberia.Editor.Model.Enums;
using System.ComponentModel;

namespace Pelberia.Editor.Model.Configuration;

public class ExportOptions : OptionsBase<ExportOptions> {
    /// <summary>
    /// Marked obsolete in favour of ExportDestination but still serialized; the two properties are
    /// independent and nothing here keeps them in step.
    /// </summary>
    [DefaultValue(true)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
    [Obsolete("Use ExportDestination property")]
    public bool ExportEditToFolder { get; set; }

    [DefaultValue(ExportDestination.Folder)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
    public ExportDestination ExportDestination { get; set; }

    [DefaultValue(ExportContent.AllClips)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
    public ExportContent ExportContent { get; set; }

    public bool SingleMp4 {
        get; set;
    }

    public bool IncludeTextOverlay { get; set; }

    public bool Express { get; set; }
}
