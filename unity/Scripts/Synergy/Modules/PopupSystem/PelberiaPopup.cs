using UnityEngine.UI;

namespace Synergy.Modules.PopupSystem
{
    /// <summary>The app's request popup: a SynergyPopup whose extra buttons (outside the button row) are set up one by one.</summary>
    public class PelberiaPopup : SynergyPopup
    {
        /// <summary>Sets up a single button from its PopupButton; without one the button is hidden.</summary>
        protected void SetupOnePopupButton(PopupButton popupButton, Button button)
        {
            if (button == null) return;
            button.gameObject.SetActive(popupButton != null);
            if (popupButton != null)
            {
                SetupButton(popupButton, button);
            }
        }
    }
}
