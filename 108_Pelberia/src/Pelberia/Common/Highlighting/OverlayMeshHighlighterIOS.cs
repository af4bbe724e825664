/*
 * Mesh highlighter variant that shows a highlight briefly instead of tracking hover, since pointer
 * enter and exit do nothing here. Each toggle value change, or each SetMeshHighlight call, shows
 * the highlight and schedules its removal after the highlight setting's animation duration.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using BelvoTo.Utilities;
using BelvoTo.XRCore;

namespace Pelberia.Common.Highlighting
{
    public class OverlayMeshHighlighterIos : OverlayMeshHighlighter
    {
        private Coroutine _endHighlightAnimationCoroutine;

        protected override void Awake()
        {
            base.Awake();
            _toggle.onValueChanged.AddListener((bool on) =>
            {
                SetMeshHighlight();
            });
        }

        /// <summary>
        /// Any pending removal is cancelled before a new one starts, so an earlier timer cannot cut
        /// a fresh highlight short.
        /// </summary>
        public override void SetMeshHighlight()
        {
            base.SetMeshHighlight();
            UnsetHighlightCoroutine();
            _endHighlightAnimationCoroutine = StartCoroutine(EndHighlightAnimation());
        }

        private void UnsetHighlightCoroutine()
        {
            if (_endHighlightAnimationCoroutine is not null)
            {
                StopCoroutine(_endHighlightAnimationCoroutine);
                _endHighlightAnimationCoroutine = null;
            }
        }

        /// <summary>
        /// Disables the highlight state, resets the outline values and destroys the highlighter
        /// component. A second call returns early because _highlighter is then null.
        /// </summary>
        public override void UnsetMeshHighlight()
        {
            if (_highlighter == null)
            {
                return;
            }

            if (_meshHighlightState != null)
            {
                _highlighter.Disable(_meshHighlightState);
            }

            ResetOutlineValues();

            Destroy(_highlighter);
            _highlighter = null;
        }

        private IEnumerator EndHighlightAnimation()
        {
            float animationDuration = _meshHighlightState.HighlightSetting.AnimationDuration;
            yield return new WaitForSeconds(animationDuration);
            UnsetMeshHighlight();
            // Clears the stored handle, so a later cancel does not try to stop a coroutine that
            // has already finished.
            UnsetHighlightCoroutine();
        }

        public override void OnPointerEnter(PointerEventData eventData)
        {
        }

        public override void OnPointerExit(PointerEventData eventData)
        {

        }
    }
}
