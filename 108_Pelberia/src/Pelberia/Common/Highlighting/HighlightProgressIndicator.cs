/*
 * Places and drives a world-space progress marker made of an icon, an outline and a fill image.
 * Setup builds the icon lookup, picks the viewer's head transform for the platform, stores offsets
 * and colours, and leaves the object inactive for the caller to show later. The caller then
 * positions it with SetPosition, fills the outline with AnimateIndicator and switches between
 * progress and complete colours with SetCompletion. Every frame LateUpdate turns it about the
 * vertical axis to face along the line from the viewer's head.
 */
using System;
using System.Collections.Generic;
using Synergy.SynergyAppState;
using Synergy.StateManager;
using UnityEngine;
using UnityEngine.UI;
using BelvoTo.Utilities;
using BelvoTo.XRCore;

namespace Pelberia.Common.Highlighting
{
    public class HighlightProgressIndicator : MonoBehaviour
    {
        [SerializeField]
        private List<ProgressIndicatorIconSet> _iconSets = new List<ProgressIndicatorIconSet>();
        [SerializeField]
        private Image _indicator = default;
        [SerializeField]
        private Image _outline = default;
        [SerializeField]
        private Image _icon = default;

        private Transform _socketTransform;
        /// <summary>
        /// Rebuilt from _iconSets on every Setup; SetIcon can only find icons that are in it.
        /// </summary>
        private Dictionary<ProgressIndicatorIcon, Sprite> _iconDictionary = new Dictionary<ProgressIndicatorIcon, Sprite>();
        /// <summary>
        /// Assigned only in Setup, so LateUpdate requires Setup to have run first.
        /// </summary>
        private Transform _headTransform;
        private Transform _targetTransform;
        private Vector3 _offset;
        private Vector3 _baseOffset;
        private Color _progressColor = Color.white;
        private Color _completeColor = Color.orange;
        private float _heightOffset;

        public const float DEFAULT_HEIGHT_OFFSET = 0.2f;
        public const float DEFAULT_DURATION = .5f;
        public const float DEFAULT_LOOK_DURATION = 1;
        public const float DEFAULT_PRESS_DURATION = 1;

        private const string CLASSNAME = "HighlightProgressIndicator";

        private void LateUpdate()
        {
            // Zeroing y leaves only a turn about the up axis, so the marker does not tilt when the
            // head is above or below it.
            Vector3 pos = transform.position - _headTransform.position;
            pos.y = 0;
            transform.rotation = Quaternion.LookRotation(pos, Vector3.up);
        }

        public void Setup(Transform socketTransform, ProgressIndicatorIcon desiredIcon, Vector3 offset, Vector3 baseOffset, float heightOffset, Transform target, Color color, Color completeColor)
        {
            // Clearing first lets Setup run again without adding duplicate keys; two entries in
            // _iconSets with the same Icon still make Add throw.
            _iconDictionary.Clear();

            foreach (var iconSet in _iconSets)
            {
                _iconDictionary.Add(iconSet.Icon, iconSet.Sprite);
            }

            PlatformState platform = SynergyStateManager.GetSingleton<PlatformState>(false);
            // On 2D platforms the main camera serves as the head; otherwise the XR rig's head
            // transform is used.
            _headTransform = platform.Is2dPlatform ? Camera.main.transform : BaseXRDeviceManager.Instance.CameraRigHead;

            gameObject.SetActive(false);
            SetOffsets(socketTransform, offset, baseOffset, heightOffset, target);
            SetIcon(desiredIcon);
            SetMainColors(color, completeColor);
            // Starts in the in-progress colours; SetCompletion switches to _completeColor later.
            SetColors(_progressColor, _progressColor);
        }

        public void SetOffsets(Transform socketTransform, Vector3 offset, Vector3 baseOffset, float heightOffset, Transform target)
        {
            _socketTransform = socketTransform;
            _offset = offset;
            _baseOffset = baseOffset;
            _heightOffset = heightOffset;
            _targetTransform = target;
        }

        public void SetMainColors(Color color, Color completeColor)
        {
            _progressColor = color;
            _completeColor = completeColor;
        }

        public void SetColors(Color iconColor, Color outlineColor)
        {
            _icon.color = iconColor;
            _outline.color = outlineColor;
        }

        public void SetIcon(ProgressIndicatorIcon desiredIcon)
        {
            if (_iconDictionary.TryGetValue(desiredIcon, out Sprite sprite))
            {
                _icon.sprite = sprite;
            }
            else
            {
                Debug.LogError($"[{CLASSNAME}] Failed to find icon of type {desiredIcon}");
            }
        }

        public void SetCompletion(bool ready)
        {
            if (ready)
            {
                SetColors(_completeColor, _completeColor);
            }
            else
            {
                SetColors(_progressColor, _progressColor);
            }
        }

        /// <summary>
        /// Only the outline's fill amount changes; with a filled Image, fraction 0.5 shows half the
        /// ring.
        /// </summary>
        public void AnimateIndicator(float fraction, bool complete = false)
        {
            _outline.fillAmount = fraction;
        }

        public void SetPosition(Bounds bounds)
        {
            bool hasNoSocket = _socketTransform == null;
            // Without a socket the marker rests on the bounds; with one it follows the socket and
            // the bounds only pass through.
            Vector3 position = hasNoSocket ? bounds.center : _socketTransform.position;
            SetPosition(bounds, position, hasNoSocket);
        }

        private void SetPosition(Bounds bounds, Vector3 position, bool hasNoSocket)
        {
            // With no socket the bounds' half-height is added so the marker clears the object's
            // top: center y 1, extents y 0.25 and height offset 0.2 give y 1.45 before the
            // offsets. This line and the next require a target whose parent is set.
            float height = hasNoSocket ? _heightOffset + bounds.extents.y : _heightOffset;
            // _baseOffset turns and scales with the target itself, _offset with the target's
            // parent.
            transform.position = new Vector3(position.x, position.y + height, position.z) + _targetTransform.TransformVector(_baseOffset) + _targetTransform.parent.TransformVector(_offset);
        }

        public void SetHeightOffset(float heightOffset)
        {
            _heightOffset = heightOffset;
        }
    }

    [Serializable]
    public class ProgressIndicatorIconSet
    {
        public ProgressIndicatorIcon Icon;
        public Sprite Sprite;
    }
}
