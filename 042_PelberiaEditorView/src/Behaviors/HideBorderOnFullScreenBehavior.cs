/*
 * Sets a window's border thickness to zero while the window is maximized and puts back the first
 * thickness that was set otherwise. OnAttached watches WindowState through ReactiveUI and applies
 * the current state at once. The property's coerce callback records the first value it sees, and
 * the restore path uses that value. Detaching disposes the subscription.
 */
using System;
using System.Reactive.Linq;
using Avalonia;
using Avalonia.Data;
using Avalonia.Xaml.Interactivity;
using Avalonia.Controls;
using Pelberia.Editor.Services;
using ReactiveUI;

namespace Pelberia.Editor.View.Behaviors
{
    public class HideBorderOnFullScreenBehavior : Behavior<Window>
    {
        private static readonly Thickness ZeroThickness = new Thickness(0);
        /// <summary>
        /// Two-way by default so a bound source sees the zeroed value; the last argument is the
        /// coerce callback that runs on each set.
        /// </summary>
        public static readonly AvaloniaProperty BorderThicknessProperty = AvaloniaProperty.Register<HideBorderOnFullScreenBehavior, Thickness>(
            nameof(BorderThickness), ZeroThickness, false, BindingMode.TwoWay, null, OnBorderThicknessChanged);
        /// <summary>
        /// First thickness seen by the coerce callback. While it is null, a non-maximized state
        /// changes nothing.
        /// </summary>
        private Thickness? _borderThickness;
        private IDisposable _subscription;

        public Thickness BorderThickness
        {
            get => (Thickness)GetValue(BorderThicknessProperty);
            set => SetValue(BorderThicknessProperty, value);
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            // Skip(1) drops the value emitted on subscribe; the initial state is applied directly
            // below.
            _subscription = AssociatedObject
                .WhenAnyValue(p => p.WindowState)
                .Skip(1)
                .Subscribe(OnStateChanged);
            OnStateChanged(AssociatedObject.WindowState);
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            
            _subscription?.Dispose();
            _subscription = null;
        }

        /// <summary>
        /// Example: a binding sets 4, then the window is maximized and BorderThickness becomes 0;
        /// on return to Normal it goes back to 4.
        /// </summary>
        private void OnStateChanged(WindowState state)
        {
            if (state == WindowState.Maximized)
            {
                BorderThickness = ZeroThickness;
                return;
            }
            
            if (_borderThickness.HasValue)
                BorderThickness = _borderThickness.Value;
        }

        /// <summary>
        /// Records the first value set and keeps it for later changes.
        /// </summary>
        private static Thickness OnBorderThicknessChanged(AvaloniaObject obj, Thickness newValue)
        {
            var beh = obj as HideBorderOnFullScreenBehavior;
            // Setting zero when maximized also passes through here, so if that is the first set,
            // zero is what later restores.
            if (!beh._borderThickness.HasValue)
                beh._borderThickness = newValue;
            
            return newValue;
        }
    }
}
