/*
 * Defines an action that turns a target object on or off, or shows or hides its renderers, and the
 * handler that carries it out. The handler looks up the target when invoked and applies the style
 * either at once or, when progress drives the action, once UpdateProgress reaches the fire value.
 * Either way it then resolves its completion source, even if no target was found. SilentExecute
 * applies the same change directly after adding a visibility rollback to the revert record.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using UnityEngine;
using BelvoTo.Utilities;
using Pelberia.Common.JsonEditor;

namespace Pelberia.Common.Procedures
{
    [DisplayTitle("Change Visibility", "ChangeVisibility")]
    public class VisibilityConfigurationAction : ConfigurationAction
    {
        /// <summary>
        /// Enable and Disable set the GameObject's own active flag; Show and Hide switch every
        /// Renderer on it and its children, including inactive ones, and leave the active state as
        /// it is.
        /// </summary>
        public enum VisibilityStyle
        {
            [DisplayTitle("Enable object")]
            Enable,
            [DisplayTitle("Disable object")]
            Disable,
            [DisplayTitle("Show mesh")]
            Show,
            [DisplayTitle("Hide mesh")]
            Hide
        }

        [DisplayTitle("Object")]
        [HideNullOption]
        [Tooltip("Insert the object to affect.")]
        public string Target = "";

        [JsonConverter(typeof(StringEnumConverter))]
        [Tooltip("How the visibility of the object should be changed.")]
        public VisibilityStyle Style;

        public override ConfigurationActionType Type => ConfigurationActionType.Visibility;


        public override Type GetHandler()
        {
            return typeof(VisibilityConfigurationHandler);
        }

        public override bool HasLoop()
        {
            // Always false: the change is applied in one step.
            return false;
        }
    }

    public class VisibilityConfigurationHandler : BaseConfigurationActionHandler
    {
        public VisibilityConfigurationAction Configuration;
        GameObject _targetObject;
        /// <summary>
        /// Limits the progress path to a single Complete call.
        /// </summary>
        private bool _progressActionFired;
        
        public VisibilityConfigurationHandler(VisibilityConfigurationAction configuration) : base(configuration)
        {
            Configuration = configuration;
        }

        protected override async Task InvokeAction(ProcedurePlayer procedurePlayer)
        {
            _targetObject = procedurePlayer.ReferenceManager.GetGameObject(Configuration.Target, false);

            // In progress mode both the change and the completion wait for UpdateProgress.
            if (UseProgress)
            {
                return;
            }
            
            Complete();
        }

        /// <summary>
        /// A missing target is skipped, but the task is still resolved.
        /// </summary>
        void Complete()
        {
            if (_targetObject != null)
            { 
                ApplyVisibility(_targetObject, Configuration.Style);
            }
            
            TaskCompletionSource.SetResult(true);
        }

        static void ApplyVisibility(GameObject targetObject, VisibilityConfigurationAction.VisibilityStyle style)
        {
            switch (style)
            {
                case VisibilityConfigurationAction.VisibilityStyle.Enable:
                    targetObject.SetActive(true);
                    break;
                case VisibilityConfigurationAction.VisibilityStyle.Disable:
                    targetObject.SetActive(false);
                    break;
                case VisibilityConfigurationAction.VisibilityStyle.Show:
                    // includeInactive true also reaches renderers under inactive children, so they
                    // are already shown when those children are enabled later.
                    var enableRenderers = targetObject.GetComponentsInChildren<Renderer>(true);
                    foreach (Renderer rend in enableRenderers)
                    {
                        rend.enabled = true;
                    }
                    break;
                case VisibilityConfigurationAction.VisibilityStyle.Hide:
                    var disableRenderers = targetObject.GetComponentsInChildren<Renderer>(true);
                    foreach (Renderer rend in disableRenderers)
                    {
                        rend.enabled = false;
                    }
                    break;
                default:
                    // Reached only for a Style value outside the four named ones, such as an
                    // unnamed integer cast to the enum.
                    throw new ArgumentOutOfRangeException();
            }
        }
        
        public override void UpdateProgress(float progress, bool completeInstantly)
        {
            // Without a fire value, progress never applies the change here.
            if (Configuration.OnProgressFireValue != null && progress >= Configuration.OnProgressFireValue && !_progressActionFired)
            {
                Complete();
                _progressActionFired = true;
            }
        }

        /// <summary>
        /// Returns an error text naming the target, or NULL for a null Target, when the object
        /// isn't found; otherwise it returns null after applying the style.
        /// </summary>
        public override String SilentExecute(ProcedurePlayer player, RevertRecord record, float progress)
        {
            var targetObject = player.ReferenceManager.GetGameObject(Configuration.Target, true);
            if (targetObject == null)
            {
                return "Could not find gameobject " + (Configuration.Target ?? "NULL");
            }

            // The rollback entry is added before the change, while the object still has its
            // earlier visibility.
            record.RollbackActions.Add(new RevertGameObjectVisibility(targetObject, Configuration));
            ApplyVisibility(targetObject, Configuration.Style);
            return null;
        }
    }
}
