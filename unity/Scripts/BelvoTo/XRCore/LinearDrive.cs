/*
 * Keeps a grabbed handle on the segment between two transforms and reports its place as a value
 * from 0 to 1. Awake places it at the initial mapping. A pointer down claims the handle for that
 * one pointer. Each drag projects the pointer position plus the grab offset onto the segment and
 * moves the handle there, and pointer up releases it. Every change goes through SetMapping, which
 * moves the transform and then raises OnLinearMappingUpdated.
 */
using System;
using Microsoft.MixedReality.Toolkit.Input;
using UnityEngine;

namespace BelvoTo.XRCore
{
    /// <summary>
    /// A handle that slides along a line between two points when grabbed; its place on the line is
    /// the linear mapping, from 0 at the start to 1 at the end.
    /// </summary>
    public class LinearDrive : MonoBehaviour, IMixedRealityPointerHandler
    {
        [SerializeField] private Transform _startPosition;
        [SerializeField] private Transform _endPosition;
        [SerializeField, Range(0f, 1f)] private float _initialMapping;

        public event Action<float> OnLinearMappingUpdated;
        public event Action OnInteractionStarted;
        public event Action OnInteractionEnded;

        /// <summary>
        /// Only this pointer drives the handle until its pointer up; events from other pointers are
        /// ignored.
        /// </summary>
        private IMixedRealityPointer _pointer;
        private Vector3 _grabOffset;

        public float LinearMapping { get; private set; }

        private void Awake()
        {
            LinearMapping = _initialMapping;
            MoveToMapping();
        }

        /// <summary>Back to where the handle started, as if it had never been grabbed.</summary>
        public void ResetToOriginalState()
        {
            SetMapping(_initialMapping);
        }

        public void OnPointerDown(MixedRealityPointerEventData eventData)
        {
            if (_pointer != null || eventData.Pointer == null)
            {
                return;
            }
            _pointer = eventData.Pointer;
            // The handle keeps its distance from the pointer, so it doesn't jump to the pointer
            // when the grab starts.
            _grabOffset = transform.position - _pointer.Position;
            OnInteractionStarted?.Invoke();
            eventData.Use();
        }

        public void OnPointerDragged(MixedRealityPointerEventData eventData)
        {
            if (eventData.Pointer != _pointer || _pointer == null)
            {
                return;
            }
            SetMapping(MappingOf(_pointer.Position + _grabOffset));
            eventData.Use();
        }

        public void OnPointerUp(MixedRealityPointerEventData eventData)
        {
            if (eventData.Pointer != _pointer || _pointer == null)
            {
                return;
            }
            _pointer = null;
            OnInteractionEnded?.Invoke();
            eventData.Use();
        }

        public void OnPointerClicked(MixedRealityPointerEventData eventData)
        {
        }

        /// <summary>Where a point lies along the line, clamped to its ends.</summary>
        private float MappingOf(Vector3 point)
        {
            if (_startPosition == null || _endPosition == null)
            {
                // Without both ends the mapping stays as it is.
                return LinearMapping;
            }
            var line = _endPosition.position - _startPosition.position;
            float length = line.sqrMagnitude;
            // The dot product divided by the squared length gives the fraction along the line.
            // With start (0,0,0), end (2,0,0) and point (1.5,1,0), that is 3/4 = 0.75. Points past
            // either end clamp to 0 or 1, and ends at the same place give 0.
            return length < 1e-8f ? 0f : Mathf.Clamp01(Vector3.Dot(point - _startPosition.position, line) / length);
        }

        private void SetMapping(float mapping)
        {
            LinearMapping = mapping;
            MoveToMapping();
            OnLinearMappingUpdated?.Invoke(LinearMapping);
        }

        private void MoveToMapping()
        {
            if (_startPosition != null && _endPosition != null)
            {
                transform.position = Vector3.Lerp(_startPosition.position, _endPosition.position, LinearMapping);
            }
        }
    }
}
