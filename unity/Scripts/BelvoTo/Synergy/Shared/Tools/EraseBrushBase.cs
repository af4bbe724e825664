/*
 * Grab marks the eraser held, stops any glide still running and raises the shared grabbed event.
 * While it is held, each frame erases at the tip, or at the eraser's own position when no tip is
 * set. EraseAt scans every LineRenderer under each drawing surface in the scene and destroys a
 * stroke once any of its points lies within the radius. Release clears the hold, raises the
 * released event and, when a return target is set, glides the eraser there.
 */
using System.Collections;
using BelvoTo.ContentSystem.Drawing;
using UnityEngine;

namespace BelvoTo.Synergy.Shared.Tools
{
    /// <summary>
    /// The eraser: while held, the strokes its tip touches are removed; let go, it glides back to
    /// the menu button it came from.
    /// </summary>
    public class EraseBrushBase : ToolWrapperBase
    {
        [SerializeField] private Transform _tip;
        [SerializeField] private float _radius = 0.03f;
        [SerializeField] private float _returnDuration = 0.3f;
        [SerializeField] private Transform _lerpBackToPosition;

        public Transform LerpBackToPosition { get => _lerpBackToPosition; set => _lerpBackToPosition = value; }

        public bool IsHeld { get; private set; }

        public void Grab()
        {
            IsHeld = true;
            // Stops a glide left over from an earlier release, which would otherwise keep pulling
            // the eraser away from the hand.
            StopAllCoroutines();
            ToolGrabbed();
        }

        public void Release()
        {
            IsHeld = false;
            ToolReleased();
            if (_lerpBackToPosition != null)
            {
                StartCoroutine(ReturnToButton());
            }
        }

        private void Update()
        {
            if (IsHeld)
            {
                EraseAt((_tip != null ? _tip : transform).position);
            }
        }

        /// <summary>Removes the strokes that pass within the eraser's radius of the point.</summary>
        public int EraseAt(Vector3 point)
        {
            int erased = 0;
            foreach (var surface in FindObjectsOfType<DrawingSurfaceReference>())
            {
                foreach (var stroke in surface.GetComponentsInChildren<LineRenderer>())
                {
                    for (int i = 0; i < stroke.positionCount; i++)
                    {
                        // Local-space line points are turned into world space so they can be
                        // compared with the world-space point.
                        var position = stroke.useWorldSpace ? stroke.GetPosition(i) : stroke.transform.TransformPoint(stroke.GetPosition(i));
                        if (Vector3.Distance(position, point) <= _radius)
                        {
                            Destroy(stroke.gameObject);
                            erased++;
                            // Once a stroke is destroyed, its remaining points are skipped, so
                            // each stroke counts at most once per call.
                            break;
                        }
                    }
                }
            }
            return erased;
        }

        private IEnumerator ReturnToButton()
        {
            var start = transform.position;
            // With a duration of 0.3 at 60 frames per second, this runs about 18 frames as
            // t/duration climbs towards 1. The closing assignment then snaps to the exact target;
            // a zero duration skips the loop and snaps at once.
            for (float t = 0f; t < _returnDuration; t += Time.deltaTime)
            {
                transform.position = Vector3.Lerp(start, _lerpBackToPosition.position, t / _returnDuration);
                yield return null;
            }
            transform.position = _lerpBackToPosition.position;
        }
    }
}
