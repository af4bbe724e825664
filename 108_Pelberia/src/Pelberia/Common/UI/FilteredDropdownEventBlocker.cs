using UnityEngine;
using UnityEngine.EventSystems;

namespace Pelberia.Common.UI
{
    /// <summary>
    /// Used to block pointer events so dropdown doesn't close when having dropdown closed but procedureUI open.
    /// </summary>
    public class FilteredDropdownEventBlocker : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        private SynergyFilteredDropdown _dropdown;

        public void SetResetDropdown(SynergyFilteredDropdown dropdown)
        {
            _dropdown = dropdown;
        }
        
        //Do this on Pointer Exit and Pointer enter to avoid blinking dropdown.
        public void OnPointerEnter(PointerEventData eventData)
        {
            // Consuming both enter and exit stops the event from reaching the dropdown, which
            // would otherwise close or blink.
            eventData.Use();

            // Reselect runs only after SetResetDropdown has been called; before that the event is
            // still consumed.
            if (_dropdown != null)
            {
                _dropdown.Reselect();
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            eventData.Use();
        }
    }
}
