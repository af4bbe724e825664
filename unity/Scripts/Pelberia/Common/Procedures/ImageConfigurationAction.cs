/*
 * Finds the target through the player's ReferenceManager and gets the StateCache material state
 * for that target and sub-mesh. It then hands the action and its history record to
 * UpdateWithImageConfig. InvokeAction also applies all cached states and completes the task.
 * SilentExecute skips ApplyAllStates and returns the error text instead of logging it.
 */
using System;
using System.Threading.Tasks;
using Pelberia.Common.JsonEditor;
using UnityEngine;

namespace Pelberia.Common.Procedures
{
    /// <summary>
    /// Shows one of the procedure's images on a sub-mesh of an object (e.g. a screen), or
    /// ":Original" to give it back its own material.
    /// </summary>
    [DisplayTitle("Change Image", "ChangeImage")]
    public class ImageConfigurationAction : ConfigurationAction
    {
        [DisplayTitle("Object")]
        [HideNullOption]
        [Tooltip("Name of the object to show the image on")]
        public string Target = "";

        /// <summary>
        /// A null sub-mesh is used as 0 by the handler.
        /// </summary>
        [DisplayTitle("Material")]
        [HideNullOption]
        [Tooltip("Which sub-mesh of the target shows the image")]
        public int? SubMesh = 0;

        [DisplayTitle("Image")]
        [HideNullOption]
        [Tooltip("The image to show, or :Original for the object's own material")]
        public string FileName = "";

        /// <summary>A copy for a changed action, so the handler of the running one is not shared.</summary>
        public ImageConfigurationAction Clone() => (ImageConfigurationAction)MemberwiseClone();

        public override ConfigurationActionType Type => ConfigurationActionType.Image;

        public override Type GetHandler() => typeof(ImageConfigurationHandler);

        public override bool HasLoop() => false;
    }

    public class ImageConfigurationHandler : BaseConfigurationActionHandler
    {
        public ImageConfigurationAction Configuration;

        public ImageConfigurationHandler(ImageConfigurationAction configuration) : base(configuration)
        {
            Configuration = configuration;
        }

        /// <summary>The image goes into the player's material states, which load and show it.</summary>
        protected override async Task InvokeAction(ProcedurePlayer procedurePlayer)
        {
            var error = Apply(procedurePlayer, procedurePlayer.History.GetActionRecord(Configuration));
            if (error != null)
            {
                Debug.LogWarning("[ImageConfigurationHandler] " + error);
                // A failure completes the task with false instead of throwing, and no states are
                // applied.
                TaskCompletionSource.SetResult(false);
                return;
            }
            await procedurePlayer.StateCache.ApplyAllStates(procedurePlayer);
            // True is set only after every cached state has been applied.
            TaskCompletionSource.SetResult(true);
        }

        public override string SilentExecute(ProcedurePlayer player, RevertRecord record, float progress)
        {
            return Apply(player, record);
        }

        private string Apply(ProcedurePlayer player, RevertRecord record)
        {
            // An unresolved name becomes the error text, which is logged or returned by the
            // caller.
            var target = player.ReferenceManager.GetGameObject(Configuration.Target, true);
            if (target == null)
            {
                return $"Could not find target {Configuration.Target}";
            }
            player.StateCache.GetMaterialState(Configuration.Target, target, Configuration.SubMesh ?? 0, out var materialState);
            // Null means success; a false update returns the message instead.
            return materialState.UpdateWithImageConfig(Configuration, record, player) ? null : $"{Configuration.Target} has no material to show an image on";
        }
    }
}
