/*
 * Holds the editor's view settings as a JSON-serialized options object: panel visibility, folder
 * pane widths and expansion, hidden info buttons and bubbles, shown announcements, where new
 * panels open and recently opened items. Every JsonProperty uses DefaultValueHandling.Populate, so
 * a key missing from the stored JSON is filled from the DefaultValue attribute, or with the type's
 * default (false, 0, null) where none is given. Properties marked Reactive get change notification
 * from the ReactiveUI source generator; the rest are plain auto-properties. Obsolete members are
 * still declared and serialized, so older JSON that carries them still binds.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.ComponentModel;
using Newtonsoft.Json;
using ReactiveUI.SourceGenerators;
using Pelberia.Editor.Model.Enums;
using Pelberia.Editor.Model.Events;

namespace Pelberia.Editor.Model.Configuration
{
    [IReactiveObject]
    public partial class ViewOptions : OptionsBase<ViewOptions>
    {
        [DefaultValue(true)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public bool ShowDestinationPanel { get; set; }

        [DefaultValue(true)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public bool ShowStatusBar { get; set; }

        /// <summary>
        /// Obsolete, and the message points to LayoutOptions, but this value is still read and
        /// written with its default of true.
        /// </summary>
        [Obsolete("see LayoutOptions")]
        [DefaultValue(true)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public bool IsCustomerEditFoldersPaneExpanded { get; set; }

        [Obsolete("see LayoutOptions")]
        [DefaultValue(190)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public double CustomerEditFoldersPaneWidth { get; set; }

        [Obsolete("see LayoutOptions")]
        [DefaultValue(true)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public bool IsSourceEditFoldersPaneExpanded { get; set; }

        [Obsolete("see LayoutOptions")]
        [DefaultValue(190.0)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public double SourceEditFoldersPaneWidth { get; set; }

        /// <summary>
        /// This has no DefaultValue, so a missing key leaves the list null; Clone and any reader
        /// must allow for that.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public List<InfoDialogKind>? HiddenInfoButtonList { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public List<InfoBubbleKind>? HiddenInfoBubbleList { get; set; }

        /// <summary>
        /// These three single-id properties are obsolete in favour of ShownAnnouncementIds, yet
        /// they still round-trip through JSON and default to null.
        /// </summary>
        [Obsolete("Use ShownAnnouncementIds instead.")]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public string? LastShownAnnouncementId { get; set; }
        [Obsolete("Use ShownAnnouncementIds instead.")]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public string? LastShownTextAnnouncementId { get; set; }
        [Obsolete("Use ShownAnnouncementIds instead.")]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public string? LastShownWhatsNewAnnouncementId { get; set; }

        /// <summary>
        /// As a set, it keeps each announcement id only once; it stays null when the stored JSON
        /// lacks the key.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public ImmutableHashSet<string>? ShownAnnouncementIds { get; set; }

        /// <summary>
        /// Setting this raises a property-change notification through the generated code, unlike
        /// the plain auto-properties above.
        /// </summary>
        [Reactive]
        [DefaultValue(PanelPlacement.TopRight)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public partial PanelPlacement NewCustomEditOpenToPlacement { get; set; }

        [Reactive]
        [DefaultValue(PanelPlacement.BottomLeft)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public partial PanelPlacement NewTimelineOpenToPlacement { get; set; }

        [Reactive]
        [DefaultValue(PanelPlacement.TopRight)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public partial PanelPlacement NewTaggingTemplateOpenToPlacement { get; set; }

        [Reactive]
        [DefaultValue(PanelPlacement.BottomLeft)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public partial PanelPlacement NewTimelineWithSelectedAssetOpenToPlacement { get; set; }

        [DefaultValue(CreateEditWithSelectionAction.CreateTimeline)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public CreateEditWithSelectionAction CreateEditWithSelectedAssetAction { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public ImmutableList<RecentlyOpenItem>? RecentlyOpenItemsList { get; set; }

        /// <summary>
        /// Builds on the base clone and then detaches the two mutable lists.
        /// </summary>
        public override object Clone()
        {
            var clone = (ViewOptions)base.Clone();
            // Gives the clone its own List instances, so adding or removing hidden kinds on one
            // object does not change the other. The immutable set and list are not rebuilt,
            // because their types allow no in-place changes.
            if (HiddenInfoButtonList != null)
            {
                clone.HiddenInfoButtonList = new List<InfoDialogKind>(HiddenInfoButtonList);
            }
            if (HiddenInfoBubbleList != null)
            {
                clone.HiddenInfoBubbleList = new List<InfoBubbleKind>(HiddenInfoBubbleList);
            }
            return clone;
        }

        public override ushort LatestVersion => 2;
    }
}
