/*
 * Names the editor's option lists, with one string per list. Each value starts with "NETEditor.",
 * and every one except TimelinePanel ends in ".Options". The System import is needed only for the
 * Obsolete attribute.
 */
using System;

namespace Pelberia.Editor.Model.Configuration
{
    /// <summary>
    /// The fields are static readonly rather than const. Callers therefore read the values at run
    /// time instead of having them copied into their own compiled code.
    /// </summary>
    public static class OptionsLists
    {
        public static readonly string HotKeys = "NETEditor.HotKeys.Options";
        public static readonly string General = "NETEditor.General.Options";
        /// <summary>
        /// Obsolete keys stay declared so the names still resolve, but any reference triggers a
        /// compiler warning.
        /// </summary>
        [Obsolete]
        public static readonly string Cache = "NETEditor.Cache.Options";

        /// <summary>
        ///  Obsolete: Please use BackForwardOperations.
        /// </summary>
        [Obsolete]
        public static readonly string BackForwardSeconds = "NETEditor.BackForwardSeconds.Options";

        /// <summary>
        ///  Obsolete: Replaced by BackForwardOperations.
        /// </summary>
        [Obsolete]
        public static readonly string BackForwardFrames = "NETEditor.BackForwardFrames.Options";
        /// <summary>
        /// The value's "NavOperationsV2" segment differs from the field name. The string, not the
        /// field name, identifies the list, so renaming the field leaves lookups intact, while
        /// editing the string changes which list is addressed.
        /// </summary>
        public static readonly string BackForwardOperations = "NETEditor.NavOperationsV2.Options";
        public static readonly string Playback = "NETEditor.Playback.Options";
        public static readonly string View = "NETEditor.View.Options";
        public static readonly string Slides = "NETEditor.Slides.Options";
        public static readonly string TextOverlay = "NETEditor.TextOverlay.Options";
        public static readonly string Tagging = "NETEditor.Tagging.Options";
        public static readonly string ControlPanel = "NETEditor.ControlPanel.Options";
        /// <summary>
        /// This is the only key that does not follow the "&lt;Name&gt;.Options" pattern. It uses a
        /// "PanelConfiguration" segment and no ".Options" suffix.
        /// </summary>
        public static readonly string TimelinePanel = "NETEditor.PanelConfiguration.Timeline";
        public static readonly string PersistentFilterOperator = "NETEditor.PersistentFilterOperator.Options";

        /// <summary>
        /// The import and export lists get separate keys, so their settings are looked up
        /// independently.
        /// </summary>
        public static readonly string Import = "NETEditor.Import.Options";
        public static readonly string Export = "NETEditor.Export.Options";

        public static readonly string LivePreviewPlayer = "NETEditor.LivePreviewPlayer.Options";
        public static readonly string CustomActionKey = "NETEditor.CustomActionKey.Options";

        public static readonly string Sacs = "NETEditor.Sacs.Options";
        public static readonly string InternalInterventions = "NETEditor.InternalInterventions.Options";
        public static readonly string UnseenEdits = "NETEditor.UnseenEdits.Options";
        public static readonly string GridSort = "NETEditor.GridSort.Options";
        public static readonly string CustomColors = "NETEditor.CustomColors.Options";
        /// <summary>
        /// Every key here is distinct, and a key shared between two lists would make them address
        /// the same entry.
        /// </summary>
        public static readonly string SearchPanelFilter = "NETEditor.SearchPanelFilter.Options";
    }
}
