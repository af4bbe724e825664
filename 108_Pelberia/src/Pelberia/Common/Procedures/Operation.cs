/*
 * Defines the abstract base for operations a user performs in a procedure step or event step, each
 * with actions run before and after. The JSON type tag is not stored. It is derived by looking up
 * the runtime class in _typeMapping, which pairs each OperationType member with its class through
 * TargetClass attributes. The static constructor registers guidance overrides for all mapped
 * classes in the table shared with ConfigurationAction. FinishAction and EventConfigurationId are
 * set at runtime and never serialized.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelberia.Common.Highlighting;
using Pelberia.Common.JsonEditor;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UnityEngine;
using UnityEngine.Serialization;

namespace Pelberia.Common.Procedures
{
    public abstract class Operation : OperationActionBase
    {
        // Overriden in subclass if needed
        [JsonIgnore]
        public virtual bool AutoCompletes => false;

        /// <summary>
        /// Order -3 writes ID ahead of Type, which uses -2.
        /// </summary>
        [JsonPropertyAttribute(Order = -3)]
        [HideInEditor]
        [Obsolete(
            "This was used several versions ago. Nowadays Step.ID is a display name for the step, while Step.UID is used to identify guidance text. Operation.ID is only used in old procedures, but are converted toStep.ID and Step.UID on load")]
        public string ID;

        [NotSearchable]
        [HideNullOption]
        public string DisplayText;

        [Obsolete(
            "OperationGroups are only found in old procedures, before they are converted to steps instead. Multiple Operations within a step are always implicitly in the same OperationGroup")]
        [HideInEditor]
        public int? Group;

        [HideInEditor] 
        public string UID;

        [Advanced]
        [BoolDefaults(true, false)]
        [UnityEngine.Tooltip(
            "Should an object be held continually in order to complete the operation? Requires an active 'Change Grabbable' kinematic or dynamic action on the object.")]
        public bool? MustHoldGrabbable;

        [HideInEditor]
        public bool? MustCompleteVoiceGuidance;


        [HideInEditor]
        [Advanced]
        [Obsolete(
           "OperationOverrideSettings has been replaced by GuidanceOverrideSettings, which only ever affect the local operation, and only displays the options available for a given operation")]
        [UnityEngine.Tooltip("Override a selection of default settings for the current operation.")]
        public OperationOverrideSettings OperationOverrideSettings;


        [JsonConverter(typeof(StringEnumConverter))]
        [JsonPropertyAttribute(Order = -2)]
        public OperationType Type
        {
            // Does a reverse lookup, scanning the mapping for the entry whose class equals this
            // object's runtime type. First throws InvalidOperationException when nothing matches,
            // so every concrete subclass needs a matching TargetClass member here.
            get => _typeMapping.First(kvp => kvp.Value == this.GetType()).Key;
        }

        public enum OperationType
        {
            [TargetClass(typeof(GrabAndPlaceOperation))]
            GrabAndPlace,


            [TargetClass(typeof(PressOperation))] Press,

            [TargetClass(typeof(UseToolOperation))]
            UseTool,
            /// <summary>
            /// Unlike the other members, this one has no TargetClass attribute.
            /// </summary>
            PointAndClick,


            [TargetClass(typeof(LookAtOperation))] LookAt,

            [TargetClass(typeof(MoveToOperation))]
            MoveTo,


            [TargetClass(typeof(WaitOperation))] Wait,

            [TargetClass(typeof(OverrideSettingsOperation))]
            OverrideSettings,


            [TargetClass(typeof(TransformOperation))]
            Transform,


            [TargetClass(typeof(MoveInsideAreaOperation))]
            MoveInsideArea,


            [TargetClass(typeof(ReachInsideAreaOperation))]
            ReachInsideArea,


            [TargetClass(typeof(ObjectCollisionOperation))]
            ObjectCollision,


            [TargetClass(typeof(MoveObjectOperation))]
            MoveObject,

            [TargetClass(typeof(RotateObjectOperation))]
            RotateObject,

            [TargetClass(typeof(QuizOperation))]
            Quiz,
        }


        /// <summary>
        /// Shared by Type, GetTargetClass and the static constructor; field initializers run before
        /// the constructor body, so it is ready there.
        /// </summary>
        private static readonly Dictionary<OperationType, Type> _typeMapping = TargetClassAttribute.GetMapping<OperationType>();

        /// <summary>
        /// Not serialized; until assigned it holds Normal, the enum's zero value.
        /// </summary>
        [JsonIgnore] public OperationFinishAction FinishAction { get; set; }
        /// <summary>
        /// Not serialized; stays null until something assigns it.
        /// </summary>
        [JsonIgnore] public string EventConfigurationId { get; set; }

        static Operation()
        {
             OperationActionBase.AddGuidanceOverrides(_typeMapping.Values);
        }

        /// <summary>
        /// Returns null for an unmapped value instead of throwing.
        /// </summary>
        public static Type GetTargetClass(OperationType typeEnum)
        {
            if (!_typeMapping.TryGetValue(typeEnum, out var type)) return null;
            return type;
        }

        public abstract Type GetHandler();

        public enum OperationFinishAction
        {
            Normal,
            GoToNextEventStep,
        }

        /// <summary>
        /// The lists start empty, though a null in the JSON can still replace them.
        /// </summary>
        [SortOrder(-10)]
        [UnityEngine.Tooltip("Actions that are automatically performed in the beginning of this step")]
        [DisplayTitle("Actions before")]
        [ChildAddLabel("Action before", "Add an action before this operation")]
        [HideNullOption]
        public List<ConfigurationAction> OnEnterActions = new List<ConfigurationAction>();

        [SortOrder(10)]
        [UnityEngine.Tooltip("Actions that are automatically performed when this step is done")]
        [DisplayTitle("Actions after")]
        [ChildAddLabel("Action after", "Add an action after this operation")]
        [HideNullOption]
        public List<ConfigurationAction> OnExitActions = new List<ConfigurationAction>();
    }
}
