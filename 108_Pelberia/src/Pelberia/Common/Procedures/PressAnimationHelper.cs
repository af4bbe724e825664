/*
 * Moves an object between a rest position and a pressed position offset along an axis, using
 * DOTween to drive a caller-supplied position setter over 0.25 seconds each way.
 * SetAxisAndDistance must run first with both values to enable Press and Release. Those two
 * methods kill or chain the press and release tweens, so a release asked for mid-press waits until
 * the press finishes.
 */
using System;
using DG.Tweening;
using UnityEngine;

namespace Pelberia.Common.Procedures
{
    public class PressAnimationHelper : MonoBehaviour
    {
        private Vector3 _startPosition;
        private Vector3 _targetPosition;
        private Tweener _pressTween;
        private Tweener _releaseTween;
        private Action<Vector3> _setPosition;

        private bool _enabled;

        /// <summary>
        /// Passing null for either axis or distance disables Press and Release. Example: rest
        /// (0,0,0), axis (0,0,1) and distance 0.01 give a target of (0,0,0.01).
        /// </summary>
        public void SetAxisAndDistance(Vector3? axis, float? distance, Action<Vector3> setPosition)
        {
            _enabled = axis != null && distance != null;
            if (!_enabled)
                return;

            // The rest position is only recaptured while nothing is animating, so a call during a
            // press does not take the displaced position as the new rest.
            if (!IsTweenActive(_pressTween) && !IsTweenActive(_releaseTween))
                _startPosition = transform.localPosition;
            _targetPosition = _startPosition + axis.Value * distance.Value;
            _setPosition = setPosition;
        }

        public void Press()
        {
            if (!_enabled)
                return;

            if (IsTweenActive(_pressTween))
                _pressTween.Kill();
            if (IsTweenActive(_releaseTween))
                _releaseTween.Kill();

            // Starts from the current position rather than the rest position, so pressing during a
            // release carries on from wherever the object is.
            Vector3 startPosition = transform.localPosition;
            Vector3 targetPosition = _targetPosition;
            _pressTween = DOTween.To(() => startPosition,
                (Vector3 v) => { _setPosition(v); }, targetPosition, 0.25f);
            _pressTween.onComplete = () => { _pressTween = null; };
        }

        public void Release(bool onlyCleanup = false)
        {
            if (!_enabled)
                return;

            if (IsTweenActive(_releaseTween))
            {
                _releaseTween.Kill();
                _releaseTween = null;
            }

            Vector3 startPosition = _targetPosition;
            Vector3 targetPosition = _startPosition;
            // Cleanup mode stops any press and snaps straight back to rest without animating.
            if (onlyCleanup)
            {
                if (IsTweenActive(_pressTween))
                {
                    _pressTween.Kill();
                    _pressTween = null;
                }

                _setPosition(targetPosition);
            }
            else
            {
                _releaseTween = DOTween.To(() => startPosition,
                    (Vector3 v) => { _setPosition(v); }, targetPosition, 0.25f);
                _releaseTween.onComplete = () => { _releaseTween = null; };
                // If a press is still running, the release is held paused and started from the
                // press tween's completion callback, so the two tweens never drive the setter at
                // the same time.
                if (IsTweenActive(_pressTween))
                {
                    _releaseTween.Pause();
                    _pressTween.onComplete += () => { _releaseTween.Play(); };
                }
            }
        }

        private bool IsTweenActive(Tweener tweener)
        {
            return tweener != null && tweener.active;
        }

        /// <summary>
        /// Kills running tweens so they stop invoking the setter once this component is gone.
        /// </summary>
        private void OnDestroy()
        {
            if (IsTweenActive(_pressTween))
                _pressTween.Kill();
            if (IsTweenActive(_releaseTween))
                _releaseTween.Kill();
        }
    }
}
