/*
 * Moves keyboard focus to a chosen control when the attached CheckBox is clicked into the checked
 * state. OnAttached and OnDetaching add and remove the Click handler, and the handler does nothing
 * while ControlToFocus is null.
 */
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Threading;
using Avalonia.Xaml.Interactivity;

namespace Pelberia.Themes.Avalonia.Behaviors
{
    public class CheckboxPropagateFocusBehaviour : Behavior<CheckBox>
    {
        public static readonly StyledProperty<Control> ControlToFocusProperty =
            AvaloniaProperty.Register<CheckboxPropagateFocusBehaviour, Control>(nameof(ControlToFocus));

        public Control ControlToFocus
        {
            get => GetValue(ControlToFocusProperty);
            set => SetValue(ControlToFocusProperty, value);
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            if (AssociatedObject == null)
            {
                return;
            }

            AssociatedObject.Click += OnClick;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            if (AssociatedObject == null)
            {
                return;
            }

            AssociatedObject.Click -= OnClick;
        }

        private void OnClick(object sender, global::Avalonia.Interactivity.RoutedEventArgs e)
        {
            if (ControlToFocus == null)
            {
                return;
            }

            // The focus step is queued on the UI thread and runs after a 10 ms delay, so IsChecked
            // and ControlToFocus are read again at that later moment; a click that leaves the box
            // unchecked focuses nothing.
            Dispatcher.UIThread.InvokeAsync(async() =>
            {
                await Task.Delay(10);
                if (AssociatedObject?.IsChecked == true)
                {
                    ControlToFocus?.Focus();
                }
            });
        }
    }
}
