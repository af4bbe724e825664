/*
 * Skia-based timeline drag and drop for clip selections, with no overrides, so all drag and drop
 * rules come from the base.
 */
using Avalonia;
using Pelberia.Client.Controls.Avalonia.DragDrop;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.View.Controls;
using Pelberia.Editor.ViewModel.Panels;

namespace Pelberia.Editor.View.Behaviors
{
    public class TimelinePresenterClipsDragDropBehavior : SkiaDragDropBehavior<TimelinePresenter, ItemsSelectionData<CustomerClipRowBaseViewModel>>
    {
    }
}
