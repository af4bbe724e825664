/*
 * Each LateUpdate while listening, it keeps this object's local position on one axis between a
 * start and a destination and reports how far the object has travelled toward the destination.
 * StartListen supplies the range, the full distance, a dead zone and a callback. The callback
 * receives progress from 0 to 1 and whether the minimum distance has been reached. Nothing happens
 * until StartListen is called.
 */
using System;
using UnityEngine;

namespace Pelberia.Common.Procedures
{
    public class TransformOperationListener : MonoBehaviour
    {
        private bool _isListening;
        private Vector3 _start;
        private Vector3 _destination;
        private TransformOperation.TransformAxis _axis;
        private float _distance;
        private float _minimumDistance;
        private Action<float, bool> _progressUpdated;

        private void LateUpdate()
        {
            if (!_isListening)
            {
                return;
            }

            // Only the chosen axis is clamped; the default branch handles Z and any other value.
            switch (_axis)
            {
                case TransformOperation.TransformAxis.X:
                    {
                        var clampedValue = ClampValue(transform.localPosition.x, _start.x, _destination.x);
                        transform.localPosition = new Vector3(clampedValue, transform.localPosition.y, transform.localPosition.z);
                        break;
                    }
                case TransformOperation.TransformAxis.Y:
                    {
                        var clampedValue = ClampValue(transform.localPosition.y, _start.y, _destination.y);
                        transform.localPosition = new Vector3(transform.localPosition.x, clampedValue, transform.localPosition.z);
                        break;
                    }
                default:
                    {
                        var clampedValue = ClampValue(transform.localPosition.z, _start.z, _destination.z);
                        transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, clampedValue);
                        break;
                    }
            }

            // Progress is the projection of the displacement onto the start-to-destination
            // direction. Example: distance 0.1, dead zone 0.02 and a displacement of 0.09 along
            // that direction give progress 0.9 and a reached flag of true, since 0.09 ≥ 0.08.
            var distance = Vector3.Dot((_destination - _start).normalized, transform.localPosition - _start);
            var progression = Mathf.Clamp01(distance / _distance);
            _progressUpdated?.Invoke(progression, distance >= _minimumDistance);
        }

        private float ClampValue(float clampedValue, float startValue, float destinationValue)
        {
            // Clamp needs its lower bound first, so the bounds are swapped when the destination
            // lies below the start.
            if (startValue < destinationValue)
            {
                return Mathf.Clamp(clampedValue, startValue, destinationValue);   
            }

            return Mathf.Clamp(clampedValue, destinationValue, startValue);
        }

        public void StartListen(Vector3 start, Vector3 destination, float distance, float deadZone, TransformOperation.TransformAxis axis, Action<float, bool> progressUpdated)
        {
            _start = start;
            _distance = Mathf.Abs(distance);
            // A dead zone larger than the distance would make the threshold negative, so it falls
            // back to requiring the full distance. For example, distance 0.1 with dead zone 0.2
            // gives a threshold of 0.1.
            _minimumDistance = _distance - deadZone;
            if (_minimumDistance < 0)
            {
                _minimumDistance = _distance;
            }
            _destination = destination;
            _axis = axis;
            _progressUpdated = progressUpdated;
            _isListening = true;
        }
    }
}
