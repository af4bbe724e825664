using System;
using System.Reactive.Linq;

namespace Avalonia
{
    /// <summary>
    /// Typed wrappers over AddClassHandler that skip senders not of TTarget.
    /// </summary>
    public static class PerspexPropertyExtensionsEx
    {
        /// <summary>
        /// Subscribes an subscriber for property changed events that are sent to instances
        /// of the type <typeparamref name="TTarget"/>.
        /// </summary>
        /// <typeparam name="TTarget">The class for which to subscribe.</typeparam>
        /// <param name="observable">
        /// An observable that is intercepted by filtering sender and downcasting type to <typeparamref name="TTarget"/>.
        /// Use it in combination with property descriptor overloaded method: <see cref="Avalonia.AvaloniaObject.PropertyChanged"/>.
        /// </param>
        /// <param name="action">
        /// An action that is called when a class <typeparamref name="TTarget"/> raises property changed.
        /// </param>
        public static IDisposable AddClassHandlerForPropertyValue<TTarget, TValue>(this IObservable<AvaloniaPropertyChangedEventArgs> observable, Action<TTarget, TValue, TValue> action)
            where TTarget : AvaloniaObject
        {
            // Old and new values are cast straight to TValue, so they must hold that type. A null
            // value only casts when TValue is a reference or nullable type.
            return observable.AddClassHandler<TTarget>((t, e) => action(t, (TValue)e.OldValue!, (TValue)e.NewValue!));
        }

        /// <summary>
        /// The handler is called on each event to get the action for that sender, so it can return
        /// a method bound to the sender.
        /// </summary>
        public static IDisposable AddClassHandlerForPropertyValue<TTarget, TValue>(this IObservable<AvaloniaPropertyChangedEventArgs> observable, Func<TTarget, Action<TValue, TValue>> handler)
               where TTarget : AvaloniaObject
        {
            return observable.Subscribe(e =>
            {
                // Senders of other types are ignored.
                if (e.Sender is TTarget)
                {
                    handler((TTarget)e.Sender)((TValue)e.OldValue!, (TValue)e.NewValue!);
                }
            });
        }

        /// <summary>
        /// Subscribes an subscriber for property changed events that are sent to instances
        /// of the type <typeparamref name="TTarget"/>.
        /// </summary>
        /// <typeparam name="TTarget">The class for which to subscribe.</typeparam>
        /// <param name="observable">
        /// An observable that is intercepted by filtering sender and downcasting type to <typeparamref name="TTarget"/>.
        /// Use it in combination with property descriptor overloaded method: <see cref="Avalonia.AvaloniaObject.PropertyChanged"/>.
        /// </param>
        /// <param name="action">
        /// An action that is called when a class <typeparamref name="TTarget"/> raises property changed.
        /// </param>
        public static IDisposable AddClassHandlerForPropertyValue<TTarget>(this IObservable<AvaloniaPropertyChangedEventArgs> observable, Action<TTarget> action)
             where TTarget : AvaloniaObject
        {
            // The values are dropped; only the sender reaches the action.
            return observable.AddClassHandler<TTarget>((t, e) => action(t));
        }

        public static IDisposable AddClassHandlerForPropertyValue<TTarget>(this IObservable<AvaloniaPropertyChangedEventArgs> observable, Func<TTarget, Action> handler)
            where TTarget : AvaloniaObject
        {
            // The handler runs on every event and its returned action is invoked at once.
            return observable.AddClassHandler<TTarget>((t, e) => handler(t)());
        }
    }
}
