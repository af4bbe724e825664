/*
 * Turns pointer gestures on a control into docking drag notifications for a DockingOverlayService,
 * which each behavior instance resolves once. A press reports the bound panel and the screen
 * position and remembers which element holds pointer capture. Moves are forwarded only while the
 * pointer is captured, and a release or lost capture ends the drag. The remembered element shows a
 * move cursor while the service accepts moves and goes back to an arrow at the end. Handlers are
 * added in OnAttached and removed in OnDetaching.
 */
using Pelberia.Editor.ViewModel.Panels;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Xaml.Interactivity;
using Pelberia.Editor.ViewModel.Abstract;
using Pelberia.Editor.ViewModel.ViewModel.Tools;

namespace Pelberia.Editor.View.Controls
{
    public class DockingDragControlBehavior : Behavior<Control>
    {
        public static readonly StyledProperty<PanelBaseViewModel> PanelProperty = AvaloniaProperty.Register<DockingDragControlBehavior, PanelBaseViewModel>(
            nameof(Panel), defaultBindingMode: global::Avalonia.Data.BindingMode.OneWay);

        public PanelBaseViewModel Panel
        {
            get => GetValue(PanelProperty);
            set => SetValue(PanelProperty, value);
        }

        /// <summary>
        /// The element that had pointer capture when the last press was handled; cursor changes go
        /// to it, not to AssociatedObject.
        /// </summary>
        private global::Avalonia.Input.IInputElement? _lastCursorControl;
        private readonly DockingOverlayService _dockingOverlayService = DependencyResolver.Get<DockingOverlayService>();

        protected override void OnAttached()
        {
            base.OnAttached();
            if (AssociatedObject == null)
                return;

            AssociatedObject.PointerPressed += OnPointerPressed;
            AssociatedObject.PointerReleased += OnPointerReleased;
            AssociatedObject.PointerMoved += OnPointerMoved;
            AssociatedObject.PointerCaptureLost += OnPointerCaptureLost;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            if (AssociatedObject == null)
                return;

            AssociatedObject.PointerPressed -= OnPointerPressed;
            AssociatedObject.PointerReleased -= OnPointerReleased;
            AssociatedObject.PointerMoved -= OnPointerMoved;
            AssociatedObject.PointerCaptureLost -= OnPointerCaptureLost;
        }

        private void OnPointerCaptureLost(object? sender, PointerCaptureLostEventArgs e)
        {
            // Handle capture lost scenario
            _dockingOverlayService.NotifyCaptureLost();

            // Restores the arrow cursor after the service has been told that capture ended.
            SetCursor(_lastCursorControl, "Arrow");
        }

        private void OnPointerMoved(object? sender, PointerEventArgs e)
        {
            if (AssociatedObject == null)
                return;

            // Positions are relative to the control and become screen coordinates before they
            // reach the service.
            var pos = e.GetPosition(AssociatedObject);

            // Moves without capture, such as hovering, are not forwarded.
            if (e.Pointer.Captured == null)
                return;

            // The service's bool result decides the cursor; a false result leaves the cursor
            // unchanged.
            if (_dockingOverlayService.NotifyPointerMoved(AssociatedObject.PointToScreen(pos)))
            {
                SetCursor(_lastCursorControl, "DragMove");
            }
        }

        private void OnPointerReleased(object? sender, PointerReleasedEventArgs e)
        {
            if (AssociatedObject == null)
                return;

            var pos = e.GetPosition(AssociatedObject);

            _dockingOverlayService.NotifyPointerReleased(AssociatedObject.PointToScreen(pos));

            SetCursor(_lastCursorControl, "Arrow");
        }

        private void OnPointerPressed(object? sender, PointerPressedEventArgs e)
        {
            if (AssociatedObject == null)
                return;

            var pos = e.GetPosition(AssociatedObject);
            _dockingOverlayService.NotifyPointerPressed(Panel, AssociatedObject.PointToScreen(pos));
            // Read after the service was notified, so this is whatever element holds capture at
            // that point; if it is null, later cursor calls do nothing.
            _lastCursorControl = e.Pointer.Captured;
        }

        private static void SetCursor(IInputElement? inputElement, string cursor)
        {
            // Only InputElement instances get a cursor; null and other IInputElement types are
            // skipped, and Cursor.Parse takes a standard cursor type name such as "Arrow" or
            // "DragMove".
            if (inputElement is InputElement element)
                element.Cursor = Cursor.Parse(cursor);
        }
    }
}
