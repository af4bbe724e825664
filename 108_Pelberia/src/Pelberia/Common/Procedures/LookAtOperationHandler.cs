/*
 * Defines the look-at operation and its handler. Start attaches a LookAtChecker to the target and
 * gives it one callback that marks the step ready and one that marks it not ready. Readiness
 * changes are forwarded back to the checker, and Finish destroys it. A target that cannot be found
 * gets no checker, so nothing here requests readiness.
 */
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using static UnityEngine.Object;

namespace Pelberia.Common.Procedures
{
    [Pelberia.Common.JsonEditor.DisplayTitle("Look At", "LookAt")]
    public class LookAtOperation : Operation
    {
        [Pelberia.Common.JsonEditor.HideNullOption]
        [Tooltip("Object for user to focus on")]
        public string Target = "";

        [Tooltip("Duration the user must look to complete the operation (in seconds).")]
        public float? Duration = null;

        /// <summary>
        /// Hidden in the editor and superseded by ProgressIndicatorHeightOffset, per its Obsolete
        /// message.
        /// </summary>
        [System.Obsolete("Offset has been replaced with a more simple float in ProgressIndicatorHeightOffset. This was done both for simplicity and to address an issue with the progress indicator offset being applied in an unintuitive way.")]
        [Pelberia.Common.JsonEditor.HideInEditor]
        public Vector3? ProgressIndicatorOffset = null;

        [Pelberia.Common.JsonEditor.Advanced]
        [Tooltip("Guidance highlight position offset from actual target")]
        public Vector3? HighlightOffset = null;

        [Pelberia.Common.JsonEditor.Advanced]
        [Tooltip("The progress indicator's vertical distance from actual target")]
        public float? ProgressIndicatorHeightOffset = null;

        public override System.Type GetHandler()
        {
            return typeof(LookAtOperationHandler);
        }


        /// <summary>
        /// Turns on all four highlight features as the overrides relevant to this operation.
        /// </summary>
        protected override Highlighting.HighlightOverrideSettings GetRelevantOverrides()
        {
            return new Highlighting.HighlightOverrideSettings
            {
                ShowHighlight = true,
                ShowPlacementIndicator = true,
                ShowProgressIndicator = true,
                ShowThroughGeometry = true
            };
        }
    }

    public class LookAtOperationHandler : BaseOperationHandler
    {
        public LookAtOperation Operation;

        private LookAtChecker _lookAtChecker;

        public LookAtOperationHandler(LookAtOperation operation) : base(operation)
        {
            this.Operation = operation;
        }

        public override async Task Start(ProcedurePlayer procedurePlayer, CancellationToken finishQuickly)
        {
            await base.Start(procedurePlayer, finishQuickly);

            var go = procedurePlayer.ReferenceManager.GetGameObject(Operation.Target);
            if (go != null)
            {
                _lookAtChecker = go.AddComponent<LookAtChecker>();
                // GrabbableHighlighter is passed by ref, so the checker can assign the base
                // handler's field directly.
                _lookAtChecker.Setup(procedurePlayer, go, Operation, finishQuickly, ref GrabbableHighlighter,
                    () => { RequestReadyToFinish(true); },
                    () => { RequestReadyToFinish(false); });
            }
        }

        public override void OnReadyToFinishChanged(bool ready, bool allReady)
        {
            base.OnReadyToFinishChanged(ready, allReady);

            // The checker exists only when the target was found in Start.
            if (_lookAtChecker != null)
            {
                _lookAtChecker.OnReadyToFinishChanged(ready, allReady);
            }
        }

        public override async Task Finish(Synergy.SynergyAppState.PlatformState.Type platform, bool onlyCleanup, CancellationToken cancellationToken)
        {
            if (_lookAtChecker != null)
            {
                Destroy(_lookAtChecker);
            }

            await base.Finish(platform, onlyCleanup, cancellationToken);
        }

        /// <summary>
        /// Empty body: a silent run of this step moves and records nothing.
        /// </summary>
        public override void SilentExecuteMainBody(ProcedurePlayer player)
        {
        }
    }
}
