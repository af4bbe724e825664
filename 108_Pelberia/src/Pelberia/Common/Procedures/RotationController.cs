/*
 * Animates a transform's local rotation toward a target over a set duration. The work is shared
 * with RotationInfo. Setup gets a controller on the target, and Begin snapshots the rotation into
 * a RotationInfo. A coroutine then feeds progress from 0 to 1 into RotationInfo.LerpTo each frame.
 * Looping repeats the motion, with optional ping-pong, and cancellation snaps the rotation to the
 * end. The completion callback fires once per Begin through TriggerEndAction.
 */
using System;
using System.Collections;
using System.Threading;
using UnityEngine;
using UnityEngine.Serialization;
using Time = UnityEngine.Time;
using BelvoTo.Utilities;
using Debug = UnityEngine.Debug;

namespace Pelberia.Common.Procedures
{
    public class RotationController : MonoBehaviour
    {
        private Transform _transform;
        private RotationInfo _rotationInfo;
        private ConfigurationAction.WrapMode _mode;
        private bool _loop;
        private float _duration;
        private bool _playBackwards;
        private Action _onRotationCompleted;
        private CancellationToken _finishQuickly;

        public static void Setup(GameObject target, GameObject parent, Quaternion desiredRotation, Vector3 lerpAxis,
            float totalDegrees, TransformConfigurationAction configuration,
            ProcedurePlayer procedurePlayer,
            CancellationToken finishQuickly,
            Action onRotationComplete = null)
        {
            // With no target, the completion callback runs at once so the caller is not left
            // waiting.
            if (target == null)
            {
                if (onRotationComplete != null)
                {
                    onRotationComplete();
                }

                return;
            }
            
            var rotationController = target.EnsureNonDisabledComponent<RotationController>();

            rotationController.Begin(desiredRotation, lerpAxis, totalDegrees, configuration, parent,
                onRotationComplete, procedurePlayer, finishQuickly);
        }

        private void Begin(Quaternion desiredRotation, Vector3 lerpAxis, float totalDegrees,
            TransformConfigurationAction configuration, GameObject parent,
            Action onTransformCompleted, ProcedurePlayer procedurePlayer, CancellationToken finishQuickly)
        {
            // A rotation already running on this object is snapped to its end and its callback
            // fired before the new one is set up.
            End(false);

            _transform = transform;
            _playBackwards = false;
            _finishQuickly = finishQuickly;
            _onRotationCompleted = onTransformCompleted;
            _rotationInfo = new RotationInfo(procedurePlayer, configuration, desiredRotation, lerpAxis, totalDegrees, parent, _transform);
            // The duration defaults to 0.75 seconds when none is configured.
            _duration = configuration.Duration ?? .75f;
            _loop = configuration.HasLoop();
            _mode = configuration.Mode.GetValueOrDefault();

            // When cancelled, the rotation is set directly to the desired value and completion
            // fires without animating.
            if (finishQuickly.IsCancellationRequested)
            {
                _transform.localRotation = desiredRotation;
                TriggerEndAction();
                return;
            }

            StartLerp();
        }

        private void StartLerp()
        {
            // An inactive object skips the animation and ends immediately with cleanup.
            if (gameObject.activeSelf == false)
            {
                End(true);
                return;
            }
            
            CoroutineRunner.StartCoroutine(Lerp(), this);
        }

        private void OnDestroy()
        {
            CoroutineRunner.StopAllCoroutines(this);
        }

        private void End(bool cleanUp)
        {
            // Snaps to full forward progress. The info is then cleared so a second End does not
            // apply it again.
            if (_rotationInfo != null)
            {
                _rotationInfo.LerpTo(1, false);
                _rotationInfo = null;
            }

            CoroutineRunner.StopAllCoroutines(this);

            if (cleanUp)
            {
                Destroy(this);
            }

            TriggerEndAction();
        }

        private void TriggerEndAction()
        {
            // The callback is cleared before it is invoked, so it runs at most once.
            var tempAction = _onRotationCompleted;
            _onRotationCompleted = null;
            tempAction?.Invoke();
        }

        private void UpdateProgress(float progress)
        {
            _rotationInfo.LerpTo(progress, _playBackwards);
        }

        private IEnumerator Lerp()
        {
            var time = 0f;
            while (time < _duration && (!_finishQuickly.IsCancellationRequested || _loop))
            {
                time += Time.deltaTime;
                // Looping uses linear progress, while a single run eases in and out. For example,
                // with a 0.75 s duration at time 0.1875, linear gives 0.25 and SmoothStep gives
                // 0.15625.
                var value = _loop ? Mathf.Lerp(0, 1, time / _duration) : Mathf.SmoothStep(0, 1, time / _duration);
                UpdateProgress(value);
                // At the end of a looping cycle, time wraps around (0.8 with a 0.75 duration
                // becomes 0.05). PingPong reverses direction each cycle.
                if (time >= _duration && _loop)
                {
                    if (_mode == ConfigurationAction.WrapMode.PingPong)
                    {
                        _playBackwards = !_playBackwards;
                    }

                    time = Mathf.Repeat(time, _duration);
                }

                yield return null;
            }
            
            // Cancellation stops a non-looping run, and End(true) then snaps it to its final
            // rotation.
            End(true);
        }
    }
}
