/*
 * Holds the editable data for one event: actions run when it is enabled, an ordered list of steps,
 * and actions run when it is disabled, plus flags for repeating and tracking. Fields marked
 * Obsolete and HideInEditor are still public. They stay part of the JSON shape but are hidden from
 * the editor. The two nested enums only type the obsolete trigger fields.
 */
using System.Collections.Generic;
using Pelberia.Common.JsonEditor;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;

namespace Pelberia.Common.Procedures
{
    [DisplayTitle("Event")]
    public class EventConfiguration
    {
        [NotSearchable]
        [HideNullOption]
        public string ID;

        /// <summary>
        /// Hidden and read-only in the editor, unlike ID, which stays editable.
        /// </summary>
        [PreventEdit]
        [HideInEditor]
        [HideNullOption]
        [CustomReadOnly]
        public string UID;

        [UnityEngine.Tooltip("If true, the event repeats itself after finishing. If false, it disables itself after finishing.")]
        [BoolDefaults(false)]
        public bool Repeat;

        /// <summary>
        /// Nullable, with an editor default of true; it stays null when the JSON leaves it out.
        /// </summary>
        [UnityEngine.Tooltip("If true, performing the operation in the first event step will make this event tracked.")]
        [BoolDefaults(true)]
        [DisplayTitle("Track event")]
        public bool? IsError;
      
        [JsonConverter(typeof(StringEnumConverter))]
        [HideInEditor]
        [Obsolete("This has been moved to the specific operations.")]
        public EventActivateTrigger ActivateTrigger;

        [JsonConverter(typeof(StringEnumConverter))]
        [HideInEditor]
        [Obsolete("This has been moved to the specific operations.")]
        public EventDeactivateTrigger DeactivateTrigger;

        /// <summary>
        /// The lists start empty, so a newly constructed event can be iterated without null checks;
        /// a null in the JSON can still replace them.
        /// </summary>
        [ChildAddLabel("Action on enable", "Add an action when this event is enabled")]
        [DisplayTitle("Enable actions")]
        public List<ConfigurationAction> OnEnterActions = new List<ConfigurationAction>();

        /// <summary>
        /// Each step pairs operations the user must perform with actions that follow them.
        /// </summary>
        [DisplayTitle("Steps")] [ChildAddLabel("Step", "Add an event step")] [HideNullOption]
        public List<EventStep> Steps = new List<EventStep>();

        [ChildAddLabel("Action on disable", "Add an action when this event is disabled")]
        [DisplayTitle("Disable actions")]
        public List<ConfigurationAction> OnExitActions = new List<ConfigurationAction>();

        /// <summary>
        /// Hidden and obsolete; Steps now carries operations, each with its own AfterActions.
        /// </summary>
        [ChildAddLabel("Activate operation", "Add an operation that can activate the event")]
        [HideInEditor]
        [Obsolete("This has been moved to Steps.")]
        public List<Operation> ActivateOperations = new List<Operation>();

        [ChildAddLabel("Activate action",
            "Add an action that runs when the event is activated")]
        [HideInEditor]
        [Obsolete("This has been moved to Steps.")]
        public List<ConfigurationAction> OnActivateActions = new List<ConfigurationAction>();

        [ChildAddLabel("Deactivate operation", "Add an operation that can deactivate the event")]
        [HideInEditor]
        [Obsolete("This has been moved to Steps.")]
        public List<Operation> DeactivateOperations = new List<Operation>();

        [ChildAddLabel("Deactivate action",
            "Add an action that runs when the event is deactivated")]
        [HideInEditor]
        [Obsolete("This has been moved to Steps.")]
        public List<ConfigurationAction> OnDeactivateActions = new List<ConfigurationAction>();

        /// <summary>
        /// Types only the obsolete ActivateTrigger field.
        /// </summary>
        public enum EventActivateTrigger
        {
            WhenOnePlayerActivates,
            WhenAllPlayersHaveActivated
        }

        /// <summary>
        /// Types only the obsolete DeactivateTrigger field.
        /// </summary>
        public enum EventDeactivateTrigger
        {
            WhenOnePlayerDeactivates,
            WhenAllPlayersHaveDeactivated
        }
    }
}
