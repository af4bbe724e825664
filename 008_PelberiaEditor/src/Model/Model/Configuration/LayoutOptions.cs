/*
 * Holds the editor's layout settings, annotated for Newtonsoft.Json. Pane splits are stored as
 * star-sized strings such as "0.45*", expanded and pinned states as booleans, and folder-pane
 * widths as plain numeric strings. A region keeps nullable fraction doubles from a three-panel
 * layout, most marked Obsolete, several naming the string property that replaces them.
 * DefaultValue attributes name each setting's default, and those paired with Populate are filled
 * in by Json.NET when the key is missing from the JSON.
 */
using System;
using System.ComponentModel;
using Newtonsoft.Json;

namespace Pelberia.Editor.Model.Model.Configuration
{
    /// <summary>
    /// DefaultValue attributes assign nothing themselves; Populate at property level makes Json.NET
    /// apply them for keys absent from the input, overriding any serializer-wide default handling.
    /// </summary>
    public class LayoutOptions : Pelberia.Editor.Model.Configuration.OptionsBase<LayoutOptions>
    {
        // Left SACS folders panel properties.
        // We obsolete these options because we changed the layout from 3 panels to 2.
        #region Obsolete options.

        // Used for the left side SACS folders panel.
        [DefaultValue(true)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public bool IsEditFoldersPaneExpanded { get; set; }
        /// <summary>
        /// Stored without a star, unlike the proportional pane sizes; the same "200" form recurs
        /// for the other folder and preview pane widths.
        /// </summary>
        [DefaultValue("200")]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public string EditFoldersPaneWidth { get; set; }

        /// <summary>
        /// Nullable, so a value that was never stored reads as null rather than 0.
        /// </summary>
        [Obsolete("old value used for 3 panel layout")]
        [DefaultValue(0.45)]
        public double? LeftPaneInitialWidth { get; set; }

        /// <summary>
        /// Has no DefaultValue, unlike its neighbours, so its default is plain null.
        /// </summary>
        [Obsolete("old value used for 3 panel layout")]
        public double? TopLeftPaneInitialHeight { get; set; }

        [Obsolete("old value used for 3 panel layout")]
        public double? BottomLeftPaneInitialHeight { get; set; }

        [Obsolete("old value used for 3 panel layout")]
        [DefaultValue(0.55)]
        public double? RightPaneInitialWidth { get; set; }

        [DefaultValue(0.50)]
        [Obsolete("Use TopPaneHeight instead.")]
        public double? TopPaneInitialHeight { get; set; }

        [DefaultValue(0.50)]
        [Obsolete("Use BottomPaneHeight instead.")]
        public double? BottomPaneInitialHeight { get; set; }

        /// <summary>
        /// Holds a bare fraction; its replacement stores the same split with a star, so 0.45 here
        /// corresponds to "0.45*" in TopLeftPaneWidth.
        /// </summary>
        [DefaultValue(0.45)]
        [Obsolete("Use TopLeftPaneWidth instead.")]
        public double? TopLeftPaneInitialWidth { get; set; }

        [DefaultValue(0.55)]
        [Obsolete("Use TopRightPaneWidth instead.")]
        public double? TopRightPaneInitialWidth { get; set; }

        [DefaultValue(0.75)]
        [Obsolete("Use BottomLeftPaneWidth instead.")]
        public double? BottomLeftPaneInitialWidth { get; set; }

        [DefaultValue(0.25)]
        [Obsolete("Use BottomRightPaneWidth instead.")]
        public double? BottomRightPaneInitialWidth { get; set; }

        [DefaultValue(0.60)]
        [Obsolete("Use TopLeftTopPaneHeight instead.")]
        public double? TopLeftTopPaneInitialHeight { get; set; }

        [DefaultValue(0.40)]
        [Obsolete("Use TopLeftBottomPaneHeight instead.")]
        public double? TopLeftBottomPaneInitialHeight { get; set; }

        #endregion Obsolete options.

        /// <summary>
        /// Top and bottom heights form a pair whose defaults sum to one: 0.50* and 0.50* split
        /// evenly, while the theater-mode pair 0.83* and 0.17* gives the top pane 83 of every 100
        /// units.
        /// </summary>
        [DefaultValue("0.50*")]
        public string TopPaneHeight { get; set; }

        [DefaultValue("0.83*")]
        public string TopPaneHeightForTheaterMode { get; set; }

        [DefaultValue("0.50*")]
        public string BottomPaneHeight { get; set; }

        [DefaultValue("0.17*")]
        public string BottomPaneHeightForTheaterMode { get; set; }

        /// <summary>
        /// 0.45* and 0.55* split the top row 45 to 55 between left and right.
        /// </summary>
        [DefaultValue("0.45*")]
        public string TopLeftPaneWidth { get; set; }

        [DefaultValue("0.55*")]
        public string TopRightPaneWidth { get; set; }

        /// <summary>
        /// The bottom row defaults to 75 to 25, left to right.
        /// </summary>
        [DefaultValue("0.75*")]
        public string BottomLeftPaneWidth { get; set; }

        [DefaultValue("0.25*")]
        public string BottomRightPaneWidth { get; set; }

        /// <summary>
        /// Splits the top-left area vertically: 60 to 40 normally, and 80 to 20 in theater mode
        /// through the paired properties below.
        /// </summary>
        [DefaultValue("0.60*")]
        public string TopLeftTopPaneHeight { get; set; }

        [DefaultValue("0.80*")]
        public string TopLeftTopPaneHeightForTheaterMode { get; set; }

        [DefaultValue("0.40*")]
        public string TopLeftBottomPaneHeight { get; set; }

        [DefaultValue("0.20*")]
        public string TopLeftBottomPaneHeightForTheaterMode { get; set; }

        /// <summary>
        /// These flags default to true through Populate, so a settings file lacking the key still
        /// reads as docked or pinned.
        /// </summary>
        [DefaultValue(true)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public bool IsTaggingTemplateDocked { get; set; }

        [DefaultValue(true)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public bool IsTaggingTemplatePinned { get; set; }

        [DefaultValue(true)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public bool IsTaggingPropertiesPinned { get; set; }

        [DefaultValue(true)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public bool IsLivePreviewPinned { get; set; }

        [DefaultValue(true)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public bool IsPlayerPinned { get; set; }

        [DefaultValue(true)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public bool IsEditPinned { get; set; }

        /// <summary>
        /// Cached IsVideosTabVisible for smoother UI transitions
        /// </summary>
        public bool CachedIsVideosTabVisible { get; set; }

        /// <summary>
        /// Cached IsSACSTabVisible for smoother UI transitions
        /// </summary>
        public bool CachedIsSACSTabVisible { get; set; }

        /// <summary>
        /// Cached IsTaggingTemplatesTabVisible for smoother UI transitions
        /// </summary>
        public bool CachedIsTaggingTemplatesTabVisible { get; set; }

        [DefaultValue(true)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public bool IsTaggingTemplatesPreviewExpanded { get; set; }

        [DefaultValue("200")]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public string TaggingTemplatesPreviewPaneWidth { get; set; }

        [DefaultValue(true)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public bool IsTaggingTemplatesFoldersExpanded { get; set; }

        [DefaultValue("200")]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public string TaggingTemplatesFoldersPaneWidth { get; set; }



        [DefaultValue(true)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public bool IsVideoAssetsFoldersExpanded { get; set; }

        [DefaultValue("200")]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public string VideoAssetsFoldersPaneWidth { get; set; }



        [DefaultValue(true)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public bool IsSacsGamesFoldersPaneExpanded { get; set; }

        [DefaultValue("200")]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public string SacsGamesFoldersPaneWidth { get; set; }



        /// <summary>
        /// Defaults to 300, wider than the 200 used for the folder panes.
        /// </summary>
        [DefaultValue("300")]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public string MessagesSubjectsPaneWidth { get; set; }

        /// <summary>
        /// Declares no DefaultValue, unlike most settings here.
        /// </summary>
        public Version Version { get; set; }
    }
}
