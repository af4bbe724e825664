/*
 * Drag source behavior for clip selections on a shot chart presenter. It lets the base start a
 * drag only when the left button is down and the chart's view model allows dragging clips.
 */
using Avalonia;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.VisualTree;
using Avalonia.Xaml.Interactivity;
using Pelberia.Client.Controls.Avalonia.DragDrop;
using Pelberia.Client.Controls.ShotChart.ViewModels;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.View.Controls;
using Pelberia.Editor.ViewModel.Panels;

namespace Pelberia.Editor.View.Behaviors
{
    public class ShotChartPresenterClipsDragDropBehavior : DragAdapterBehaviorBase<ShotChartPresenter, ItemsSelectionData<CustomerClipRowBaseViewModel>>
    {
        protected override bool ShouldStartDragging(PointerEventArgs mouse)
        {
            if (!mouse.GetCurrentPoint(AssociatedObject!).Properties.IsLeftButtonPressed)
                return false;

            // A data context of any other type does not block the drag; only a ShotChartViewModel
            // with CanDragClips false does.
            if (AssociatedObject?.DataContext is ShotChartViewModel shotChartViewModel && !shotChartViewModel.CanDragClips)
                return false;

            return base.ShouldStartDragging(mouse);
        }
    }
}
