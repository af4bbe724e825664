/*
 * Application-wide preferences stored through Json.NET. Properties tagged Reactive are partial,
 * and the ReactiveUI source generator, enabled by IReactiveObject on the class, supplies their
 * bodies and raises change notifications so bindings update. Those marked
 * DefaultValueHandling.Include are always written to JSON, even at the value named by
 * DefaultValue, an attribute that assigns nothing by itself. Obsolete members remain part of the
 * serialized shape.
 */
using System.Collections.Immutable;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using System.ComponentModel;
using Newtonsoft.Json;
using Serilog.Events;
using Splat;
using Pelberia.Editor.Model.Enums;

namespace Pelberia.Editor.Model.Configuration;

[IReactiveObject]
public partial class GeneralOptions : OptionsBase<GeneralOptions>, IEnableLogger {
    /// <summary>
    /// These plain bools carry no attributes, so Json.NET treats them with its default settings and
    /// setting them raises no change notification.
    /// </summary>
    public bool AutoTitleEnabled { get; set; }

    public bool CowboyRemoteEnabled { get; set; }

    public bool AutoPauseEnabled { get; set; }

    /// <summary>
    /// The getter always returns true and JsonProperty lets Json.NET call the private setter, which
    /// discards the value, so a stored false is ignored while output always carries true.
    /// </summary>
    [DefaultValue(true)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
    [Obsolete("SafeDeleteEnabled is now always true")]
    public bool SafeDeleteEnabled { get => true; private set { } }

    public bool FullScreenNavEnabled { get; set; }

    public bool ForceOffline { get; set; }

    /// <summary>
    /// Reactive partial property: the generator adds the backing field and notifies subscribers on
    /// each change.
    /// </summary>
    [DefaultValue(false)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
    [Reactive]
    public partial bool ShowSportIcon { get; set; }

    [Obsolete("Use DownloadReceivedEdits instead")]
    public bool AutoOpenEditsSentFromUsers { get; set; }

    /// <summary>
    /// Successor named by the Obsolete message on AutoOpenEditsSentFromUsers; the two are separate
    /// properties and nothing here copies one into the other.
    /// </summary>
    [DefaultValue(true)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
    public bool DownloadReceivedEdits { get; set; }

    /// <summary>
    /// Bare Obsolete raises compiler warnings at each use, yet the property stays reactive and is
    /// still written to JSON.
    /// </summary>
    [Obsolete]
    [DefaultValue(true)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
    [Reactive]
    public partial bool AuditLogEnabled { get; set; }

    [DefaultValue(false)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
    public bool AutoHidePlayerControls { get; set; }

    [DefaultValue(false)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
    public bool AutoHidePlayerControlsForFullScreen { get; set; }

    // Tagging grid is now always visible
    [DefaultValue(true)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
    [Obsolete("TaggingGridVisible is now always true")]
    public bool TaggingGridVisible { get => true; set { } }

    [DefaultValue(true)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
    [Reactive]
    public partial bool TaggingSnapToGridEnabled { get; set; }

    /// <summary>
    /// A whole number of days with a declared default of 30; this class sets no bounds on it.
    /// </summary>
    [DefaultValue(30)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
    public int ClearCacheAfterDays { get; set; }

    [DefaultValue(false)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
    [Reactive]
    public partial bool TaggingDisplayLinkArrowsEnabled { get; set; }

    [DefaultValue(true)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
    [Reactive]
    public partial bool TaggingDisplayLinkArrowsInEditEnabled { get; set; }

    /// <summary>
    /// LogEventLevel is a Serilog enum, which Json.NET writes as a number unless a string enum
    /// converter is configured.
    /// </summary>
    [Obsolete]
    public LogEventLevel LogLevel { get; set; }

    /// <summary>
    /// Still read and written with the other options; its Obsolete message points new code to an
    /// ISettings key.
    /// </summary>
    [Obsolete("Use ISettings, key ConfigurationRootExportLocation, instead")]
    public string RootExportLocation { get; set; }

    [DefaultValue(false)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
    [Reactive]
    public partial bool TextOverlayDisplayColumnHeader { get; set; }

    [DefaultValue(true)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
    public bool TextOverlayDefaultScreenLocationTop { get; set; }

    [DefaultValue(true)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
    public bool TextOverlayDefaultScreenLocationLeft { get; set; }

    /// <summary>
    /// Both text overlay grid flags are obsolete in favour of TextOverlaySnapToShapesEnabled yet
    /// keep their defaults and are still serialized.
    /// </summary>
    [DefaultValue(false)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
    [Obsolete("Replaced by TextOverlaySnapToShapesEnabled")]
    public bool TextOverlayGridVisible { get; set; }

    [DefaultValue(true)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
    [Obsolete("Replaced by TextOverlaySnapToShapesEnabled")]
    public bool TextOverlaySnapToGridEnabled { get; set; }

    [DefaultValue(true)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
    public bool TextOverlaySnapToShapesEnabled { get; set; }

    /// <summary>
    /// ExtendInPoint and ExtendOutPoint default to 1 and are not range-checked here.
    /// </summary>
    [DefaultValue(1)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
    public int ExtendInPoint { get; set; }

    [DefaultValue(1)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
    public int ExtendOutPoint { get; set; }

    [DefaultValue(false)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
    public bool LegacyCaching { get; set; }

    /// <summary>
    /// Being immutable, this set can be shared between copies without the defensive copying the
    /// list-based options do in Clone.
    /// </summary>
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
    public ImmutableHashSet<string> TextOverlayDefaultVisibleColumns { get; set; }

    [DefaultValue(true)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
    public bool VideoScrubbingWithMouseWheelEnabled { get; set; }

    [DefaultValue(false)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
    public bool TimelineFollowPlayhead { get; set; }

    [DefaultValue(false)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
    public bool SequencerFollowPlayhead { get; set; }

    /// <summary>
    /// The enum defaults to Before and, with Include, is written even at that value.
    /// </summary>
    [DefaultValue(SlidesPostOrder.Before)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
    public SlidesPostOrder SlidesPostOrder { get; set; }
}
