/*
 * Toggling turns checked into null when three-state, otherwise false, and turns unchecked or null
 * into true, so three-state clicks alternate true and null.
 */
using Avalonia.Controls;

namespace Pelberia.Controls {
    public class CustomToggleCheckBox : CheckBox {
        /// <summary>
        /// Toggles IsChecked value
        /// </summary>
        protected override void Toggle() {
            if (IsChecked.HasValue && IsChecked.Value) {
                IsChecked = IsThreeState ? null : false;
            } else {
                IsChecked = true;
            }
        }
    }
}
