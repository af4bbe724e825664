/*
 * Filters the scale, rotation and translation that the BoundsControlOverride on the same object
 * proposes during a gesture, and sends the result back through ApplyScale, ConstraintRotation or
 * ConstraintTranslate. OnEnable subscribes the handlers to the control's start, stop, ready and
 * handle-grab events. The scaling and translation start handlers record the pose at the start of a
 * gesture, and the ready handlers later measure against that pose. Each proposed scale is made
 * uniform from its x component and is held at the last scale whose dragged corner did not sweep
 * through a collider outside this object's hierarchy. Changes in snap state trigger a short
 * controller rumble, and _snapped is shared by rotation and translation and is cleared when either
 * one stops.
 */
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.UI;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;
using BelvoTo.ContentSystem.Viewers;
using BelvoTo.Utilities;
using BelvoTo.XRCore;

namespace BelvoTo.Synergy.Common.MRTKIntegration
{
    [RequireComponent(typeof(BoundsControlOverride))]
    public class MRTK_RotationAndScaleSnapper : MonoBehaviour
    {
        /// <summary>
        /// Duration and amplitude passed to the device manager by every rumble in this class.
        /// </summary>
        [SerializeField]
        private float _rumbleDurationOnSnapping = 0.25f;
        [SerializeField]
        private float _rumbleAmplitudeOnSnapping = 0.25f;

        /// <summary>
        /// Scale x band used only by TriggerControllerRumble: a scale at or below the lower limit,
        /// or at or above the higher limit, arms the next rumble.
        /// </summary>
        [SerializeField]
        private float _lowerEndScaleSnap;
        [SerializeField]
        private float _higherEndScaleSnap;
        [SerializeField]
        private float _lowerTwoHandedScaleSnap;
        [SerializeField]
        private float _higherTwoHandedScaleSnap;
        /// <summary>
        /// Compared only after rounding, so with a value of 1 any scale x that rounds to 1 counts
        /// as reaching it.
        /// </summary>
        [SerializeField]
        private float _snapScaleTo;
        [SerializeField]
        private MultipleOfValueSnapper _rotationValueSnapper;
        [SerializeField]
        private MultipleOfValueSnapper _translationValueSnapper;
        [SerializeField]
        private MultipleOfValueSnapper _scaleValueSnapper;

        /// <summary>
        /// Layers tested by the corner raycast in BoundsCheckLimitScale; the default ~0 sets every
        /// bit, so all layers take part.
        /// </summary>
        [SerializeField]
        private LayerMask _collisionMask = ~0;
        private BoundsControlOverride _storedBoundingBoxRef;
        /// <summary>
        /// Fetched lazily and cached; RequireComponent ensures the component is on this object, and
        /// the cache is fetched again whenever Unity reports the stored reference as null.
        /// </summary>
        private BoundsControlOverride _boundingBox
        {
            get
            {
                if (_storedBoundingBoxRef == null)
                {
                    _storedBoundingBoxRef = GetComponent<BoundsControlOverride>();
                }
                return _storedBoundingBoxRef;
            }
        }

        private ObjectManipulatorOverride _storedObjectManipulatorRef;
        private ObjectManipulatorOverride _objectManipulator
        {
            get
            {
                if (_storedObjectManipulatorRef == null)
                {
                    _storedObjectManipulatorRef = GetComponent<ObjectManipulatorOverride>();
                }
                return _storedObjectManipulatorRef;
            }
        }

        /// <summary>
        /// Pose captured in OnScalingStarted; DetermineCorner and DetermineDragDirection measure
        /// the whole scale gesture against it, not against the previous frame.
        /// </summary>
        private Vector3 _originalPosition = Vector3.zero;
        private Vector3 _originalWorldCenter = Vector3.zero;
        private Quaternion _originalRotation = Quaternion.identity;
        private Vector3 _modifiedScale;
        private bool _isSnapping;
        private Vector3 _originalScale = Vector3.one;
        private bool _controllerRumble;
        /// <summary>
        /// Most recent scale that passed the collision test in this gesture; BoundsCheckLimitScale
        /// falls back to it when growing would hit something.
        /// </summary>
        private Vector3 _lastValidScale = Vector3.one;
        private Vector3 _originalScaleValueType;

        /// <summary>
        /// Per-axis sign, +1 or -1, of the corner being dragged relative to the box center; it is
        /// fixed once per scale gesture, when _dragDirectionFound becomes true.
        /// </summary>
        private Vector3 _dragDirection = Vector3.one;
        private bool _dragDirectionFound;

        private Quaternion _storedRotation;
        /// <summary>
        /// Last grabbed handle, set by OnHandleGrabbed; its cursor axis selects the axis that
        /// rotation snapping works on.
        /// </summary>
        private CursorContextInfo _currentHandleData;
        private Vector3 _translationStartPosition;
        /// <summary>
        /// Snap state shared by the rotation and translation handlers; it lets rumble fire only on
        /// a change of state, and it is reset when either gesture stops.
        /// </summary>
        private bool _snapped;
        /// <summary>
        /// Rotation held while _snapped is true, so the object stays at the snapped angle until the
        /// snapper stops reporting a snap.
        /// </summary>
        private Quaternion _snappedRotation;

        /// <summary>
        /// Each subscription here has a matching removal in OnDisable, so a disabled component gets
        /// no callbacks from the bounds control.
        /// </summary>
        private void OnEnable()
        {
            _boundingBox.OnScalingReady += ScaleSnapping;
            _boundingBox.ScaleStarted.AddListener(OnScalingStarted);
            _boundingBox.ScaleStopped.AddListener(OnScalingEnded);

            _boundingBox.OnRotationReady += RotationSnapping;

            _boundingBox.TranslateStarted.AddListener(OnTranslationStarted);
            _boundingBox.TranslateStopped.AddListener(OnTranslationStopped);
            _boundingBox.OnTranslationReady += TranslationSnapping;

            _boundingBox.RotateStarted.AddListener(OnRotationStarted);
            _boundingBox.RotateStopped.AddListener(OnRotationEnded);
            _boundingBox.OnHandleGrabbed += OnHandleGrabbed;
        }

        private void OnDisable()
        {
            _boundingBox.OnScalingReady -= ScaleSnapping;
            _boundingBox.ScaleStarted.RemoveListener(OnScalingStarted);
            _boundingBox.ScaleStopped.RemoveListener(OnScalingEnded);

            _boundingBox.OnRotationReady -= RotationSnapping;

            _boundingBox.TranslateStarted.RemoveListener(OnTranslationStarted);
            _boundingBox.TranslateStopped.RemoveListener(OnTranslationStopped);
            _boundingBox.OnTranslationReady -= TranslationSnapping;

            _boundingBox.OnRotationReady -= RotationSnapping;
            _boundingBox.RotateStarted.RemoveListener(OnRotationStarted);
            _boundingBox.RotateStopped.RemoveListener(OnRotationEnded);
            _boundingBox.OnHandleGrabbed -= OnHandleGrabbed;
        }

        /// <summary>
        /// Called when scaling starts
        /// </summary>
        private void OnScalingStarted()
        {
            _originalPosition = transform.position;
            // The center comes from BoundsOverride when one is set and from this object's
            // BoxCollider otherwise, the same fallback used in BoundsCheckLimitScale. It is stored
            // in world space so that DetermineDragDirection can later see how far it has shifted
            // in local space.
            _originalWorldCenter = transform.TransformPoint(_boundingBox.BoundsOverride == null ? GetComponent<BoxCollider>().center : _boundingBox.BoundsOverride.center);
            _originalRotation = transform.rotation;
            _originalScale = transform.localScale;
            _originalScaleValueType = new Vector3(transform.localScale.x, transform.localScale.y, transform.localScale.z);
            _lastValidScale = _originalScale;
            // Clearing the flag makes DetermineDragDirection find the dragged corner again for
            // this gesture.
            _dragDirectionFound = false;

        }

        /// <summary>
        /// Called when scaling is stopped
        /// </summary>
        private void OnScalingEnded()
        {
            _dragDirectionFound = false;
        }

        /// <summary>
        /// Scale Snapping Algorithmn 
        /// </summary>
        /// <param name="appliedScale">Applied Scale</param>
        /// <param name="pointer">Pointer that drives the scaling</param> 
        private void ScaleSnapping(Vector3 appliedScale, IMixedRealityPointer pointer)
        {
            _isSnapping = false;
            _modifiedScale = appliedScale;
            float value;
            // Only x goes through the snapper and is then copied to y and z, so the snapped scale
            // is uniform. Any nonzero out value counts as a snap. BoundsCheckLimitScale may then
            // swap in the last valid scale and force the flag to true before the scale is applied.
            // The rumble check runs last and reads the transform's current scale, not the value
            // just applied.
            _modifiedScale.x = _scaleValueSnapper.GetSnappedValue(_modifiedScale.x, out value);
            _modifiedScale = new Vector3(_modifiedScale.x, _modifiedScale.x, _modifiedScale.x);
            _isSnapping = value == 0 ? false : true;
            BoundsCheckLimitScale(ref _modifiedScale, ref _isSnapping);
            _boundingBox.ApplyScale(_modifiedScale, _isSnapping);
            TriggerControllerRumble(pointer);
        }

        private void OnHandleGrabbed(CursorContextInfo handleData)
        {
            // Stored so that RotationSnapping can snap about the grabbed handle's axis.
            _currentHandleData = handleData;
        }
        private void OnTranslationStarted()
        {
            // Origin that the translation snapper measures each proposed position against.
            _translationStartPosition = _boundingBox.transform.position;
        }

        private void OnTranslationStopped()
        {
            _snapped = false;
        }

        private void RotationSnapping(Vector3 point, Vector3 axis, float angle, IMixedRealityPointer pointer)
        {
            bool hasSnapped;
            // The proposed delta is built from the reported angle and axis, and the control's
            // RotationCollisionDetection decides whether it is used at all.
            Quaternion proposedRotation = Quaternion.AngleAxis(angle, axis);

            // If we are not going to collide with objects then rotate
            if (!_boundingBox.RotationCollisionDetection(point, axis, angle))
            {
                // Snap state changes only on a transition. Entering a snap rumbles once and stores
                // the snapped rotation, and while _snapped stays true _snappedRotation is left as
                // it is, so the object holds that angle. Once the snapper reports no snap, the
                // rotation follows the proposal again.
                SetAxisToSnapBasedOnHandleAxis(ref proposedRotation, out hasSnapped);
                // Snap if not and set a boolean to tell us we are snapped
                if (_snapped != hasSnapped)
                {
                    _snapped = hasSnapped;
                    if (hasSnapped) { LowLevelControllerRumble(pointer); _snappedRotation = proposedRotation; }
                }
                if (!_snapped)
                {
                    _snappedRotation = proposedRotation;
                }
                _boundingBox.ConstraintRotation = MixedRealityTransform.NewRotate(_snappedRotation);
            }
            else
            //If going to collide leave rotation as is
            {
                // When a collision is predicted, the constraint is set to the current world
                // rotation, so the object does not turn this frame.
                _boundingBox.ConstraintRotation = MixedRealityTransform.NewRotate(_boundingBox.transform.rotation);
            }
        }

        private void TranslationSnapping(Vector3 position, IMixedRealityPointer pointer)
        {
            // Any nonzero out value counts as a snap. Unlike rotation, this rumbles on every
            // change of state, both into and out of a snap.
            position = _translationValueSnapper.GetSnappedPosition(_translationStartPosition, position, out Vector3 snappedOffset, out float value);
            bool hasSnapped = value == 0 ? false : true;
            if (_snapped != hasSnapped)
            {
                _snapped = hasSnapped;
                LowLevelControllerRumble(pointer);
            }
            // Each axis is clamped between the control's min and max translation distances. Min
            // and Max make the order of the two bounds irrelevant: min.x 2 and max.x -1 clamp x to
            // the range -1 to 2. The clamp runs after snapping, so a clamped value may lie off the
            // snap grid.
            float x = Mathf.Clamp(position.x, Mathf.Min(_boundingBox.GetMinTranslationDistance.x, _boundingBox.GetMaxTranslationDistance.x), Mathf.Max(_boundingBox.GetMinTranslationDistance.x, _boundingBox.GetMaxTranslationDistance.x));
            float y = Mathf.Clamp(position.y, Mathf.Min(_boundingBox.GetMinTranslationDistance.y, _boundingBox.GetMaxTranslationDistance.y), Mathf.Max(_boundingBox.GetMinTranslationDistance.y, _boundingBox.GetMaxTranslationDistance.y));
            float z = Mathf.Clamp(position.z, Mathf.Min(_boundingBox.GetMinTranslationDistance.z, _boundingBox.GetMaxTranslationDistance.z), Mathf.Max(_boundingBox.GetMinTranslationDistance.z, _boundingBox.GetMaxTranslationDistance.z));
            position = new Vector3(x, y, z);
            _boundingBox.ConstraintTranslate = MixedRealityTransform.NewTranslate(position);

        }

        // Once rotation is set we clamp it to different snap angles
        private void SetAxisToSnapBasedOnHandleAxis(ref Quaternion setRotationSnapping, out bool hasSnapped)
        {
            float proposedGreatestMultiple = 0;
            // Only X, Y and Z are handled; for any other cursor axis the rotation is left as is
            // and proposedGreatestMultiple stays 0, so hasSnapped is false.
            switch (_currentHandleData.CurrentCursorAxis)
            {
                case (CursorContextInfo.CursorAxis.X):
                    setRotationSnapping = _rotationValueSnapper.GetSnappedRotation(setRotationSnapping, MultipleOfValueSnapper.AxisSnap.X, out proposedGreatestMultiple);
                    break;
                case (CursorContextInfo.CursorAxis.Y):
                    setRotationSnapping = _rotationValueSnapper.GetSnappedRotation(setRotationSnapping, MultipleOfValueSnapper.AxisSnap.Y, out proposedGreatestMultiple);
                    break;
                case (CursorContextInfo.CursorAxis.Z):
                    setRotationSnapping = _rotationValueSnapper.GetSnappedRotation(setRotationSnapping, MultipleOfValueSnapper.AxisSnap.Z, out proposedGreatestMultiple);
                    break;
            }
            hasSnapped = proposedGreatestMultiple == 0 ? false : true;
        }


        // Trigger controller rumble if snapping is going to happen
        private void TriggerControllerRumble(IMixedRealityPointer pointer)
        {
            // At or beyond either limit the rumble is armed and nothing else happens. Between the
            // limits, one rumble fires per arming when the rounded scale x equals the rounded
            // _snapScaleTo. Example with limits 0.5 and 2 and _snapScaleTo 1: scale 2.1 arms,
            // scale 1.2 rounds to 1 and rumbles, and later frames near 1 stay silent until the
            // scale leaves the band again.
            if (transform.localScale.x <= _lowerEndScaleSnap || transform.localScale.x >= _higherEndScaleSnap)
            {
                _controllerRumble = true;
                return;
            }
            if (Mathf.Round(transform.localScale.x) == Mathf.Round(_snapScaleTo))
            {
                if (!_controllerRumble) { return; }
                _controllerRumble = false;
                LowLevelControllerRumble(pointer);
            }
        }
        private void LowLevelControllerRumble(IMixedRealityPointer pointer)
        {
            // Rumbles only the controller of the hand that owns the pointer; if the handedness is
            // neither Left nor Right, both flags are false.
            Handedness pointerHandedness = HandPoseUtils.GetHandedness(pointer);
            MonoSingleton<BaseXRDeviceManager>.Instance.ActivateControllerRumble(_rumbleDurationOnSnapping, _rumbleAmplitudeOnSnapping, pointerHandedness == Handedness.Left, pointerHandedness == Handedness.Right);
        }

        private void BoundsCheckLimitScale(ref Vector3 modifiedScale, ref bool isSnapping)
        {
            // No limit applies until a drag direction is known for this gesture. Shrinking, judged
            // by vector magnitude, is accepted without a raycast and becomes the new last valid
            // scale.
            DetermineDragDirection();
            if (!_dragDirectionFound) { return; }

            if (modifiedScale.magnitude < _lastValidScale.magnitude)
            {
                _lastValidScale = modifiedScale;
                return;
            }
            // Dragged corner at the last valid scale and at the proposed scale, both computed from
            // the start-of-gesture pose rather than from the current transform.
            Vector3 cornerPositionOld = DetermineCorner(_boundingBox.BoundsOverride == null ? GetComponent<BoxCollider>() : _boundingBox.BoundsOverride, _lastValidScale, _dragDirection);
            Vector3 cornerPosition = DetermineCorner(_boundingBox.BoundsOverride == null ? GetComponent<BoxCollider>() : _boundingBox.BoundsOverride, modifiedScale, _dragDirection);

            DrawDebugCross(cornerPositionOld, Color.green);

            Debug.DrawLine(_originalPosition, _originalPosition + (3f * (cornerPosition - _originalPosition)), Color.magenta);
            Vector3 cornerPositionMovementDirection = cornerPosition - cornerPositionOld;
            float cornerPositionMovementDistance = cornerPositionMovementDirection.magnitude;
            cornerPositionMovementDirection.Normalize();
            // The ray starts 0.01 behind the old corner and runs 0.02 past the distance to the new
            // one, so colliders touching either end are still hit.
            Ray fromCornerToCorner = new Ray(cornerPositionOld - cornerPositionMovementDirection * 0.01f, cornerPositionMovementDirection);

            RaycastHit[] hits = Physics.RaycastAll(fromCornerToCorner, cornerPositionMovementDistance + 0.02f, _collisionMask);

            bool dismissCurrentTask = false;
            for (int i = 0; i < hits.Length; i++)
            {
                // Hits on this object or its children are ignored; any other hit rejects the step.
                if (!hits[i].transform.IsChildOf(transform))
                {
                    dismissCurrentTask = true;
                    break;
                }
            }

            // A rejected step reverts to the last valid scale and passes isSnapping to ApplyScale
            // as true, the same flag that a snap sets.
            if (dismissCurrentTask)
            {
                DrawDebugCross(cornerPosition, Color.red);
                modifiedScale = _lastValidScale;
                isSnapping = true;
            }
            else
            {
                DrawDebugCross(cornerPosition, Color.blue);
                _lastValidScale = modifiedScale;
            }
        }



        private void DrawDebugCross(Vector3 pos, Color col)
        {
            Debug.DrawLine(pos - Vector3.right * 0.1f, pos + Vector3.right * 0.1f, col);
            Debug.DrawLine(pos - Vector3.up * 0.1f, pos + Vector3.up * 0.1f, col);
            Debug.DrawLine(pos - Vector3.forward * 0.1f, pos + Vector3.forward * 0.1f, col);
        }

        /// <summary>
        /// Returns the world position of the corner in cornerDirection at a given scale, with the
        /// opposite corner held where it was at the start of the gesture. The new object position
        /// is that fixed corner plus the original position's offset from it, scaled by scale.x /
        /// _originalScale.x. Example: a box centered at 0 with size 2, original position 0,
        /// identity rotation, scale 1 and direction (1,1,1) gives a fixed corner at (-1,-1,-1); at
        /// scale 2 the position becomes (1,1,1) and the returned corner is (3,3,3).
        /// </summary>
        private Vector3 DetermineCorner(BoxCollider box, Vector3 scale, Vector3 cornerDirection)
        {
            Bounds unscaledBox = new Bounds(box.center, box.size);

            
            float scaleFactor = scale.x / _originalScale.x;

            Vector3 distanceOriginalCenterToCorner = Vector3.Scale(unscaledBox.extents, cornerDirection);
           
            Vector3 originalRotationCenter = _originalPosition + (_originalRotation * Vector3.Scale(unscaledBox.center - distanceOriginalCenterToCorner, _originalScale));
            Vector3 newPosition = (_originalPosition * scaleFactor) + ((1 - scaleFactor) * originalRotationCenter);
            Vector3 targetLocal = unscaledBox.center + distanceOriginalCenterToCorner;
            Vector3 targetWorld = Matrix4x4.TRS(newPosition, _originalRotation, scale).MultiplyPoint(targetLocal);

            DrawDebugCross(newPosition, Color.white);
            return targetWorld;

        }

        private void DetermineDragDirection()
        {
            if (!_dragDirectionFound)
            {
                // Compares the local bounds center with the recorded start center, now expressed
                // in the current local space. Scaling about a fixed point shifts the start center
                // along the line to the dragged corner. Until the shift exceeds 0.01 local units
                // the direction stays unknown and the collision limit is skipped.
                Vector3 currentWorldCenter = _boundingBox.BoundsOverride == null ? GetComponent<BoxCollider>().center : _boundingBox.BoundsOverride.center;
                Vector3 originalWorldCenterLocalspace = transform.InverseTransformPoint(_originalWorldCenter);
                _dragDirection = (currentWorldCenter - originalWorldCenterLocalspace);
                if (_dragDirection.magnitude > 0.01f)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        // Mathf.Sign returns +1 for 0, so an axis with no offset still becomes +1
                        // and every component ends as +1 or -1.
                        float axisDragDir = _dragDirection[i];
                        axisDragDir = Mathf.Sign(axisDragDir);
                        _dragDirection[i] = axisDragDir;
                    }

                    // The shift reverses between growing and shrinking, so multiplying by the sign
                    // of the change in scale magnitude keeps the vector pointing toward the
                    // dragged corner in both cases.
                    float dragSign = Mathf.Sign(transform.localScale.magnitude - _originalScale.magnitude);
                    _dragDirection *= dragSign;
                    _dragDirectionFound = true;
                }
            }
        }

        private void OnRotationStarted()
        {
        }


        private void OnRotationEnded()
        {
            // Clears the shared snap state so the next rotation or translation starts unsnapped.
            _snapped = false;
        }
    }
}
