/*
 * Defines the "Move Procedure Panel" action and its handler, which move the procedure panel via
 * the viewer's procedure UI. The handler either applies the move immediately or, in progress mode,
 * waits until UpdateProgress reaches the configured fire value. SilentExecute records the panel's
 * current transform for rollback before it moves anything.
 */
using System.Threading.Tasks;
using Synergy.StateManager;
using UnityEngine;

namespace Pelberia.Common.Procedures
{
    /// <summary>
    /// Serialized action data. Both values are optional and are passed unchanged to the procedure
    /// UI's UpdatePosition.
    /// </summary>
    [JsonEditor.DisplayTitle("Move Procedure Panel", "MoveProcedurePanel")]
    public class ProcedurePanelTransformConfigurationAction : ConfigurationAction
    {
        [Tooltip("Set a new location for the procedure panel")]
        public Vector3? Position;
        
        [Tooltip("Set the orientation of the procedure panel")]
        public Vector3? Rotation;

        public override ConfigurationActionType Type => ConfigurationActionType.ProcedurePanelTransform;
        
        public override System.Type GetHandler()
        {
            return typeof(ProcedurePanelTransformConfigurationHandler);
        }
        
        public override bool HasLoop()
        {
            return false;
        }
    }

    /// <summary>
    /// Applies the panel move and resolves the action's task with true once it has done so.
    /// </summary>
    public class ProcedurePanelTransformConfigurationHandler : BaseConfigurationActionHandler
    {
        public ProcedurePanelTransformConfigurationAction Configuration;

        private bool _progressActionFired;
        private ProcedurePlayer _procedurePlayer;

        public ProcedurePanelTransformConfigurationHandler(ProcedurePanelTransformConfigurationAction configuration) : base(configuration)
        {
            this.Configuration = configuration;
        }

        protected override async Task InvokeAction(ProcedurePlayer procedurePlayer)
        {
            // The player is stored first because Complete, which may run later from
            // UpdateProgress, reaches the viewer through it.
            _procedurePlayer = procedurePlayer;  
                      
            // In progress mode the task stays pending until UpdateProgress calls Complete.
            if (UseProgress)
            {
                return;
            }

            Complete();
        }

        private void Complete()
        {
            // The panel is found each time through the player's viewer root, which must carry a
            // ProcedureViewer.
            _procedurePlayer.GetViewerRootTransform().GetComponent<ProcedureViewer>().GetProcedureUI().UpdatePosition(Configuration.Position, Configuration.Rotation);
            TaskCompletionSource.SetResult(true);
        }

        public override void UpdateProgress(float progress, bool completeInstantly)
        {
            // Latches so the panel moves once. For example, with a fire value of 0.5, progress 0.5
            // or above triggers Complete one time only.
            if (Configuration.OnProgressFireValue.HasValue &&
                progress >= Configuration.OnProgressFireValue.Value &&
                !_progressActionFired)
            {
                Complete();
                _progressActionFired = true;
            }
        }
        
        public override string SilentExecute(ProcedurePlayer player, RevertRecord record, float progress)
        {
            var transform = player.GetViewerRootTransform().GetComponent<ProcedureViewer>().GetProcedureUI().GetPanelTransform();
            if (transform == null)
            {
                return "Target not valid";
            }
            
            // The rollback entry is recorded before any move, so it captures the panel's transform
            // as it was.
            record.RollbackActions.Add(new RevertTransform(transform));
            
            player.TransformsChanged = true;
            // At zero progress only the rollback entry and the TransformsChanged flag are set. The
            // panel itself is moved only when progress is above zero.
            if (progress > 0f)
            {
                player.GetViewerRootTransform().GetComponent<ProcedureViewer>().GetProcedureUI().UpdatePosition(Configuration.Position, Configuration.Rotation);
            }

            return null;
        }
        
    }
}
