/*
 * Sends the same docking notifications as the pointer-based behavior, but from a custom window's
 * title-bar drag events. Starting a title drag reports the panel and the screen point, and stores
 * that point in window client coordinates. Each window move recomputes where that grab point lies
 * on screen and forwards it. A title release sends the final point and restores full opacity, and
 * the window turns half transparent while the service accepts moves.
 */
using Pelberia.Editor.ViewModel.Panels;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Xaml.Interactivity;
using Pelberia.Editor.View.Abstraction;
using Pelberia.Editor.ViewModel.Abstract;
using Pelberia.Editor.ViewModel.ViewModel.Tools;
using Pelberia.Themes.Avalonia.Controls;

namespace Pelberia.Editor.View.Controls
{
    public class DockingDragWindowBehavior : Behavior<CustomWindow>
    {
        public static readonly StyledProperty<PanelBaseViewModel> PanelProperty = AvaloniaProperty.Register<DockingDragWindowBehavior, PanelBaseViewModel>(
            nameof(Panel), defaultBindingMode: global::Avalonia.Data.BindingMode.OneWay);

        public PanelBaseViewModel Panel
        {
            get => GetValue(PanelProperty);
            set => SetValue(PanelProperty, value);
        }

        private global::Avalonia.Input.IInputElement? _lastCursorControl;
        /// <summary>
        /// The grab point in client coordinates, so it can be mapped back to screen as the window
        /// moves.
        /// </summary>
        private global::Avalonia.Point _dragStartDiff = new();
        private readonly DockingOverlayService _dockingOverlayService = DependencyResolver.Get<DockingOverlayService>();


        protected override void OnAttached()
        {
            base.OnAttached();
            if (AssociatedObject == null)
                return;

            AssociatedObject.PositionChanged += OnPositionChanged;
            AssociatedObject.TitleDragged += OnTitleDragged;
            AssociatedObject.TitleReleased += OnTitleReleased;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            if (AssociatedObject == null)
                return;

            AssociatedObject.PositionChanged -= OnPositionChanged;
            AssociatedObject.TitleDragged -= OnTitleDragged;
            AssociatedObject.TitleReleased -= OnTitleReleased;
        }

        private void OnTitleReleased(global::Avalonia.PixelPoint? position)
        {
            if (AssociatedObject == null)
                return;

            WindowOpacity.SetWindowOpacity(AssociatedObject, 1);

            // Adding and subtracting Position cancels out, so this is the grab point mapped to
            // screen at the window's current placement.
            var pos = AssociatedObject.Position + AssociatedObject.PointToScreen(_dragStartDiff) - AssociatedObject.Position;
            _dockingOverlayService.NotifyPointerReleased(pos);
        }

        private void OnTitleDragged(global::Avalonia.PixelPoint position)
        {
            if (AssociatedObject == null)
                return;

            // The service gets the raw screen point, and only the client-space copy is kept for
            // later moves.
            _dragStartDiff = AssociatedObject.PointToClient(position);
            _dockingOverlayService.NotifyPointerPressed(Panel, position);
        }

        private void OnPositionChanged(object? sender, global::Avalonia.Controls.PixelPointEventArgs args)
        {
            if (AssociatedObject == null)
                return;

            // Shifts the grab point's screen position by the difference between the reported
            // position and Position; for example, a grab point at (120,110) with Position
            // (100,100) and a reported (150,120) gives (170,130).
            var position = args.Point + AssociatedObject.PointToScreen(_dragStartDiff) - AssociatedObject.Position;

            if (_dockingOverlayService.NotifyPointerMoved(position))
            {
                // Opacity is not set back here when the service returns false; only
                // OnTitleReleased restores it to 1.
                WindowOpacity.SetWindowOpacity(AssociatedObject, 0.5);
            }
        }
    }
}
