/*
 * Shows a move-to zone marker and tests whether the player is standing in it. Setup scales the
 * zone to its radius, starts an endless pulsing tween on the beam and waits for the PlatformState
 * singleton. Each frame, Update colours the sprites by the ready state set through
 * SetReadyVisualization. When an enter callback exists, Update also compares the estimated feet
 * position with the zone centre and fires entered or exited only when that result changes.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Pelberia.Common.Highlighting;
using Pelberia.Common.JsonEditor;
using Pelberia.Common.Multiplayer;
using Synergy.SynergyAppState;
using Synergy.StateManager;
using UnityEngine;
using BelvoTo.Utilities;
using BelvoTo.XRCore;

namespace Pelberia.Common.Procedures
{
    public class MoveToZone : MonoBehaviour
    {
        [SerializeField] private Transform _beacon;
        [SerializeField] private Transform _beam;
        [SerializeField] private float _beamPulseAmount = 1.5f;
        [SerializeField] private float _beamTweenDuration = 1f;
        private float _radius;
        private Action _zoneEntered;
        private Action _zoneExited;
        private bool _reportedAsInside;
        private bool _reportedAsReady;
        private bool _reportedAsOthersReady;
        private List<SpriteRenderer> _spritesToColor = new List<SpriteRenderer>();
        private HighlightSettings _highlightSettings;
        private PlatformState _platformState;
        private bool _hide;

        public void Setup(float radius, HighlightSettings highlightSettings, HighlightOverrideSettings settings, Action zoneEntered, Action zoneExited)
        {
            // Sprites are hidden unless ShowHighlightSocket is explicitly true; a null value also
            // hides them.
            _hide = !(settings.ShowHighlightSocket == true);
            
            _highlightSettings = highlightSettings;
            _spritesToColor.Clear();
            _spritesToColor.AddRange(GetComponentsInChildren<SpriteRenderer>(true));

            // The minimum of 0.01 avoids a zero scale. Example: radius 0.5 gives a scale of
            // 0.5*2*1.5 = 1.5. The beam's thickness is divided by that scale, so its world width
            // stays the same for any zone size.
            radius = Mathf.Max(0.01f, radius);
            float scale = radius * 2f * 1.5f;
            float beamThickness = 0.02104805f / scale;
            transform.localScale = new Vector3(scale, 1f, scale);

            _beam.localScale = new Vector3(beamThickness, 1.472858f, 1);

            _radius = radius;
            _zoneEntered = zoneEntered;
            _zoneExited = zoneExited;
            
            // -1 means the yoyo pulse loops forever. OnDestroy kills the tween with the object.
            _beam.DOScaleX(beamThickness * _beamPulseAmount, _beamTweenDuration).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutCubic);

            // The platform state may not exist yet. Until it arrives, Update uses the full 3D
            // distance test.
            SynergyStateManager.WaitForSingleton<Synergy.SynergyAppState.PlatformState>(this, () =>
            {
                _platformState = SynergyStateManager.GetSingleton<Synergy.SynergyAppState.PlatformState>();
            });
        }

        private void Update()
        {
            foreach (var spriteRenderer in _spritesToColor)
            {
                spriteRenderer.enabled = !_hide;
                spriteRenderer.color = _reportedAsReady ? _highlightSettings.CoordinateReadyColor : _highlightSettings.SelectColor;
            }

            // Zones created without callbacks, as on the edit and silent paths, only update their
            // visuals.
            if (_zoneEntered == null)
                return;

            var feetPosition = BaseXRDeviceManager.Instance.EstimateFeetPosition();
            var isInside = false;
            // In the Unity sub-state only horizontal distance counts, with 0.5 m of extra
            // tolerance. Otherwise the full 3D distance is compared with the radius. Example: with
            // radius 1 and the feet 1.3 m away horizontally, the first branch counts as inside and
            // the second does not.
            if (_platformState != null && _platformState.PlatformSubState.Value == PlatformState.SubState.Unity)
            {
                if (Vector3.Distance(feetPosition.XZ(), this.transform.position.XZ()) <= _radius + 0.5f)
                    isInside = true;
            }
            else
            {
                if (Vector3.Distance(feetPosition, this.transform.position) <= _radius)
                    isInside = true;
            }
            
            if (isInside != _reportedAsInside)
            {
                _reportedAsInside = isInside;

                if (isInside)
                    _zoneEntered?.Invoke();
                else
                    _zoneExited?.Invoke();
            }
        }

        private void OnDestroy()
        {
            _beam.DOKill();
        }
        
        /// <summary>
        /// Only stores the flags. The sprite colour reads _reportedAsReady on the next Update.
        /// </summary>
        public void SetReadyVisualization(bool ready, bool othersReady)
        {
            _reportedAsReady = ready;
            _reportedAsOthersReady = othersReady;
        }
    }
}
