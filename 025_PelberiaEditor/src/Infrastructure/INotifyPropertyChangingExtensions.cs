/*
 * Mirrors the PropertyChanged helpers for PropertyChanging: streams of changing property names,
 * filtered to one property by an expression or mapped to its value, plus a shortcut that
 * subscribes a callback.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reactive.Linq;
using Pelberia.Client;

namespace Pelberia.Editor.Infrastructure
{
    public static class INotifyPropertyChangingExtensions
    {
        public static IDisposable HandlePropertyChanging<T>(this T notifier, Expression<Func<T, object>> propertyExpression, Action action)
            where T : INotifyPropertyChanging
        {
            // Returns null, not an empty subscription, when there is nothing to observe.
            if (notifier == null)
            {
                return null;
            }

            // Matching uses exact equality with the resolved name, so a null or empty PropertyName
            // never triggers the action.
            string propName = notifier.ResolveProperty(propertyExpression, out MemberExpression memberExp);
            return PropertyChangingNotificationStream(notifier)
                .Where(propertyName => propertyName == propName)
                .Subscribe(_ => action?.Invoke());
        }

        public static IObservable<string> PropertyChangingNotificationStream<T>(this T notifier, Expression<Func<T, object>> propertyExpression)
            where T : INotifyPropertyChanging
        {
            string propName = notifier.ResolveProperty(propertyExpression, out MemberExpression memberExp);
            return PropertyChangingNotificationStream(notifier).Where(propertyName => propertyName == propName);
        }

        public static IObservable<TValue> PropertyChangingNotificationStream<T, TValue>(this T notifier, Expression<Func<T, TValue>> propertyExpression)
            where T : INotifyPropertyChanging
        {
            string propName = notifier.ResolveProperty(propertyExpression, out MemberExpression memberExp);
            return PropertyChangingNotificationStream(notifier)
                .Where(propertyName => propertyName == propName)
                .Select(propertyName => notifier.GetValue<TValue>(memberExp, false));
        }

        public static IObservable<string> PropertyChangingNotificationStream(this INotifyPropertyChanging notifier)
        {
            // Binds to the event by name through reflection; each subscription adds its own
            // handler and removes it when disposed.
            return Observable
                .FromEventPattern<PropertyChangingEventArgs>(notifier, nameof(notifier.PropertyChanging))
                .Select(args => args.EventArgs.PropertyName);
        }
    }
}
