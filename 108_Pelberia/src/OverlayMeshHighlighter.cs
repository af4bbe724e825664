/*
 * Outlines a 3D mesh with a Highlighter component while a UI element is hovered. On iOS, which has
 * no hover, the outline is shown when the toggle changes and removed again after
 * _iosHighlightDuration seconds. SetMeshHighlight clones the outline settings and colours them by
 * the toggle state, removes any earlier highlighter, and adds and enables a new one. A coroutine
 * then sets the outline size factor to one once the animation duration has passed.
 * UnsetMeshHighlight stops that coroutine, restores the size factor and time, and destroys the
 * component. Awake must run before pointer events because it fetches the platform state and caches
 * the colours.
 */
using System.Collections;
using Common.CVI;
using Pelberia.Common.Highlighting;
using Synergy.StateManager;
using Synergy.SynergyAppState;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class OverlayMeshHighlighter : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        [Header("Settings")]
        [SerializeField] private Color _toggleStateOffColor = Color.white;
        
        [Header("References")]
        [SerializeField] protected OverlayButtonMeshHolder _meshHolder;
        [SerializeField] protected HighlightSettings _highlightSettings;
        [SerializeField] protected Toggle _toggle;

        /// <summary>
        /// These three are copied from _highlightSettings in Awake and keep their defaults if no
        /// settings are assigned.
        /// </summary>
        private Color _highlightcolor;
        private Color _secondaryhighlightcolor;
        private Vector3 _initialOutlineSizeFactor;

        protected readonly HighlightState _meshHighlightState = new();
        /// <summary>
        /// Seconds an iOS highlight stays before EndHighlightAnimationIosCoroutine removes it.
        /// </summary>
        private float _iosHighlightDuration = 1f;

        protected Highlighter _highlighter;
        private Coroutine _singlePulseHighlightCoroutine;
        private Coroutine _endHighlightAnimationCoroutine;
        private PlatformState _platformState;

        protected virtual void Awake()
        {
            _platformState = SynergyStateManager.GetSingleton<PlatformState>();
            
            if (_highlightSettings != null)
            {
                _highlightcolor = _highlightSettings.Outline.MainColor;
                _secondaryhighlightcolor = _highlightSettings.Outline.SecondaryColor;
                // The starting size factor is kept because the pulse writes to the highlight's own
                // copy of the outline settings and must be undone on unset.
                _initialOutlineSizeFactor = _highlightSettings.Outline.SizeFactor;
            }
            // The lambda ignores its argument because SetMeshHighlight reads _toggle.isOn itself.
            if (_platformState.IsIOS)
            {
                _toggle.onValueChanged.AddListener((bool on) =>
                {
                    SetMeshHighlight();
                });
            }
        }

        private void OnDisable()
        {
            UnsetMeshHighlight();
        }

        public virtual void OnPointerEnter(PointerEventData eventData)
        {
            if (!_platformState.IsIOS)
            {
                SetMeshHighlight();
            }
        }
        
        public virtual void OnPointerExit(PointerEventData eventData)
        {
            if (!_platformState.IsIOS)
            {
                UnsetMeshHighlight();
            }
        }
        
        [UsedImplicitly]
        public virtual void SetMeshHighlight()
        {
            // When the toggle is off, both outline colours become _toggleStateOffColor.
            bool on = _toggle.isOn;
            // Without a target object, nothing is changed, including any highlighter that is
            // already shown.
            if (_meshHolder.HighlightGameObject == null)
            {
                return;
            }
            
            // HighlightSetting is this highlight's own copy of the shared outline settings, so the
            // colours written below leave _highlightSettings.Outline and other highlights as they are.
            _meshHighlightState.HighlightSetting = _highlightSettings.Outline.Clone();
            _meshHighlightState.HighlightSetting.MainColor = on ? _highlightcolor : _toggleStateOffColor;
            _meshHighlightState.HighlightSetting.SecondaryColor = on ? _secondaryhighlightcolor : _toggleStateOffColor;
            _meshHighlightState.TargetLocation = _meshHolder.HighlightGameObject.transform;
            // Removes any earlier highlighter first, so this component keeps only one attached.
            // Because the clone was assigned above, the reset writes the starting size factor and
            // zero time into the new settings.
            UnsetMeshHighlight();
            _highlighter = _meshHolder.HighlightGameObject.AddComponent<Highlighter>();
            _highlighter.SetupRenderData();
            _highlighter.Enable(_meshHighlightState);
            
            // Restarts the pulse timer so that a pulse left from an earlier highlight cannot set
            // the size factor early.
            StopSinglePulseHighlightCoroutine();
            _singlePulseHighlightCoroutine = StartCoroutine(DoSinglePulseHighlight());

            if (_platformState.IsIOS) 
            {
                // Restarts the one-second timer, so each toggle change on iOS keeps the highlight
                // for a full second.
                StopEndHighlightAnimationIosCoroutine();
                _endHighlightAnimationCoroutine = StartCoroutine(EndHighlightAnimationIosCoroutine());
            }
        }

        [UsedImplicitly]
        public virtual void UnsetMeshHighlight()
        {
            // Returns early when nothing has been set, so OnDisable and pointer exit can call this
            // at any time.
            if (_highlighter == null)
            {
                return;
            }
            // The pulse is stopped before the reset so it cannot write a size factor after the
            // values are restored.
            StopSinglePulseHighlightCoroutine();
            ResetOutlineValues();
            Destroy(_highlighter);
            // Clearing the reference makes the next SetMeshHighlight add a new component.
            _highlighter = null;
        }

        protected void ResetOutlineValues()
        {
            // Restores the size factor cached in Awake and restarts the highlight's time at zero.
            _meshHighlightState.HighlightSetting.SizeFactor = _initialOutlineSizeFactor;
            _meshHighlightState.Time = 0.0f;
        }
        
        private void StopSinglePulseHighlightCoroutine()
        {
            if (_singlePulseHighlightCoroutine == null)
                return;
            StopCoroutine(_singlePulseHighlightCoroutine);
            _singlePulseHighlightCoroutine = null;
        }

        private IEnumerator DoSinglePulseHighlight()
        {
            // For example, with an AnimationDuration of 0.5 the outline is set to unit size half a
            // second after it appears.
            yield return new WaitForSeconds(_meshHighlightState.HighlightSetting.AnimationDuration);
            _meshHighlightState.HighlightSetting.SizeFactor = Vector3.one;
        }

        private void StopEndHighlightAnimationIosCoroutine()
        {
            if (_endHighlightAnimationCoroutine == null)
                return;
            StopCoroutine(_endHighlightAnimationCoroutine);
            _endHighlightAnimationCoroutine = null;
        }
     
        private IEnumerator EndHighlightAnimationIosCoroutine()
        {
            float waitTime =  _iosHighlightDuration;
            yield return new WaitForSeconds(waitTime);
            // The highlight is removed first, then the stored handle is cleared so a later set
            // starts a fresh timer.
            UnsetMeshHighlight();
            StopEndHighlightAnimationIosCoroutine();
        }

    }
