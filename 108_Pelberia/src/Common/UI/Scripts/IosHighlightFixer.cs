using System.Collections;
using System.Collections.Generic;
using Synergy.StateManager;
using Synergy.SynergyAppState;
using UnityEngine;
using UnityEngine.UI;

namespace Common.UI.Scripts
{
    // Some selectables exhibit a flickering effect when they're disabled and then enabled on the same frame.
    // We avoid this by forcing the highlight color to the normal color.
    [RequireComponent(typeof(Selectable))]
    public class IosSelectableHighlightFixer : MonoBehaviour
    {
        /// <summary>
        /// Reads the platform state when the component is enabled.
        /// </summary>
        private async void OnEnable()
        {
            bool isIos = (await SynergyStateManager.GetSingletonAsync<PlatformState>(this)).IsIOS;
        }

        /// <summary>
        /// The colors are a struct copy, so the changed block must be assigned back to apply it.
        /// </summary>
        private void FixHighlight()
        {
            var selectable = GetComponent<Selectable>();
            var colors = selectable.colors;

            colors.highlightedColor = colors.normalColor;
            selectable.colors = colors;
        }
    }

    // This fixes some errors with button highlight states when unity toggle groups are disabled
    [RequireComponent(typeof(ToggleGroup))]
    public class IosToggleGroupHighlightFixer : MonoBehaviour
    {
        private async void OnEnable()
        {
            bool isIos = (await SynergyStateManager.GetSingletonAsync<PlatformState>(this)).IsIOS;
        }

        /// <summary>
        /// Waits one fixed update so that toggles enabled in the same frame exist before they are
        /// changed.
        /// </summary>
        private IEnumerator FixToggles()
        {
            yield return new WaitForFixedUpdate();

            // Includes toggles on inactive children only if GetComponentsInChildren default
            // settings allow it. Each one gets the same colour copy and assign-back as a single
            // selectable.
            foreach (var toggle in GetComponentsInChildren<Toggle>())
            {
                var selectable = toggle;
                var colorBlock = selectable.colors;
                colorBlock.highlightedColor = colorBlock.normalColor;
                selectable.colors = colorBlock;
            }
        }
    }
}
