/*
 * Runs one press step of a procedure against a target object. Start finds the target, adds a
 * highlighter, a hand-pose override, an interaction helper, a freeze constraint and a press
 * animation helper to it, and wires the helper's start, end and hover callbacks. A press either
 * hands off to a caller-supplied finish callback, or plays the press animation and becomes ready
 * at once or after a timed hold that drives a progress indicator. Ending a press stops the hold,
 * releases the animation and withdraws readiness. On mixed-reality platforms a grabbable parent
 * may have to be held before pressing counts, and its GrabbableUpdated event gates highlighting
 * and pressing. CleanUp reverses what Start attached, while SilentExecuteMainBody moves the target
 * straight to its pressed position and records a transform revert.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Input;
using Pelberia.Common.Highlighting;
using Pelberia.Common.Multiplayer.Avatars;
using Pelberia.Common.Multiplayer.Planning;
using Pelberia.Common.Setup;
using Synergy.SynergyAppState;
using UnityEngine;
using BelvoTo.Synergy.Common.MRTKIntegration;
using BelvoTo.Utilities;

namespace Pelberia.Common.Procedures
{
    public class PressOperationHandler : BaseOperationHandler
    {
        /// <summary>
        /// Operation data read throughout the handler; both constructors set it.
        /// </summary>
        public PressOperation Operation;
        private Highlighter _highlighter;
        private HighlightSettings _highlightSettings;
        private GameObject _objectToPress;
        /// <summary>
        /// Handle of the running hold coroutine, or null when no timed hold is in progress;
        /// OnManipulationEnded and CleanUp check it before stopping the coroutine.
        /// </summary>
        private Coroutine _pressAndHold;
        private ObjectInteractionHelper _objectInteractionHelper;
        private FreezeTransformConstraint _freezeTransformConstraint;
        private MRTK_HandPoseOverrider _handPoseOverrider;

        /// <summary>
        /// Decides both whether Start subscribes to GrabbableUpdated and whether CleanUp
        /// unsubscribes, so the two stay paired.
        /// </summary>
        private bool _mustHoldGrabbable;
        private GrabbableController _grabbableController;
        /// <summary>
        /// When set, starting a press calls this instead of running the animation and readiness
        /// logic.
        /// </summary>
        private readonly Action _finishRequestedCallback;
        
        /// <summary>
        /// When set, ending a press calls this instead of RequestReadyToFinish(false).
        /// </summary>
        private readonly Action _cancelFinishCallback;
        /// <summary>
        /// Set by the hover callbacks given to the interaction helper and read when the grabbable
        /// becomes held.
        /// </summary>
        private bool _hoveringTarget;
        private InteractivePlacementIndicator _placementIndicator;
        private PressAnimationHelper _pressAnimationHelper;

        public PressOperationHandler(PressOperation operation) : base(operation)
        {
            Operation = operation;
        }

        /// <summary>
        /// cancelFinishCallback may be left out, in which case ending a press falls back to
        /// RequestReadyToFinish(false).
        /// </summary>
        public PressOperationHandler(PressOperation operation, Action finishRequestedCallback, Action cancelFinishCallback = null) : base(operation)
        {
            Operation = operation;
            _finishRequestedCallback = finishRequestedCallback;
            _cancelFinishCallback = cancelFinishCallback;
        }

        public override async Task Start(ProcedurePlayer procedurePlayer, CancellationToken finishQuickly)
        {
            await base.Start(procedurePlayer, finishQuickly);

            _objectToPress = procedurePlayer.ReferenceManager.GetGameObject(Operation.Target);
            
            // Without a target nothing is attached or subscribed, so no interaction callback is
            // ever wired for this run.
            if (_objectToPress == null)
            {
                return;
            }
            
            // MustHoldGrabbable is nullable, so the comparison with true treats null as false; off
            // the MR platform holding is never required.
            _mustHoldGrabbable = (PlatformSpecificSetup.Instance.PlatformType == PlatformState.Type.Mr) && Operation.MustHoldGrabbable == true;
            // The controller is searched on the target and its parents, so a pressable part of a
            // larger grabbable object finds the grabbable's controller.
            _grabbableController = _objectToPress.GetComponentInParent<GrabbableController>();
            
            if (_mustHoldGrabbable && _grabbableController != null) _grabbableController.GrabbableUpdated += OnGrabbableUpdated;


            // A Highlighter already on the target is kept in GrabbableHighlighter and its drawing
            // blocked, before a separate Highlighter for this step is added below.
            GrabbableHighlighter = _objectToPress.GetComponent<Highlighter>();
            if (GrabbableHighlighter != null) GrabbableHighlighter.UpdateBlockDrawing(true, true);
            
            _highlighter = _objectToPress.AddComponent<Highlighter>();
            
            _highlightSettings = procedurePlayer.HighlightSettings;
            
            _highlighter.SetupSettings(Operation.GetOverridenSettings(procedurePlayer.State.Procedure), Operation.HighlightOffset, ProcedureVersioningUtils.SupportsBehaviour(ProcedureVersioningUtils.ProcedureBehaviourType.UseBoundsCenterAsHighlightPosition, procedurePlayer));
            
            // The progress indicator exists only for timed presses; unset offsets default to zero
            // and a height offset of 0.2.
            if (Operation.Duration != null)
            {
                _highlighter.SetupHighlightProgressIndicator(_highlightSettings, Operation.ProgressIndicatorOffset ?? Vector3.zero, Operation.ProgressIndicatorHeightOffset ?? 0.2f, ProgressIndicatorIcon.Press);
            }

            // The cast gives null when the indicator is not interactive, which is why the hover
            // callbacks check for null.
            _placementIndicator = _highlighter.SetupHighlightPlacementIndicator(_highlightSettings, false) as
                InteractivePlacementIndicator;
            
            // An unset press type defaults to distance press, and whether it is one is also passed
            // as the last argument of the hand pose setup.
            var pressInteractionType = Operation.PressType ?? PressOperation.PressInteractionType.DistancePress;

            _handPoseOverrider = _objectToPress.AddComponent<MRTK_HandPoseOverrider>();
            _handPoseOverrider.Setup(Operation.HandPoseType, null, null, pressInteractionType == PressOperation.PressInteractionType.DistancePress);

            _objectInteractionHelper = _objectToPress.EnsureComponent<ObjectInteractionHelper>();
            // The start and end lambdas drop the pointer argument and forward to the manipulation
            // handlers; the last two record hover and forward it to the placement indicator.
            _objectInteractionHelper.Setup(
                procedurePlayer,
                _objectToPress,
                _highlighter, 
                _highlightSettings, 
                true, 
                false,
                pressInteractionType,
                _ => OnManipulationStarted(),
                _ => OnManipulationEnded(), 
                () => { _hoveringTarget = true; if (_placementIndicator != null) _placementIndicator.OnHoverEnter(); },
                () => { _hoveringTarget = false; if (_placementIndicator != null) _placementIndicator.OnHoverExit(); });

            _freezeTransformConstraint = _objectToPress.EnsureComponent<FreezeTransformConstraint>();
            _highlighter.EnableRegular(_highlightSettings);

            _pressAnimationHelper = _objectToPress.EnsureComponent<PressAnimationHelper>();
            // SetPosition is passed as the position callback so every animated position also
            // updates the freeze constraint.
            _pressAnimationHelper.SetAxisAndDistance(Operation.Axis, Operation.Distance, SetPosition);

            // When holding is required but nothing is held yet, the highlight is blocked and near
            // grabbables disabled until OnGrabbableUpdated reports a hold.
            if (_grabbableController!= null && !_grabbableController.IsGrabbed && _mustHoldGrabbable)
            {
                _highlighter.UpdateBlockDrawing(true, true);
                _objectInteractionHelper.UpdateNearGrabbablesState(false);
            }
        }

        /// <summary>
        /// Releasing the grabbable counts as ending the press, so a running hold is aborted and
        /// readiness withdrawn; gaining the hold while not hovering sends the placement indicator a
        /// hover exit.
        /// </summary>
        private void OnGrabbableUpdated(bool held, IMixedRealityPointer _)
        {
            _highlighter.UpdateBlockDrawing(!held, true);
            _objectInteractionHelper.UpdateNearGrabbablesState(held);

            if (!held)
            {
                OnManipulationEnded(false);
            }
            else
            {
                if (!_hoveringTarget)
                {
                    _placementIndicator?.OnHoverExit();
                }
            }
        }

        /// <summary>
        /// Runs on every end or release, even when no press started, so readiness is withdrawn (or
        /// the cancel callback called) each time.
        /// </summary>
        private void OnManipulationEnded(bool _ = false)
        {
            if (_pressAndHold != null)
            {
                CoroutineRunner.StopCoroutine(_pressAndHold, this);
            }
            
            _highlighter.UpdateProgressIndicatorDisplay(false, true);
            _pressAndHold = null;
            _pressAnimationHelper?.Release();
            if (_cancelFinishCallback != null)
            {
                _cancelFinishCallback();
            }
            else
            {
                RequestReadyToFinish(false);
            }
        }

        /// <summary>
        /// Ignored while a required grabbable is missing or not grabbed. Untimed presses request
        /// ready immediately; timed ones show the progress indicator and start the hold coroutine.
        /// </summary>
        private void OnManipulationStarted(IMixedRealityPointer _ = null)
        {
            if (_mustHoldGrabbable && (_grabbableController == null || !_grabbableController.IsGrabbed))
            {
                return;
            }
            
            if (_finishRequestedCallback != null)
            {
                _finishRequestedCallback();
            }
            else
            {
                if (Operation.Duration != null)
                {
                    _pressAnimationHelper.Press();
                    _highlighter.UpdateProgressIndicatorDisplay(true, true);
                    _pressAndHold = CoroutineRunner.StartCoroutine(PressAndHold(Operation.Duration.Value), this);
                }
                else
                {
                    _pressAnimationHelper.Press();
                    RequestReadyToFinish(true);
                }
            }
        }
        
        /// <summary>
        /// Keeps the freeze constraint's local position in step with the transform whenever the
        /// constraint exists.
        /// </summary>
        private void SetPosition(Vector3 position)
        {
            if (_freezeTransformConstraint != null)
            {
                _freezeTransformConstraint.SetLocalPosition(position);
            }
            
            _objectToPress.transform.localPosition = position;
        }
        
        /// <summary>
        /// Progress is elapsed time divided by the duration, clamped to 0..1, with Epsilon guarding
        /// a zero duration. The loop ends on the first frame after the duration has passed; for 2
        /// seconds at 60 frames per second that is about 121 frames.
        /// </summary>
        private System.Collections.IEnumerator PressAndHold(float duration)
        {
            var lookStartTime = Time.timeSinceLevelLoadAsDouble;

            float diff;
            do
            {
                diff = (float)(Time.timeSinceLevelLoadAsDouble - lookStartTime);
                _highlighter.UpdateProgressIndicator(Mathf.Clamp01(diff / Mathf.Max(Mathf.Epsilon, Operation.Duration.Value)));
                yield return null;
            }
            while (diff <= Operation.Duration.Value);

            // Cleared before requesting ready so a later end or cleanup does not try to stop a
            // finished coroutine.
            _pressAndHold = null;
            RequestReadyToFinish(true);
        }
        
        public override async Task Finish(PlatformState.Type platform, bool onlyCleanup,
            CancellationToken cancellationToken)
        {
            // Cleanup runs before the base Finish is awaited.
            CleanUp(onlyCleanup);
            await base.Finish(platform, onlyCleanup, cancellationToken);
        }
        
        public override void OnReadyToFinishChanged(bool ready, bool allReady)
        {
            base.OnReadyToFinishChanged(ready, allReady);
            // The null check covers a Start that returned early because no target was found.
            if (_highlighter != null)
            {
                _highlighter.SetCompletion(ready);
            }
        }
        
        public override void CleanUp(bool onlyCleanup)
        {
            _highlighter?.DisableAll();
            // Unsubscribes under the same condition Start used to subscribe.
            if (_mustHoldGrabbable && _grabbableController != null) _grabbableController.GrabbableUpdated -= OnGrabbableUpdated;
            if (_pressAndHold != null)
            {
                CoroutineRunner.StopCoroutine(_pressAndHold, this);
                _pressAndHold = null;
            }

            // The animation helper is released, not destroyed, unlike the components below.
            _pressAnimationHelper?.Release(onlyCleanup);
            
            // EnsureComponent may have returned a component that was already on the target; it is
            // destroyed here all the same.
            UnityEngine.Object.Destroy(_freezeTransformConstraint);
            
            UnityEngine.Object.Destroy(_objectInteractionHelper);
            UnityEngine.Object.Destroy(_highlighter);
            UnityEngine.Object.Destroy(_handPoseOverrider);
            
            base.CleanUp(onlyCleanup);
        }
        
        /// <summary>
        /// Applies the press without interaction: records a transform revert first, then shifts the
        /// local position by Distance times Axis when both are set. For example, axis (0,0,1) and
        /// distance 0.01 move the target 0.01 along local z.
        /// </summary>
        public override void SilentExecuteMainBody(ProcedurePlayer player)
        {
            var revertRecord = player.History.GetOperationRecord(Operation);
            _objectToPress = player.ReferenceManager.GetGameObject(Operation.Target, true);
            
            if (_objectToPress == null)
            {
                return;
            }
            
            revertRecord.RollbackActions.Add(new RevertTransform(_objectToPress.transform));
            
            var objectTransform = _objectToPress.transform;
            var pos = objectTransform.localPosition;
            
            if (Operation.Axis != null && Operation.Distance != null)
            {
                pos += Operation.Distance.Value * Operation.Axis.Value;
            }
            
            objectTransform.localPosition = pos;
            // Signals the player that transforms were moved by this silent execution.
            player.TransformsChanged = true;
        }

        /// <summary>
        /// Records the current transform as a stop-edit action, then reverts the most recently
        /// added rollback action; Last() throws if the record has no rollback actions.
        /// </summary>
        public override void CleanupAfterEdit(ProcedurePlayer player)
        {
            base.CleanupAfterEdit(player);
            var revertRecord = player.History.GetOperationRecord(Operation);
            _objectToPress = player.ReferenceManager.GetGameObject(Operation.Target, true);
            
            if (_objectToPress == null)
            {
                return;
            }
            
            revertRecord.StopEditActions.Add(new RevertTransform(_objectToPress.transform));

            revertRecord.RollbackActions.Last().Revert(player);
        }
    }
}
