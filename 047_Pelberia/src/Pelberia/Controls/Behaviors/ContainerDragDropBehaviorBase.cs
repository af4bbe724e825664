/*
 * Lets the user reorder the items of an ItemsControl by dragging them. A left-button press
 * subscribes to PointerMoved, and the first move with the left button still held over a draggable
 * item starts a drag. The drag shows a borderless floating window with the item's text next to the
 * pointer and carries the container itself as its payload, so drag events from any other source
 * are refused. While the drag runs, OnDragOver records the index under the pointer and moves
 * DragCue through a shared TranslateTransform. On drop, subclasses receive the source and target
 * indices through the abstract OnDrop. The drag fields are shared by the move handler and the drag
 * event handlers, and they are reset once DoDragDrop completes.
 */
using System;
using System.Linq;
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.VisualTree;

namespace Pelberia.Controls.Behaviors
{
    public abstract class ContainerDragDropBehaviorBase<TContainer, TItem, TViewModel> : BehaviorBase<TContainer>
        where TContainer : ItemsControl
        where TItem : Control
        where TViewModel : class
    {
        /// <summary>
        /// Set while the awaited DoDragDrop is running, so further PointerMoved events cannot start
        /// a second drag.
        /// </summary>
        private bool _isDragging;
        /// <summary>
        /// Screen pixels added to both X and Y of the pointer position when placing the floating
        /// window.
        /// </summary>
        private const int DraggedVisualOffset = 15;
        /// <summary>
        /// Key under which the source container is stored in the DataObject; OnDragEnter and
        /// OnDragOver compare the stored value with AssociatedObject.
        /// </summary>
        private const string DragDropPayload = "DragDropPayload";
        private Window _draggedControl;
        /// <summary>
        /// Both indices refer to AssociatedObject.Items and come from GetItemPosition; when they
        /// are equal, no drop is reported.
        /// </summary>
        private int _indexOfDraggedItem;
        private int _indexOfItemAtMousePosition;
        /// <summary>
        /// One instance is reused for every drag: it is assigned to DragCue when a drag starts,
        /// moved by OnDragOver and set back to (0,0) afterwards.
        /// </summary>
        private TranslateTransform _translateTransform;

        /// <summary>
        /// Called only when the two indices differ; for example, dragging item 1 onto item 3 calls
        /// OnDrop(1, 3).
        /// </summary>
        protected abstract void OnDrop(int indexOfDraggedItem, int indexOfTargetItem);

        protected abstract string GetDraggedText(TViewModel vm);

        public ContainerDragDropBehaviorBase(TContainer control)
            : base(control) =>
            _translateTransform = new TranslateTransform(0, 0);

        /// <summary>
        /// Dereferenced without a null check in OnDragOver and when a drag starts or ends, so it
        /// must be set before any drag.
        /// </summary>
        public Control DragCue { get; set; }

        protected override void OnAttached()
        {
            // Tunnel routing with handledEventsToo set to true lets press and release reach this
            // behavior even when a child marks them handled.
            AssociatedObject.AddHandler(InputElement.PointerPressedEvent, AssociatedObject_PointerPressed, RoutingStrategies.Tunnel, true);
            AssociatedObject.AddHandler(InputElement.PointerReleasedEvent, AssociatedObject_PointerReleased, RoutingStrategies.Tunnel, true);
            AssociatedObject.AddHandler(DragDrop.DragEnterEvent, OnDragEnter, RoutingStrategies.Bubble | RoutingStrategies.Direct);
            AssociatedObject.AddHandler(DragDrop.DragOverEvent, OnDragOver, RoutingStrategies.Bubble | RoutingStrategies.Direct);
            AssociatedObject.AddHandler(DragDrop.DropEvent, OnDrop, RoutingStrategies.Bubble | RoutingStrategies.Direct);
        }

        protected override void OnDetached()
        {
            AssociatedObject.RemoveHandler(InputElement.PointerPressedEvent, AssociatedObject_PointerPressed);
            AssociatedObject.RemoveHandler(InputElement.PointerReleasedEvent, AssociatedObject_PointerReleased);
            AssociatedObject.RemoveHandler(DragDrop.DragEnterEvent, OnDragEnter);
            AssociatedObject.RemoveHandler(DragDrop.DragOverEvent, OnDragOver);
            AssociatedObject.RemoveHandler(DragDrop.DropEvent, OnDrop);
        }

        protected virtual void OnDragOver(object sender, DragEventArgs e)
        {
            var data = e.Data.Get(DragDropPayload);
            // A payload other than this container, including a missing one, gets
            // DragDropEffects.None, which refuses the drop.
            if (AssociatedObject != data)
            {
                e.DragEffects = DragDropEffects.None;
                return;
            }
            // Finds the item under the pointer; passing true lets the source element itself count
            // as the match.
            var targetItem = ((Visual)e.Source).FindAncestorOfType<TItem>(true);
            if (targetItem != null)
            {
                if (targetItem.DataContext is TViewModel targetVM)
                {
                    _indexOfItemAtMousePosition = GetItemPosition(targetVM);
                    // The cue is shown only over a different item; over the dragged item it is
                    // hidden, but the floating window still follows the pointer.
                    if (_indexOfItemAtMousePosition != _indexOfDraggedItem)
                    {
                        var hostPos = targetItem.TransformToVisual(AssociatedObject);
                        // Moving down puts the cue at the target's bottom edge and moving up puts
                        // it at the top edge; e.g. dragging item 1 over item 3 offsets it by item
                        // 3's height, while over item 0 it uses offset 0.
                        var offset = new Point(0, _indexOfItemAtMousePosition > _indexOfDraggedItem ? targetItem.Bounds.Height : 0);
                        var transformedPoint = offset.Transform(hostPos!.Value);
                        _translateTransform.X = transformedPoint.X;
                        // The container's top margin is added because the transformed point is
                        // relative to the container.
                        _translateTransform.Y = transformedPoint.Y + AssociatedObject.Margin.Top;
                        DragCue.IsVisible = true;
                        UpdateDraggedWindowPosition(e, targetItem);
                    }
                    else
                    {
                        UpdateDraggedWindowPosition(e, targetItem);
                        DragCue.IsVisible = false;
                    }
                }
                else
                    UpdateDraggedWindowPosition(e, targetItem);
            }
            else
                UpdateDraggedWindowPosition(e, AssociatedObject);
        }

        /// <summary>
        /// Uses the last index recorded by OnDragOver, not the position where the drop happened.
        /// </summary>
        protected void OnDrop(object sender, DragEventArgs e)
        {
            if (_indexOfDraggedItem != _indexOfItemAtMousePosition)
                OnDrop(_indexOfDraggedItem, _indexOfItemAtMousePosition);
        }

        /// <summary>
        /// Override to return false for items that must not start a drag.
        /// </summary>
        protected virtual bool CanDragItem(TViewModel vm) => true;

        private async void AssociatedObject_PointerMoved(object sender, PointerEventArgs e)
        {
            // Moves that start inside a CheckBox never begin a drag, and neither do moves while a
            // drag is already running.
            if (_isDragging || ((Visual)e.Source).FindAncestorOfType<CheckBox>(true) != null) return;
            var properties = e.GetCurrentPoint((TContainer)sender).Properties;
            if (properties.IsLeftButtonPressed)
            {
                var draggedItem = ((Visual)e.Source).FindAncestorOfType<TItem>(true);
                var vm = draggedItem?.DataContext as TViewModel;
                // A drag needs a view model of type TViewModel that CanDragItem accepts, and at
                // least two items in the container.
                if (vm != null && CanDragItem(vm) && AssociatedObject.ItemCount > 1)
                {
                    _isDragging = true;
                    _indexOfDraggedItem = GetItemPosition(vm);

                    var pointerPosition = e.GetPosition(draggedItem);
                    var screenPosition = draggedItem.PointToScreen(pointerPosition);
                    // The window is placed at the pointer's screen position plus the offset; it is
                    // not activated, not shown in the taskbar, not hit-testable and sized to its
                    // text.
                    _draggedControl = new Window
                    {
                        Background = Brushes.Gray,
                        Content = new TextBlock
                        {
                            Text = GetDraggedText(vm),
                            Margin = new Thickness(5, 0),
                            Padding = new Thickness(0),
                            Foreground = Brushes.White,
                        },
                        HorizontalContentAlignment = HorizontalAlignment.Center,
                        IsHitTestVisible = false,
                        Padding = new Thickness(0),
                        Position = new PixelPoint(screenPosition.X + DraggedVisualOffset, screenPosition.Y + DraggedVisualOffset),
                        ShowActivated = false,
                        ShowInTaskbar = false,
                        SizeToContent = SizeToContent.WidthAndHeight,
                        SystemDecorations = SystemDecorations.None,
                        VerticalAlignment = VerticalAlignment.Center,
                        VerticalContentAlignment = VerticalAlignment.Center,
                    };
                    _draggedControl.Show();

                    DragCue.RenderTransform = _translateTransform;

                    var data = new DataObject();
                    data.Set(DragDropPayload, AssociatedObject);
                    // Execution continues here only after the drag ends, whether by a drop or by
                    // cancelling.
                    await DragDrop.DoDragDrop(e, data, DragDropEffects.Move);

                    // Unsubscribing means the next drag needs a fresh left press before it can
                    // start; the window is closed and the cue is hidden and reset.
                    UnsubscribeFromPointerMoved();
                    _draggedControl.Close();
                    DragCue.IsVisible = false;
                    _isDragging = false;
                    _translateTransform.X = 0;
                    _translateTransform.Y = 0;
                }
            }
        }

        /// <summary>
        /// Only a left press arms the drag by subscribing to PointerMoved;
        /// AssociatedObject_PointerReleased or the end of a drag removes the subscription.
        /// </summary>
        protected virtual void AssociatedObject_PointerPressed(object sender, PointerPressedEventArgs e)
        {
            if (e.GetCurrentPoint(AssociatedObject).Properties.IsLeftButtonPressed)
                (AssociatedObject as InputElement)!.PointerMoved += AssociatedObject_PointerMoved;
        }

        private void AssociatedObject_PointerReleased(object sender, PointerReleasedEventArgs e)
        {
            if (e.InitialPressMouseButton == MouseButton.Left)
                UnsubscribeFromPointerMoved();
        }

        private void OnDragEnter(object sender, DragEventArgs e)
        {
            var data = e.Data.Get(DragDropPayload);
            if (AssociatedObject != data)
                e.DragEffects = DragDropEffects.None;
        }

        private void UnsubscribeFromPointerMoved() =>
            (AssociatedObject as InputElement)!.PointerMoved -= AssociatedObject_PointerMoved;

        /// <summary>
        /// Converts the pointer position, taken relative to visual, to screen coordinates; e.g. a
        /// pointer at screen (400,300) puts the window at (415,315).
        /// </summary>
        private void UpdateDraggedWindowPosition(DragEventArgs e, Visual visual)
        {
            var pointerPosition = e.GetPosition(visual);
            var screenPosition = visual.PointToScreen(pointerPosition);
            _draggedControl.Position = new PixelPoint(
                screenPosition.X + DraggedVisualOffset,
                screenPosition.Y + DraggedVisualOffset);
        }

        /// <summary>
        /// Scans Items linearly and compares by reference, so an item in third place returns 2; an
        /// item that is not found throws InvalidOperationException.
        /// </summary>
        private int GetItemPosition(TViewModel item)
        {
            var itemArgs = AssociatedObject.Items.Cast<object>();
            int index = 0;
            foreach (var arg in itemArgs)
            {
                if (arg == item)
                    return index;
                index++;
            }
            throw new InvalidOperationException($"The following item was not found in the container: {item}");
        }
    }
}
