/*
 * Sets drop positions for playlist clips shown in grouped rows. A row holding a group clip always
 * takes drops after it. A group header maps to its group clip, placed after, or, lacking one, to
 * its first clip, placed before.
 */
using System.Linq;
using Pelberia.Client.Controls.Avalonia.DragDrop;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.VisualTree;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.ViewModel.DragDrop;
using Pelberia.Editor.ViewModel.Panels;
using Pelberia.Themes.Avalonia.Controls;
using DropPosition = Pelberia.Client.Controls.Avalonia.DragDrop.DropPosition;

namespace Pelberia.Editor.View.Behaviors
{
    public class PlaylistClipsDragDropBehavior : GridViewDragDropBehavior<CustomerClipRowBaseViewModel>
    {
        protected override object? ExtractGroupData(DataGridRowGroupHeader draggedOverGroupHeader, ref DropPosition currentDropPosition)
        {
            // When the header's DataContext is not a collection group, clips is null and null is
            // returned, so the header is ignored.
            var clips = (draggedOverGroupHeader.DataContext as DataGridCollectionViewGroup)?.Items.OfType<CustomerClipRowBaseViewModel>().ToArray();
            //get the group clip if it exists
            CustomerClipRowBaseViewModel? groupItem = clips?.FirstOrDefault(g => g.IsGroup);

            // Example: a group [A, G (IsGroup), B] targets G with After, and [A, B] targets A with
            // Before. An empty group yields null but still sets Before.
            if (groupItem is not null)
            {
                currentDropPosition = DropPosition.After;
            }
            else
            {
                groupItem = clips?.FirstOrDefault();
                currentDropPosition = DropPosition.Before;
            }

            return groupItem;
        }

        protected override void CoerceDropPosition(Control? draggedOverControl, ItemsSelectionData<CustomerClipRowBaseViewModel> draggedItems, ref DropPosition currentDropPosition)
        {
            //if we're dropping on a group then make the feedback below the last item
            if (draggedOverControl?.DataContext is CustomerClipRowBaseViewModel viewModel && viewModel.IsGroup)
            {
                currentDropPosition = DropPosition.After;
            }
        }
    }
}
