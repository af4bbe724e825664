/*
 * Snaps the scale that the BoundsControlOverride on the same object proposes to a fixed uniform
 * value when its x component falls inside a band. It also holds the scale at its last
 * collision-free value while the dragged corner would pass through a collider outside this object.
 * OnScaleStarted records the starting pose and clears the drag direction, ScaleSnapping runs for
 * each proposed scale, and the result goes back through ApplyScale. The bounds are read from
 * BoundsOverride, with no BoxCollider fallback.
 */
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Input;
using UnityEngine;

namespace BelvoTo.Synergy.Common.MRTKIntegration
{
    public class MRTK_Scale_Snapping : MonoBehaviour
    {
        [SerializeField]
        private float _lowerEndScaleSnap;
        [SerializeField]
        private float _higherEndScaleSnap;
        /// <summary>
        /// Value used on all three axes when x lies strictly between the two limits.
        /// </summary>
        [SerializeField]
        private float _snapTo;
        private BoundsControlOverride _storedBoundingBoxRef;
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

        [SerializeField]
        private LayerMask _collisionMask = ~0;
        /// <summary>
        /// Start-of-gesture pose that DetermineCorner and DetermineDragDirection compare against.
        /// </summary>
        private Vector3 _originalPosition = Vector3.zero;
        private Vector3 _originalWorldCenter = Vector3.zero;
        private Quaternion _originalRotation = Quaternion.identity;
        private Vector3 _modifiedScale;
        private bool _isSnapping;
        private Vector3 _originalScale = Vector3.one;
        private Vector3 _lastValidScale = Vector3.one;

        private Vector3 _dragDirection = Vector3.one;
        private bool _dragDirectionFound;


        private void OnEnable()
        {
            _boundingBox.OnScalingReady += ScaleSnapping;
            _boundingBox.ScaleStarted.AddListener(OnScaleStarted);
            _boundingBox.ScaleStopped.AddListener(OnScaleEnded);
        }

        private void OnDisable()
        {
            _boundingBox.OnScalingReady -= ScaleSnapping;
            _boundingBox.ScaleStarted.RemoveListener(OnScaleStarted);
            _boundingBox.ScaleStopped.RemoveListener(OnScaleEnded);
        }

        /// <summary>
        /// Called when scaling starts
        /// </summary>
        private void OnScaleStarted()
        {
            _originalPosition = transform.position;
            _originalWorldCenter = transform.TransformPoint(_boundingBox.BoundsOverride.center);
            _originalRotation = transform.rotation;
            _originalScale = transform.localScale;
            _lastValidScale = _originalScale;
            _dragDirectionFound = false;

        }

        /// <summary>
        /// Called when scaling is stopped
        /// </summary>
        private void OnScaleEnded()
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

            // The comparisons are strict, so x equal to either limit is not snapped and passes
            // through unchanged, including any non-uniform scale. Example with limits 0.9 and 1.1
            // and _snapTo 1: x 1.05 becomes (1,1,1), while x 1.2 keeps its applied value.
            if (_modifiedScale.x > _lowerEndScaleSnap && _modifiedScale.x < _higherEndScaleSnap)
            {
                _isSnapping = true;
                _modifiedScale = Vector3.one * _snapTo;
            }
            // The collision limit runs after snapping, so it can undo a snap and return the last
            // valid scale.
            BoundsCheckLimitScale(ref _modifiedScale, ref _isSnapping);
            _boundingBox.ApplyScale(_modifiedScale, _isSnapping);
        }


        private void BoundsCheckLimitScale(ref Vector3 modifiedScale, ref bool isSnapping)
        {
            // Nothing is limited until the drag direction is known; shrinking, judged by
            // magnitude, is accepted without a raycast.
            DetermineDragDirection();
            if (!_dragDirectionFound) { return; }

            if (modifiedScale.magnitude < _lastValidScale.magnitude)
            {
                _lastValidScale = modifiedScale;
                return;
            }
            // Corner positions at the last valid scale and at the proposed scale, both from the
            // start pose. The ray between them starts 0.01 early and runs 0.02 further, so touches
            // at either end count.
            Vector3 cornerPositionOld = DetermineCorner(_boundingBox.BoundsOverride, _lastValidScale, _dragDirection);
            Vector3 cornerPosition = DetermineCorner(_boundingBox.BoundsOverride, modifiedScale, _dragDirection);

            DrawDebugCross(cornerPositionOld, Color.green);

            Debug.DrawLine(_originalPosition, _originalPosition + (3f * (cornerPosition - _originalPosition)), Color.magenta);
            Vector3 cornerPositionMovementDirection = cornerPosition - cornerPositionOld;
            float cornerPositionMovementDistance = cornerPositionMovementDirection.magnitude;
            cornerPositionMovementDirection.Normalize();
            Ray fromCornerToCorner = new Ray(cornerPositionOld - cornerPositionMovementDirection * 0.01f, cornerPositionMovementDirection);

            RaycastHit[] hits = Physics.RaycastAll(fromCornerToCorner, cornerPositionMovementDistance + 0.02f, _collisionMask);

            bool dismissCurrentTask = false;
            for (int i = 0; i < hits.Length; i++)
            {
                // Colliders in this object's own hierarchy never block.
                if (!hits[i].transform.IsChildOf(transform))
                {
                    dismissCurrentTask = true;
                    break;
                }
            }

            if (dismissCurrentTask)
            {
                DrawDebugCross(cornerPosition, Color.red);
                // Reverting also sets isSnapping, so ApplyScale receives the flag just as it does
                // for a snap.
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
        /// World position of the corner in cornerDirection at the given scale, with the opposite
        /// corner kept at its start-of-gesture position; only the ratio of scale.x to the original
        /// x sets the scaling factor.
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

                // Once per gesture, turns the offset between the local bounds center and the
                // recorded start center, re-expressed in local space, into a per-axis +1/-1
                // vector. The vector is flipped by the sign of the scale change so it points
                // toward the dragged corner whether the object grows or shrinks. Offsets of 0.01
                // or less leave the direction unknown.
                Vector3 currentWorldCenter = _boundingBox.BoundsOverride.center;
                Vector3 originalWorldCenterLocalspace = transform.InverseTransformPoint(_originalWorldCenter);
                _dragDirection = (currentWorldCenter - originalWorldCenterLocalspace);
                if (_dragDirection.magnitude > 0.01f)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        float axisDragDir = _dragDirection[i];
                        axisDragDir = Mathf.Sign(axisDragDir);
                        _dragDirection[i] = axisDragDir;
                    }

                    float dragSign = Mathf.Sign(transform.localScale.magnitude - _originalScale.magnitude);
                    _dragDirection *= dragSign;
                    _dragDirectionFound = true;
                }
            }
        }
    }
}
