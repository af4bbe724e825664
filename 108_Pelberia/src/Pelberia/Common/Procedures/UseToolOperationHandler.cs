/*
 * Runs a use-tool step by attaching a UseToolController to the tool object and forwarding the
 * player's lifecycle calls to it. The controller reports success, failure and loss of readiness
 * through the callbacks passed to SetupOperation, and these become ready-to-finish or finish
 * requests. SilentExecuteMainBody and the static SetEndPositionAndRotation place the tool straight
 * at its end pose relative to the target.
 */
using Microsoft.MixedReality.Toolkit;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Common.Highlighting;
using Pelberia.Common.Procedures;
using Synergy.SynergyAppState;
using UnityEngine;

namespace Pelberia.Common.Procedures
{
    public class UseToolOperationHandler : BaseOperationHandler
    {
        public UseToolOperation Operation;
        private UseToolController _useToolController;

        public UseToolOperationHandler(UseToolOperation operation) : base(operation)
        {
            Operation = operation;
        }

        public override async Task Start(ProcedurePlayer procedurePlayer, CancellationToken finishQuickly)
        {
            await base.Start(procedurePlayer, finishQuickly);

            // A missing tool ends the step unsuccessfully, and _useToolController stays null,
            // which the later methods check for.
            var toolObject = procedurePlayer.ReferenceManager.GetGameObject(Operation.Tool);
            if (toolObject == null)
            {
                RequestFinish(false);
                return;
            }
            // EnsureComponent reuses a controller that is already on the tool instead of adding a
            // second one.
            _useToolController = toolObject.EnsureComponent<UseToolController>();

            // Success marks the step ready to finish and failure finishes it unsuccessfully. The
            // second callback withdraws readiness, e.g. when the tool is moved away again.
            _useToolController.SetupOperation(Operation, procedurePlayer, success =>
            {
                if (success)
                {
                    RequestReadyToFinish(true);
                }
                else
                {
                    RequestFinish(false);
                }
            }, () => RequestReadyToFinish(false));
        }

        public override void OnReadyToFinishChanged(bool ready, bool allReady)
        {
            base.OnReadyToFinishChanged(ready, allReady);
            if (_useToolController == null)
            {
                return;
            }
            _useToolController.OnReadyToFinishChanged(Operation, ready, allReady);
        }

        public override async Task Finish(PlatformState.Type platform, bool onlyCleanup, CancellationToken cancellationToken)
        {
            if (_useToolController != null)
            {
                // The controller finishes its own state before the base class finish runs, and
                // _finishTransitionType is passed on to it.
                await _useToolController.FinishOperation(Operation, onlyCleanup, _finishTransitionType, cancellationToken);   
            }

            await base.Finish(platform, onlyCleanup, cancellationToken);
        }

        /// <summary>
        /// Both tool and target must be found. The tool's previous transform is recorded for
        /// rollback before it is moved to its end pose.
        /// </summary>
        public override void SilentExecuteMainBody(ProcedurePlayer player)
        {
            var tool = player.ReferenceManager.GetGameObject(Operation.Tool, true);
            if (tool == null)
            {
                return;
            }
            var target = player.ReferenceManager.GetGameObject(Operation.Target, true);
            if (target == null)
            {
                return;
            }

            var record = player.History.GetOperationRecord(Operation);

            var toolTransform = tool.transform;
            record.RollbackActions.Add(new RevertTransform(toolTransform));

            player.TransformsChanged = true;
            SetEndPositionAndRotation(toolTransform, target.transform, Operation);
        }

        /// <summary>
        /// Places the tool at Position in the target's local space and rotates it by Rotation
        /// relative to the target. Example: a target at (0, 1, 0) with no rotation and unit scale,
        /// with Position (0, 0.1, 0), puts the tool at (0, 1.1, 0). Rotation is multiplied after
        /// the target's rotation, so it is applied in the target's frame.
        /// </summary>
        public static void SetEndPositionAndRotation(Transform toolTransform, Transform targetTransform, UseToolOperation operation)
        {
            toolTransform.position = targetTransform.transform.TransformPoint(operation.Position ?? Vector3.zero);
            toolTransform.rotation = targetTransform.transform.rotation * Quaternion.Euler(operation.Rotation ?? Vector3.zero);
        }
    }
}
