/*
 * Turns PropertyChanged events into Rx streams of property names. A stream can be filtered to one
 * property picked by an expression, or mapped to that property's current value.
 * HandlePropertyChanged subscribes such a filtered stream to a callback.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reactive;
using System.Reactive.Linq;
using Pelberia.Client;

namespace Pelberia.Editor.Infrastructure
{
    public static class INotifyPropertyChangedExtensions
    {
        public static IDisposable HandlePropertyChanged<T>(this T notifier, Expression<Func<T, object>> propertyExpression, Action action)
            where T : INotifyPropertyChanged
        {
            // A null notifier yields null rather than a subscription, so callers must check before
            // disposing.
            if (notifier == null)
            {
                return null;
            }

            // The name that ResolveProperty returns is compared with the event's PropertyName by
            // exact string equality. Events raised with a null or empty name, which by convention
            // mean that all properties changed, do not match.
            string propName = notifier.ResolveProperty(propertyExpression, out MemberExpression memberExp);
            return PropertyChangedNotificationStream(notifier)
                .Where(propertyName => propertyName == propName)
                .Subscribe(_ => action?.Invoke());
        }

        public static IObservable<string> PropertyChangedNotificationStream(this INotifyPropertyChanged notifier)
        {
            return Observable
                .FromEventPattern<PropertyChangedEventArgs>(notifier, nameof(notifier.PropertyChanged))
                .Select(args => args.EventArgs.PropertyName);
        }

        public static IObservable<string> PropertyChangedNotificationStream<T>(this T notifier, Expression<Func<T, object>> propertyExpression)
            where T : INotifyPropertyChanged
        {
            string propName = notifier.ResolveProperty(propertyExpression, out MemberExpression memberExp);
            return PropertyChangedNotificationStream(notifier).Where(propertyName => propertyName == propName);
        }


        public static IObservable<TValue> PropertyChangedNotificationStream<T, TValue>(this T notifier, Expression<Func<T, TValue>> propertyExpression)
            where T : INotifyPropertyChanged
        {
            string propName = notifier.ResolveProperty(propertyExpression, out MemberExpression memberExp);
            return PropertyChangedNotificationStream(notifier)
                .Where(propertyName => propertyName == propName)
                .Select(propertyName => notifier.GetValue<TValue>(memberExp, false));
        }
    }
}
