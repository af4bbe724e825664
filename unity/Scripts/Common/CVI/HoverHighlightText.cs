/*
 * Pointer enter saves the text's current colour and puts in the highlight colour. Pointer exit or
 * disabling the component puts the saved colour back. _highlighted pairs each swap with exactly
 * one restore.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Common.CVI
{
    /// <summary>A text that takes the highlight colour while the pointer is over it (while the component is enabled).</summary>
    public class HoverHighlightText : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] private TMP_Text _text;
        [SerializeField] private Color _highlightColor = new Color32(40, 98, 255, 255);

        private Color _normalColor;
        private bool _highlighted;

        private TMP_Text Text => _text != null ? _text : _text = GetComponentInChildren<TMP_Text>();

        public void OnPointerEnter(PointerEventData eventData)
        {
            // A second enter without an exit would save the highlight colour as the normal one, so
            // the text could never return to its own colour; the flag blocks this.
            if (!enabled || Text == null || _highlighted)
                return;
            _normalColor = Text.color;
            Text.color = _highlightColor;
            _highlighted = true;
        }

        public void OnPointerExit(PointerEventData eventData) => Unhighlight();

        /// <summary>
        /// Restores on disable so a text hidden while hovered does not keep the highlight.
        /// </summary>
        private void OnDisable() => Unhighlight();

        private void Unhighlight()
        {
            if (!_highlighted)
                return;
            Text.color = _normalColor;
            _highlighted = false;
        }
    }
}
