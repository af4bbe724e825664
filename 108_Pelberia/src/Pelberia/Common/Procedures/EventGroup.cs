/*
 * Holds a named, ordered list of event configurations for a procedure, plus an editor-only setting
 * that controls how much earlier activity the scene replays when an event is selected. The setting
 * can cover the selected event, its group, or the whole procedure, and it is stored in JSON by
 * enum name.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Pelberia.Common.JsonEditor;
using UnityEngine;

namespace Pelberia.Common.Procedures
{
    public class EventGroup
    {
        [HideNullOption]
        [PreventEdit]
        [HideInEditor]
        [CustomReadOnly(CustomReadOnlyFormat.None)]
        public string UID;

        [HideNullOption]
        public string ID;
        public List<EventConfiguration> Events = new List<EventConfiguration>();

        /// <summary>
        /// StringEnumConverter writes the member name rather than its number, so renaming a member
        /// breaks saved procedures but reordering the members does not.
        /// </summary>
        [Tooltip("Editor setting that controls how the scene is updated\nwhen this group or events within it are selected:\n\nSelected event\nShow only the effects of the currently selected event in the group.\n\nSelected event group\nShow the effects of the selected event and all previous events in the group.\n\nAll previous events\nShow the effects of the selected event and all previous events in the procedure.")]
        [JsonConverter(typeof(StringEnumConverter))]
        public EditorSimulateSettings EditorSimulateSetting;

        public enum EditorSimulateSettings
        {
            SelectedEvent,
            SelectedEventGroup,
            AllPreviousEvents
        }
    }
}
