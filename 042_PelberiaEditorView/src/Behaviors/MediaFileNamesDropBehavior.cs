/*
 * File-drop behavior for media rows that ignores pointer position and shows no insertion feedback.
 */
using Pelberia.Client.Controls.Avalonia.DragDrop;
using Avalonia.Input;
using Avalonia.VisualTree;
using Pelberia.Editor.ViewModel.DragDrop;
using Avalonia.Interactivity;
using Avalonia.Controls;
using Pelberia.Editor.ViewModel.Panels;
using DropData = Pelberia.Client.Controls.Avalonia.DragDrop.DropData;

namespace Pelberia.Editor.View.Behaviors
{
    public class MediaFileNamesDropBehavior : GridViewFileNamesDragDropBehavior<AssetMediaSyncViewModel>
    {
        protected override DropData? DragOver(DragEventArgs e)
        {
            if (e.Data.GetFileNames() is null)
            {
                e.DragEffects = DragDropEffects.None;
                return null;
            }
            // Every drop lands After with no target item. ShouldIgnoreFileNames and the row lookup
            // are not used here, but the inherited CanDrop still asks the grid's DataContext.
            var dropData = new DropData(DropPosition.After, false);

            if (!CanDrop(e, dropData))
            {
                HideDropPositionFeedbackPresenter();
                e.Handled = true;
                return null;
            }
            e.Handled = true;

            return dropData;

        }
    }
}
