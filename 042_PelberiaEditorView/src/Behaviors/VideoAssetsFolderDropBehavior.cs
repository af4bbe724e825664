/*
 * Folder drop behavior for video asset rows. Target comes from the data context's provider and is
 * null when the data context is no provider or the item types differ.
 */
using Pelberia.Client.Controls.Avalonia.DragDrop;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.ViewModel.Panels;
using Avalonia;

namespace Pelberia.Editor.View.Behaviors
{
    public class VideoAssetsFolderDropBehavior : EditsFolderDropBehavior<AssetMediaSyncViewModel>
    {
        public override IDragDropTarget<ItemsSelectionData<AssetMediaSyncViewModel>>? Target =>
            (AssociatedObject?.DataContext as IDragDropTargetProvider)
            ?.GetDragDropTarget() as IDragDropTarget<ItemsSelectionData<AssetMediaSyncViewModel>>;
    }
}
