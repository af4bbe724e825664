/*
 * Defines the abstract base for actions that change scene or procedure state, tagged in JSON by a
 * type enum whose members map to concrete action classes. Perform and SilentExecute both build a
 * handler of the type returned by GetHandler, passing this action to its constructor. Perform
 * starts the handler and may wait for it. SilentExecute instead applies the action's state
 * straight away, using the player's history record. The static constructor registers guidance
 * overrides for every mapped action class the first time the class is used.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Common.Highlighting;
using Pelberia.Common.JsonEditor;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Pelberia.Common.Procedures
{
    public abstract class ConfigurationAction : OperationActionBase
    {
        [NotSearchable]
        [HideNullOption]
        public string DisplayText;

        [BoolDefaults(false)]
        [UnityEngine.Tooltip(
            "If true, the action must complete before the operation proceeds. If false, the procedure continues while the action plays. Defaults to true.")]
        [Advanced]
        [SortOrder(20)]
        public bool? CompleteBeforeFinishingOperation;

        /// <summary>
        /// Each member's TargetClass attribute names its concrete action class, and GetTargetClass
        /// resolves members through _typeMapping, which is built by TargetClassAttribute.GetMapping
        /// for this enum; a new action kind needs both a member and the attribute.
        /// </summary>
        public enum ConfigurationActionType
        {
            [TargetClass(typeof(AudioConfigurationAction))]
            Audio,

            [TargetClass(typeof(ImageConfigurationAction))]
            Image,

            [TargetClass(typeof(TransformConfigurationAction))]
            Transform,

            [TargetClass(typeof(VisibilityConfigurationAction))]
            Visibility,


            [TargetClass(typeof(MaterialConfigurationAction))]
            Material,

            [TargetClass(typeof(AnimationConfigurationAction))]
            Animation,


            [TargetClass(typeof(EquipConfigurationAction))]
            Equip,

            [TargetClass(typeof(ProcedurePanelTransformConfigurationAction))]
            ProcedurePanelTransform,

            [TargetClass(typeof(GrabbableConfigurationAction))]
            Grabbable,

            [TargetClass(typeof(ToggleEventConfigurationsAction))]
            ToggleEventConfigurations,


            [TargetClass(typeof(PlayVideoConfigurationAction))]
            PlayVideo,

            [TargetClass(typeof(MoveUsersConfigurationAction))]
            Moveusers,
        }

        public enum WrapMode
        {
            Once,
            Loop,
            PingPong
        }
        [RangeAndChange(0f, 1f, 0f)]
        [UnityEngine.Tooltip("Triggers this action once when the Move/Rotate operation reaches this progress point (0 to 1). For example, 0.33 triggers it at 33% completion")]
        [DisplayTitle("Trigger on progress")]
        [SortOrder(4)]
        public float? OnProgressFireValue = null;
        [RangeAndChange(0, float.MaxValue, 1f)]
        [UnityEngine.Tooltip("Delays starting the action by this number of seconds.")]
        [Advanced]
        [SortOrder(20)]
        public float? Delay = null;

        /// <summary>
        /// Static field initializers run before the static constructor body, so the mapping is
        /// ready when the constructor below reads its values.
        /// </summary>
        private static readonly Dictionary<ConfigurationActionType, Type> _typeMapping = TargetClassAttribute.GetMapping<ConfigurationActionType>();

        /// <summary>
        /// Serialized as the member name rather than a number; lower Order values are written
        /// earlier.
        /// </summary>
        [JsonPropertyAttribute(Order = -2)]
        [JsonConverter(typeof(StringEnumConverter))]
        public abstract ConfigurationActionType Type { get; }

        public abstract bool HasLoop();
        [JsonIgnore]
        public virtual bool CanProgress => false;

        /// <summary>
        /// Fills the table shared through OperationActionBase; runs once, before the first use of
        /// this class.
        /// </summary>
        static ConfigurationAction()
        {
            OperationActionBase.AddGuidanceOverrides(_typeMapping.Values);
        }

        /// <summary>
        /// Returns null for an enum value with no mapping instead of throwing.
        /// </summary>
        public static Type GetTargetClass(ConfigurationActionType typeEnum)
        {
            if (!_typeMapping.TryGetValue(typeEnum, out var type)) return null;
            return type;
        }

        /// <summary>
        /// Creates a fresh handler and starts it. Unless CompleteBeforeFinishingOperation is
        /// explicitly false, it then awaits the handler's CompletedTask. A looping action is not
        /// awaited, so the call returns right after Invoke. If the handler can't be created, the
        /// error is logged and nothing runs.
        /// </summary>
        public async Task Perform(ProcedurePlayer procedurePlayer, CancellationToken finishQuickly)
        {
            var err = GetActionHandler(out var handler);
            if (err != null)
            {
                Debug.LogError(err);
                return;
            }

            handler.Invoke(procedurePlayer, finishQuickly);
            
            // A null value counts as true here.
            if (CompleteBeforeFinishingOperation ?? true)
            {
                if (!HasLoop()) await handler.CompletedTask;
            }
        }

        /// <summary>
        /// Returns an error string, or null on success with actionHandler set. The handler class
        /// needs a constructor that takes this action. If the created object isn't a
        /// BaseConfigurationActionHandler, the as-cast yields null and the error path is taken.
        /// </summary>
        private string GetActionHandler(out BaseConfigurationActionHandler actionHandler)
        {
            actionHandler = Activator.CreateInstance(GetHandler(), this) as BaseConfigurationActionHandler;
            
            if (actionHandler == null)
            {
                return
                    $"[{nameof(BaseOperationHandler)}] Failed to create {nameof(BaseConfigurationActionHandler)} instance for {Type}";
            }

            return null;
        }
        
   

        /// <summary>
        /// Allows executing actions to change the state of the object directly, without any animations or verification. I.e. jumps to the state the action
        /// </summary>
        /// <param name="player"></param>
        public string SilentExecute(ProcedurePlayer player, float progress = 1f)
        {
            var err = GetActionHandler(out var handler);
            if (err != null) return err;

            // The recorded state for this action is handed to the handler so it can jump to the
            // target state; progress defaults to 1, the full end state.
            var cachedState = player.History.GetActionRecord(this, true);

            return handler.SilentExecute(player, cachedState, progress);
        }

        public abstract Type GetHandler();
    }
}
