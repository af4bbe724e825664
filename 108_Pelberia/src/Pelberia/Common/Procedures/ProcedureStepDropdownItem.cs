/*
 * Controls how one item in a step dropdown looks: a selected marker, a hover marker and the label
 * colour. These follow the item's toggle state and pointer enter and exit events. Start matches
 * the markers to the toggle, and SetSelected is called from outside when the selection changes.
 * Hover effects apply only while the toggle is off.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

namespace Pelberia.Common.Procedures
{
    public class ProcedureStepDropdownItem : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] private GameObject _selectedUI;
        [SerializeField] private GameObject _hoverUI;
        [SerializeField] private TextMeshProUGUI _text;
        [SerializeField] private Toggle _toggle;

        [SerializeField] private bool _changeColorOnSelect;
        [SerializeField] private bool _changeColorOnHover = true;

        [SerializeField] private Color _textNormalColor;
        [SerializeField] private Color _textHoverColor;
        [SerializeField] private Color _textSelectedColor;

        private void Start()
        {
            _hoverUI.SetActive(false);
            _selectedUI.SetActive(_toggle.isOn);
        }

        public void SetSelected(bool isSelected)
        {
            _selectedUI.SetActive(isSelected);
            if (_changeColorOnSelect)
                _text.color = isSelected ? _textSelectedColor : _textNormalColor;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            // A selected item gets no hover marker or hover colour, so its selected look stays in
            // place.
            if (!_toggle.isOn)
            {
                if (_changeColorOnHover)
                    _text.color = _textHoverColor;
                _hoverUI.SetActive(true);
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            // Resets to the normal color, or to the selected color on a selected item that uses
            // one.
            if (_changeColorOnHover)
                _text.color = _toggle.isOn && _changeColorOnSelect ? _textSelectedColor : _textNormalColor;
            // Hidden on every exit; on a selected item it was never shown.
            _hoverUI.SetActive(false);
        }
    }
}
