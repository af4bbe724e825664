using System.Collections;
using UnityEngine;

namespace Pelberia.Common.Multiplayer.Avatars
{
    /// <summary>
    /// Shapes an avatar's hand: each pose bends the fingers (and the thumb) by its own amount,
    /// blending from the pose before unless told to switch at once.
    /// </summary>
    public class AvatarHandPoseHandler : MonoBehaviour
    {
        [SerializeField] private Transform[] _fingers = new Transform[0];
        [SerializeField] private Transform _thumb;
        [SerializeField] private float _blendDuration = 0.15f;
        [SerializeField, Tooltip("Degrees a fully bent finger turns at each of its joints.")] private float _maxBend = 80f;

        private Coroutine _blend;
        private float _fingerCurl;
        private float _thumbCurl;

        public HandPose CurrentPose { get; private set; } = HandPose.DEFAULT_HAND;

        /// <summary>Whether the pose came from a grab point's override rather than the hand's own gesture.</summary>
        public bool IsOverride { get; private set; }

        public void SetPose(HandPose pose, bool instant, bool isOverride)
        {
            CurrentPose = pose;
            IsOverride = isOverride;
            var (finger, thumb) = Curl(pose);
            if (_blend != null)
            {
                StopCoroutine(_blend);
                _blend = null;
            }
            if (instant || !isActiveAndEnabled || _blendDuration <= 0f)
            {
                Apply(finger, thumb);
                return;
            }
            _blend = StartCoroutine(Blend(finger, thumb));
        }

        /// <summary>How far the fingers and the thumb are bent in a pose (0 open, 1 a fist).</summary>
        public static (float finger, float thumb) Curl(HandPose pose)
        {
            switch (pose)
            {
                case HandPose.Open:
                    return (0f, 0f);
                case HandPose.Ready:
                case HandPose.DEFAULT_HAND:
                    return (0.2f, 0.1f);
                case HandPose.Pinch:
                    return (0.5f, 0.6f);
                case HandPose.PushButton:
                case HandPose.RightHandPointing:
                    return (0.9f, 0.7f);
                case HandPose.Holding:
                    return (0.7f, 0.5f);
                case HandPose.Grab:
                    return (0.8f, 0.6f);
                case HandPose.HandClosed:
                    return (1f, 1f);
                default:
                    return (0.3f, 0.2f);
            }
        }

        private IEnumerator Blend(float finger, float thumb)
        {
            float startFinger = _fingerCurl;
            float startThumb = _thumbCurl;
            for (float t = 0f; t < _blendDuration; t += Time.deltaTime)
            {
                float k = t / _blendDuration;
                Apply(Mathf.Lerp(startFinger, finger, k), Mathf.Lerp(startThumb, thumb, k));
                yield return null;
            }
            Apply(finger, thumb);
            _blend = null;
        }

        private void Apply(float finger, float thumb)
        {
            _fingerCurl = finger;
            _thumbCurl = thumb;
            for (int i = 0; i < _fingers.Length; i++)
            {
                // A pointing hand keeps its index finger (the first) straight.
                float curl = i == 0 && (CurrentPose == HandPose.PushButton || CurrentPose == HandPose.RightHandPointing) ? 0f : finger;
                if (_fingers[i] != null)
                {
                    _fingers[i].localRotation = Quaternion.Euler(curl * _maxBend, 0f, 0f);
                }
            }
            if (_thumb != null)
            {
                _thumb.localRotation = Quaternion.Euler(0f, 0f, -thumb * _maxBend);
            }
        }
    }
}
