using System;
using UnityEngine;

namespace BelvoTo.XRCore
{
    /// <summary>
    /// Snaps a value to the nearest multiple of a step once it comes within a threshold of it (a
    /// rotation to every 15 degrees, a move to every 10 centimetres). The multiple snapped to is
    /// handed out; 0 means the value was left as it was.
    /// </summary>
    [Serializable]
    public class MultipleOfValueSnapper
    {
        public enum AxisSnap
        {
            X,
            Y,
            Z,
        }

        [SerializeField, Tooltip("The values snap to multiples of this.")] private float _multiple = 15f;
        [SerializeField, Tooltip("How close to a multiple a value must come to snap to it.")] private float _threshold = 3f;

        public MultipleOfValueSnapper()
        {
        }

        public MultipleOfValueSnapper(float multiple, float threshold)
        {
            _multiple = multiple;
            _threshold = threshold;
        }

        public float GetSnappedValue(float value, out float snappedMultiple)
        {
            snappedMultiple = 0f;
            if (_multiple <= 0f)
            {
                return value;
            }
            float nearest = Mathf.Round(value / _multiple) * _multiple;
            if (Mathf.Abs(value - nearest) > _threshold)
            {
                return value;
            }
            snappedMultiple = nearest;
            return nearest;
        }

        /// <summary>Snaps each axis of the move from the start; the value is the largest multiple any axis snapped to.</summary>
        public Vector3 GetSnappedPosition(Vector3 start, Vector3 position, out Vector3 snappedOffset, out float value)
        {
            var offset = position - start;
            snappedOffset = new Vector3(
                GetSnappedValue(offset.x, out float x),
                GetSnappedValue(offset.y, out float y),
                GetSnappedValue(offset.z, out float z));
            value = Mathf.Max(Mathf.Abs(x), Mathf.Max(Mathf.Abs(y), Mathf.Abs(z)));
            return start + snappedOffset;
        }

        /// <summary>Snaps the rotation's angle about one axis (its other angles stay).</summary>
        public Quaternion GetSnappedRotation(Quaternion rotation, AxisSnap axis, out float greatestMultiple)
        {
            var euler = rotation.eulerAngles;
            float angle = axis == AxisSnap.X ? euler.x : axis == AxisSnap.Y ? euler.y : euler.z;
            // Angles come as 0 to 360; -180 to 180 lets a small turn either way snap to 0.
            angle = Mathf.Repeat(angle + 180f, 360f) - 180f;
            float snapped = GetSnappedValue(angle, out greatestMultiple);
            if (greatestMultiple == 0f)
            {
                return rotation;
            }
            switch (axis)
            {
                case AxisSnap.X:
                    euler.x = snapped;
                    break;
                case AxisSnap.Y:
                    euler.y = snapped;
                    break;
                default:
                    euler.z = snapped;
                    break;
            }
            return Quaternion.Euler(euler);
        }
    }
}
