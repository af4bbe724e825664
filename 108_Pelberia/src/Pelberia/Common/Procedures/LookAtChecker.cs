/*
 * Tracks whether the user's head keeps looking at a target for a set duration, and drives the
 * highlight and the progress indicator while it does. Setup adds a new Highlighter to the target
 * and blocks drawing on any Highlighter already there. That existing Highlighter is handed back
 * through the ref argument. If the target has no collider, Setup adds a box collider. Each frame,
 * Update sphere-casts from the head and decides whether this target is the one being looked at. It
 * then calls durationFinished once the time is up, or lookUnFinished when a started look is
 * broken. OnDestroy removes the added highlighter and collider.
 */
using System;
using System.Linq;
using Pelberia.Common.Highlighting;
using Synergy.SynergyAppState;
using Pelberia.Common.Setup;
using UnityEngine;
using BelvoTo.Utilities;
using BelvoTo.XRCore;
using DG.Tweening;
using System.Threading;
using Pelberia.Common.JsonEditor;
using Object = UnityEngine.Object;

namespace Pelberia.Common.Procedures
{
    public class LookAtChecker : MonoBehaviour
    {
        private GameObject _lookAtTarget;
        private Highlighter _highlighter;
        private HighlightSettings _highlightSettings;
        private float _lookDuration;
        private double _lookStartTime;
        private bool _lookingStarted;
        private Action _durationFinished;
        private Action _lookUnFinished;
        private Transform _headTransform;
        private Collider _collider;
        private InteractivePlacementIndicator _interactivePlacementIndicator;
        private bool _mustHoldGrabbable;
        private GrabbableController _grabbableController;
        private CancellationToken _finishQuickly;
        private ProcedurePlayer _procedurePlayer;

        public void Setup(ProcedurePlayer procedurePlayer, GameObject lookAtTarget, LookAtOperation operation, CancellationToken finishQuickly, ref Highlighter grabbableHighlighter, Action durationFinished, Action lookUnFinished)
        {
            _procedurePlayer = procedurePlayer;
            _lookAtTarget = lookAtTarget;
            _finishQuickly = finishQuickly;
            _highlightSettings = _procedurePlayer.HighlightSettings;
            // The duration defaults to 1 second when the operation leaves it unset.
            _lookDuration = operation.Duration ?? 1;
            _durationFinished = durationFinished;
            _lookUnFinished = lookUnFinished;
            _headTransform = BaseXRDeviceManager.Instance.CameraRigHead;
            // Holding the grabbable is required only on HoloLens2 and only when the operation asks
            // for it; on other platforms the hold check always passes.
            _mustHoldGrabbable = (PlatformSpecificSetup.Instance.PlatformType == PlatformState.Type.HoloLens2) && (operation.MustHoldGrabbable ?? false);
            _grabbableController = _lookAtTarget.GetComponentInParent<GrabbableController>();

            // Only a Highlighter on the target object itself is found. Its drawing is blocked so
            // that it does not compete with the one added below.
            grabbableHighlighter = lookAtTarget.GetComponent<Highlighter>();
            if (grabbableHighlighter != null)
                grabbableHighlighter.UpdateBlockDrawing(true);

            _highlighter = _lookAtTarget.AddComponent<Highlighter>();
            _highlighter.SetupSettings(operation.GetOverridenSettings(_procedurePlayer.State.Procedure), operation.HighlightOffset, ProcedureVersioningUtils.SupportsBehaviour(ProcedureVersioningUtils.ProcedureBehaviourType.UseBoundsCenterAsHighlightPosition, procedurePlayer));
            _highlighter.SetupHighlightProgressIndicator(_highlightSettings, operation.ProgressIndicatorOffset ?? Vector3.zero, operation.ProgressIndicatorHeightOffset ?? 0.2f, ProgressIndicatorIcon.Eye);
            _interactivePlacementIndicator = _highlighter.SetupHighlightPlacementIndicator(_highlightSettings, false) as InteractivePlacementIndicator;

            _highlighter.EnableRegular(_highlightSettings);

            // Without any collider under the target the casts below could never hit it. The added
            // collider is kept in _collider, so OnDestroy removes only what was added here.
            if (lookAtTarget.GetComponentInChildren<Collider>() == null)
            {
                var newCollider = ProcedureColliderUtility.AddBoxCollider(lookAtTarget.transform);
                _collider = newCollider.newCollider;
                
                _procedurePlayer.VisualizeColliderIfEditor(_collider);
            }
        }

        private void Update()
        {
            if (_lookAtTarget == null)
                return;

            RaycastHit[] results;
            // A sphere of radius 0.2 is cast along the head's forward direction with no distance
            // limit. SphereCastAll returns hits in no guaranteed order, which is why they are
            // sorted by distance next.
            results = Physics.SphereCastAll(new Ray(_headTransform.position, _headTransform.forward), .2f, float.MaxValue);

            var mustHoldCheck = !_mustHoldGrabbable || (_grabbableController != null && _grabbableController.IsGrabbed);

            var orderedResults = results.OrderBy(result => result.distance).ToList();
            // A hit belongs to this target when the nearest LookAtChecker above its collider is
            // this instance. If there is no such hit, the default RaycastHit has a null collider.
            var colliderBelongingToTarget = orderedResults.FirstOrDefault(r => r.collider.GetComponentInParent<LookAtChecker>() == this);

            bool isTarget = false;
            if (colliderBelongingToTarget.collider != null)
            {
                // The nearest hit in the sphere is this target, so it counts as looked at.
                if (colliderBelongingToTarget.collider == orderedResults[0].collider)
                {
                    isTarget = true;
                }
                else
                {
                    // Something else is closer within the sphere. A thin ray toward the centre of
                    // this target's collider decides whether the target is really hidden or only
                    // grazed by the wider sphere.
                    Vector3 targetWorldPos = colliderBelongingToTarget.collider.transform.TransformPoint(BelvoTo.Utilities.Physics.ColliderUtilities.GetColliderCenter(colliderBelongingToTarget.collider));
                    if (Physics.Raycast(_headTransform.position, targetWorldPos - _headTransform.position, out var closestHitResult))
                    {
                        if (closestHitResult.collider.GetComponentInParent<LookAtChecker>() == this)
                            isTarget = true;
                    }
                }
            }
            
            if (mustHoldCheck && isTarget)
            {
                // On the first frame of looking, the start time is recorded and the regular
                // highlight is swapped for the hover highlight and the progress display.
                if (!_lookingStarted)
                {
                    _lookingStarted = true;
                    _lookStartTime = Time.timeAsDouble;
                    _highlighter.DisableRegular();
                    _highlighter.EnableHover(_highlightSettings);
                    _highlighter.UpdateProgressIndicatorDisplay(true);
                    _interactivePlacementIndicator?.OnHoverEnter();
                }

                // Lerp clamps the fraction to the range 0 to 1. Example: with a 2 second duration
                // and 0.5 seconds elapsed, the progress is 0.25.
                _highlighter.UpdateProgressIndicator(Mathf.Lerp(0, 1, (float)(Time.time - _lookStartTime) / _lookDuration));

                if (Time.time - _lookStartTime >= _lookDuration)
                {
                    _durationFinished.Invoke();
                    return;
                }
            }
            else if (_lookingStarted)
            {
                _lookingStarted = false;
                _highlighter.DisableHover();
                _highlighter.EnableRegular(_highlightSettings);
                _highlighter.UpdateProgressIndicatorDisplay(false);
                _interactivePlacementIndicator?.OnHoverExit();
                _lookUnFinished.Invoke();
            }
        }

        private void OnDestroy()
        {
            if (_highlighter != null)
            {
                _highlighter.DisableAll(false);
                Destroy(_highlighter);
            }

            if (_collider != null)
            {
                _procedurePlayer.DeVisualizeColliderIfEditor(_collider);
                Destroy(_collider);
            }
        }
        
        /// <summary>
        /// While not everyone is ready, the highlighter shows this operation's own readiness; once
        /// all are ready, its completion state is left unchanged.
        /// </summary>
        public void OnReadyToFinishChanged(bool ready, bool allReady)
        {
            if (_highlighter == null)
                return;
            
            if (!allReady)
                _highlighter.SetCompletion(ready);
        }
    }
}
