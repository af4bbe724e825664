/*
 * Sets how a scene object can be grabbed, as one procedure step. The action names the target, a
 * behaviour and per-hand grab points, and forces highlighting on. The handler resolves the target
 * through the ReferenceManager and passes object, configuration and player to
 * GrabbableController.Setup. Without UseProgress this happens at invocation; with it, the first
 * UpdateProgress call reaching OnProgressFireValue does it. The task completes with true after
 * setup, or false if the target is missing.
 */
using System;
using System.Collections.Generic;
using Pelberia.Common.Highlighting;
using Pelberia.Common.JsonEditor;
using Newtonsoft.Json;
using UnityEngine;
using Common.CVI;

namespace Pelberia.Common.Procedures
{
    [DisplayTitle("Make Grabbable", "MakeGrabbable")]
    public class GrabbableConfigurationAction : ConfigurationAction
    {
        #region "Advanced" properties

        /// <summary>
        /// Hidden in the editor and marked obsolete; highlighting now comes from
        /// GetRelevantOverrides.
        /// </summary>
        [Advanced]
        [DisplayTitle("Show highlight", null)]
        [BoolDefaults(false, false, "Show", "Hide")]
        [Tooltip("Should the highlighter for the grabbable object be shown?")]
        [Obsolete("MakeGrabbable now uses the same guidance override settings as operations do")]
        [HideInEditor]
        public bool? ShowHighlighter;

        /// <summary>
        /// Null means no offset was configured.
        /// </summary>
        [Advanced]
        [Tooltip("Offset position for the highlighting placement indicators of the target.")]
        public Vector3? HighlightOffset;

        #endregion

        #region "Highlight override settings"

        /// <summary>
        /// Constants, because attribute arguments such as the enum's DisplayTitle must be
        /// compile-time values.
        /// </summary>
        private const string KinematicDisplayTitle = "Grabbable - Physics after grab";
        private const string PersistentKinematicDisplayTitle = "Grabbable - No physics";
        private const string DynamicDisplayTitle = "Grabbable - Immediate physics";
        private const string NotGrabbableDisplayTitle = "Not grabbable";

        /// <summary>
        /// All three flags are forced to true, replacing whatever guidance override settings were
        /// chosen.
        /// </summary>
        protected override HighlightOverrideSettings GetRelevantOverrides()
        {
            // For this case the Guidance needs to show highlight and indicator and go through geometry, independent of user choice.
            return new HighlightOverrideSettings
            {
                ShowHighlight = true,
                ShowPlacementIndicator = true,
                ShowThroughGeometry = true
            };
        }

        #endregion

        /// <summary>
        /// ObjectBehavior is serialized by name through StringEnumConverter, so stored values keep
        /// their meaning if members are reordered.
        /// </summary>
        public enum GrabbableChange
        {
            /// <summary>
            /// Mixed item becomes grabbable - physics after grab
            /// </summary>
            [DisplayTitle(KinematicDisplayTitle, null)]
            Kinematic,

            /// <summary>
            /// Mixed item becomes grabbable - no physics
            /// </summary>
            [DisplayTitle(PersistentKinematicDisplayTitle, null)]
            PersistentKinematic,

            /// <summary>
            /// Mixed item becomes grabbable - immediate physics
            /// </summary>
            [DisplayTitle(DynamicDisplayTitle, null)]
            Dynamic,

            /// <summary>
            /// Item becomes not grabbable
            /// </summary>
            [DisplayTitle(NotGrabbableDisplayTitle, null)]
            NotGrabbable
        }

        /// <summary>
        /// Name of the object to apply the change to
        /// </summary>
        [DisplayTitle("Object", null)]
        [HideNullOption]
        [Tooltip("Name of the object to change grabbable state of.")]
        public string Target = "";

        /// <summary>
        /// Mixed item grabbable state to apply
        /// </summary>
        [HideInEditor]
        [Tooltip("What is done to the object:\nGrabbable - Physics after grab: the object doesn't move, until it is grabbed\n\nGrabbable - No physics: the object doesn't move, until it is grabbed, and stays in place when released\n\nGrabbable - Immediate physics: the object can immediately move, and will fall down, if nothing is beneath it.\n\nNot grabbable: the object can not move, and can not be grabbed")]
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public GrabbableChange ObjectBehavior;

        /// <summary>
        /// The configuration, including these lists, goes to GrabbableController.Setup as a whole.
        /// </summary>
        [ChildAddLabel("Grab point", "Add a grab point to the Right grab points list")]
        [Tooltip("Grab point for the right hand. Only first instance will be used.")]
        public List<GrabPointData> RightGrabPoints;

        [ChildAddLabel("Grab point", "Add a grab point to the Left grab points list")]
        [Tooltip("Grab point for the left hand. Only first instance will be used.")]
        public List<GrabPointData> LeftGrabPoints;

        public override ConfigurationActionType Type => ConfigurationActionType.Grabbable;

        public override Type GetHandler()
        {
            return typeof(GrabbableConfigurationHandler);
        }

        /// <summary>
        /// Never loops, so the step completes once setup runs.
        /// </summary>
        public override bool HasLoop() => false;
    }

    public class GrabbableConfigurationHandler : BaseConfigurationActionHandler
    {
        public GrabbableConfigurationAction Configuration;

        private bool _progressActionFired;
        private ProcedurePlayer _procedurePlayer;

        public GrabbableConfigurationHandler(GrabbableConfigurationAction configuration) : base(configuration)
        {
            Configuration = configuration;
        }

        /// <summary>
        /// With UseProgress the method returns while the task is still pending; UpdateProgress
        /// completes it later. There is no await, so the body runs synchronously.
        /// </summary>
        protected override async System.Threading.Tasks.Task InvokeAction(ProcedurePlayer procedurePlayer)
        {
            _procedurePlayer = procedurePlayer;

            if (UseProgress)
            {
                return;
            }

            this.Complete();
        }

        /// <summary>
        /// Shared by both trigger paths. A missing target is logged, with "NULL" shown for a null
        /// name, and fails the task. Otherwise setup runs and the task succeeds.
        /// </summary>
        private void Complete()
        {
            var go = _procedurePlayer.ReferenceManager.GetGameObject(Configuration.Target, false);
            
            if (go == null)
            {
                Debug.LogError($"No object to grab named {Configuration.Target ?? "NULL"} found");
                TaskCompletionSource.SetResult(false);
                return;
            }

            GrabbableController.Setup(go, Configuration, _procedurePlayer);

            TaskCompletionSource.SetResult(true);
        }

        /// <summary>
        /// Example: with OnProgressFireValue 0.3, the first call with progress 0.3 or more runs
        /// Complete. Setting the flag afterwards, even on failure, stops later calls from retrying
        /// or setting the task result twice.
        /// </summary>
        public override void UpdateProgress(float progress, bool completeInstantly)
        {
            if (Configuration.OnProgressFireValue.HasValue && progress >= Configuration.OnProgressFireValue.Value && !_progressActionFired)
            {
                this.Complete();
                _progressActionFired = true;
            }
        }

        /// <summary>
        /// Silent execution makes no change and records nothing.
        /// </summary>
        public override string SilentExecute(ProcedurePlayer player, RevertRecord record, float progress)
        {
            return null;
        }
    }
}
