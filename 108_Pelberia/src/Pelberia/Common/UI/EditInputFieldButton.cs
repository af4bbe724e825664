/*
 * Clicking this object selects the linked TMP input field so typing can start at once.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Pelberia.Common.UI
{
    public class EditInputFieldButton : MonoBehaviour, IPointerClickHandler
    {
        [SerializeField] private TMP_InputField _inputField;

        public void OnPointerClick(PointerEventData eventData)
        {
            _inputField.Select();
        }
    }
}
