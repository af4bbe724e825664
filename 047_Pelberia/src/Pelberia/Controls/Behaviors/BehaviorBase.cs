using Avalonia;
using Avalonia.Xaml.Interactivity;

namespace Pelberia.Controls.Behaviors
{
    /// <summary>
    /// A behavior that code attaches to its control on construction (rather than from XAML).
    /// Its teardown is OnDetached, which Detach() runs and which the derived behaviors also call
    /// on Dispose.
    /// </summary>
    public abstract class BehaviorBase<T> : Behavior<T> where T : AvaloniaObject
    {
        protected BehaviorBase(T associatedObject)
        {
            Attach(associatedObject);
        }

        protected virtual void OnDetached()
        {
        }

        protected override void OnDetaching() => OnDetached();
    }
}
