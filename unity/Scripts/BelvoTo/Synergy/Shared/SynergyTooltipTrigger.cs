/*
 * Pointer enter and exit record whether the pointer is over this object and show or hide a tooltip
 * object placed under it. When no tooltip is assigned, one is built the first time it must be
 * shown: a RectTransform child with a TextMeshPro label. UpdateTooltip reuses the recorded pointer
 * state, so text given to SetTooltip while the pointer is over the object appears only after
 * UpdateTooltip is called or the pointer enters again.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace BelvoTo.Synergy.Shared
{
    /// <summary>
    /// Shows a tooltip with the set text while the pointer is over this object; no text, no tooltip. UpdateTooltip
    /// refreshes a tooltip that is showing.
    /// </summary>
    public class SynergyTooltipTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] private string _tooltipText;
        [SerializeField] private GameObject _tooltip;
        [SerializeField] private TMP_Text _tooltipLabel;

        private bool _pointerOver;

        public string TooltipText => _tooltipText;

        public void SetTooltip(string text)
        {
            _tooltipText = text;
        }

        public void UpdateTooltip()
        {
            ShowTooltip(_pointerOver);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            _pointerOver = true;
            ShowTooltip(true);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            _pointerOver = false;
            ShowTooltip(false);
        }

        private void OnDisable()
        {
            if (_tooltip != null) _tooltip.SetActive(false);
        }

        private void ShowTooltip(bool show)
        {
            // A disabled component or empty text turns any show into a hide. For example, entering
            // with text "" and no tooltip yet returns at the next check without building one.
            show &= enabled && !string.IsNullOrEmpty(_tooltipText);
            if (show && _tooltip == null)
            {
                _tooltip = new GameObject("Tooltip", typeof(RectTransform));
                _tooltip.transform.SetParent(transform, false);
                _tooltipLabel = _tooltip.AddComponent<TextMeshProUGUI>();
            }
            if (_tooltip == null) return;
            // The label, when there is one, takes the current text whether showing or hiding.
            if (_tooltipLabel != null) _tooltipLabel.text = _tooltipText ?? "";
            _tooltip.SetActive(show);
        }
    }
}
