/*
 * Replaces the base drop-position marker for customer clip rows with a dragged-over flag on the
 * DataGridRow under the pointer, and clears that flag when feedback is hidden.
 */
using Avalonia.Controls;
using Pelberia.Client.Controls.Avalonia.DragDrop;
using Pelberia.Editor.ViewModel.Panels;

namespace Pelberia.Editor.View.Behaviors
{
    public class CustomerEditsClipsDragDropBehavior : GridViewDragDropBehavior<CustomerClipRowBaseViewModel>
    {
        /// <summary>
        /// Remembered so the hide step can clear the flag on the same row; elements that are not
        /// DataGridRows get no feedback.
        /// </summary>
        private DataGridRow? _draggedOverRow;
        protected override void ShowDropPositionFeedbackPresenter<TChild>(Control element, DropPosition lastRowDropPosition)
        {
            if (element is DataGridRow row)
            {
                _draggedOverRow = row;
                DraggedOverElement.SetIsDraggedOverRow(_draggedOverRow, true);
            }
        }

        protected override void HideDropPositionFeedbackPresenter()
        {
            base.HideDropPositionFeedbackPresenter();
            if (_draggedOverRow != null)
            {
                DraggedOverElement.SetIsDraggedOverRow(_draggedOverRow, false);
                _draggedOverRow = null;
            }
        }
    }
}
