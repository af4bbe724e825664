/*
 * Declares a contract that converts timeline view drop data into view-model drop data for an edit.
 */
using Pelberia.Client.Controls.Avalonia.DragDrop;
using Pelberia.Client.Controls.Timeline;

namespace Pelberia.Editor.ViewModel.Interfaces
{
    public interface ITimelineDragDropBridge
    {
        string EditId { get; }

        DropData GetViewModelDropData(TimelineDropData viewData);
    }
}
