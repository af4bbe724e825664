/*
 * Replaces all click listeners of the nearest parent Button with one that passes this object's
 * child text to the enclosing PopupMenuDropdown.
 */
using Pelberia.Common.JsonEditor;
using UnityEngine;
using UnityEngine.UI;

public class PopupMenuDropdownButton : MonoBehaviour
{

    private void Awake()
    {
        Button button = GetComponentInParent<Button>();
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(OnClick);
    }

    private void OnClick()
    {
        PopupMenuDropdown popup = GetComponentInParent<PopupMenuDropdown>();
        TMPro.TMP_Text tmpText = GetComponentInChildren<TMPro.TMP_Text>();
        popup.OnButtonClicked(tmpText);
    }
}
