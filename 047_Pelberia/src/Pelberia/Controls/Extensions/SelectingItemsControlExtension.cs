/*
 * Extension methods that move a SelectingItemsControl's selection one step forward or back; a null
 * control is ignored.
 */
using Avalonia.Controls.Primitives;

namespace Pelberia.Controls.Extensions
{
    public static class SelectingItemsControlExtension
    {
        public static void SelectedNextItem(this SelectingItemsControl selectingItemsControl)
        {
            if (selectingItemsControl == null)
            {
                return;
            }
            var idx = selectingItemsControl.SelectedIndex;

            // From -1 (no selection) this selects the first item; if the control reports a
            // negative index after the increment, the saved index is restored.
            selectingItemsControl.SelectedIndex += 1;
            if (selectingItemsControl.SelectedIndex < 0)
            {
                selectingItemsControl.SelectedIndex = idx;
            }
        }

        public static void SelectedPrevItem(this SelectingItemsControl selectingItemsControl)
        {
            if (selectingItemsControl == null)
            {
                return;
            }
            // Index 0 is never decremented, and a negative index is raised to 0, so stepping back
            // from no selection selects the first item.
            if (selectingItemsControl.SelectedIndex > 0)
            {         
                selectingItemsControl.SelectedIndex -= 1;
            }
            if (selectingItemsControl.SelectedIndex < 0)
            {
                selectingItemsControl.SelectedIndex = 0;
            }
        }
    }
}
