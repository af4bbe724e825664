/*
 * Rx helpers for awaiting the first value a triggered action produces, and for subscriptions that
 * do not keep their subscriber alive. SubscribeWeakly holds the target through a WeakReference and
 * disposes its own subscription when a value arrives after the target was collected.
 * AsWeakObservableFor wraps a source so that each subscriber is held weakly by a WeakObserver,
 * while a static ConditionalWeakTable keeps that subscriber reachable only as long as the tracking
 * target lives; once the subscriber is gone, the next notification disposes the source
 * subscription.
 */
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace System.Reactive.Linq
{
    public static class Extensions
    {
        /// <summary>
        /// Subscribes before running trigger, so a value raised by trigger itself is not missed. Later
        /// values are ignored; completion or error without a value faults the task.
        /// </summary>
        public static async Task<T> FirstAsync<T>(this IObservable<T> source, Action trigger)
        {
            var taskAwaiter = new TaskCompletionSource<T>();

            // The subscription stays open across the await and is disposed when the task finishes
            // or trigger throws; the TrySet calls make later values or a completion after the
            // first value harmless.
            using (source.Subscribe(
                a => taskAwaiter.TrySetResult(a),
                e => taskAwaiter.TrySetException(e),
                () => taskAwaiter.TrySetException(new InvalidOperationException("Sequence contains no elements."))))
            {
                trigger();
                return await taskAwaiter.Task;
            }
        }
    }
}

namespace System
{
    public static class WeakObservableExtensions
    {
        /// <summary>
        /// Subscribes to an observable sequence in a weak manner the onNext method should be static as otherwise
        /// the target can be kept alive by the observable callback from a strong reference.
        /// </summary>
        public static IDisposable SubscribeWeakly<T, TTarget>(this IObservable<T> observable, TTarget target, Action<TTarget, T> onNext)
            where TTarget : class
        {
            IDisposable subscription = null;
            // The subscription lambda below captures only this weak reference to target.
            var reference = new WeakReference(target);
            // A closure or instance method would keep a reference to its owner, which could keep
            // target alive, so only static methods and lambdas that capture nothing are accepted.
            var owner = onNext.Target;
            // Accepted: a null Target (a static method), or a Target whose type carries
            // CompilerGeneratedAttribute and has no instance fields; an ordinary class or a Target
            // with any instance field throws.
            if (owner != null
                && !(owner.GetType().IsDefined(typeof(CompilerGeneratedAttribute), false)
                     && owner.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Length == 0))
            {
                throw new ArgumentException("onNext must refer to a static method, or else the subscription can still hold a strong reference to target");
            }

            subscription = observable.Subscribe(item =>
            {
                // The target is resolved again for every value.
                var strongTarget = reference?.Target as TTarget;
                if (strongTarget != null)
                {
                    onNext(strongTarget, item);
                }
                else
                {
                    // Once target has been collected, the next value disposes the subscription and
                    // drops the reference, so onNext is never called again.
                    subscription?.Dispose();
                    subscription = null;
                    reference = null;
                }
            });
            return subscription;
        }

        public static IObservable<T> AsWeakObservableFor<T>(this IObservable<T> source, object trackingTarget)
        {
            // Only trackingTarget is checked; source is not validated here.
            CommonContract.RequiresArgumentNotNull(trackingTarget != null, nameof(trackingTarget));

            return new WeakObservable<T>(trackingTarget, source);
        }

        private class WeakObservable<T> : IObservable<T>
        {
            private IObservable<T> _source;

            private WeakReference _target;

            public WeakObservable(object target, IObservable<T> source)
            {
                _source = source;
                _target = new WeakReference(target);
            }

            IDisposable IObservable<T>.Subscribe(IObserver<T> observer)
            {
                // If the target is already collected, this returns an empty disposable and never
                // subscribes to the source.
                var target = _target.Target;

                if (target == null)
                {
                    return Disposable.Empty;
                }
                else
                {
                    var weakObserver = new WeakObserver<T>(target, observer);
                    var subscription = _source.Subscribe(weakObserver);
                    // The WeakObserver is returned as the disposable, so disposing it ends the
                    // source subscription and unregisters the observer from the table.
                    weakObserver.Subscription = subscription;
                    return weakObserver;
                }
            }
        }

        private class WeakObserver<T> : IObserver<T>, IDisposable
        {
            /// <summary>
            /// Keyed by target, so each HashSet and the observers in it stay reachable while that
            /// target is alive and become collectable with it; this is what keeps an observer alive
            /// even though _observer is weak.
            /// </summary>
            private static readonly ConditionalWeakTable<object, HashSet<IObserver<T>>> _references
                = new ConditionalWeakTable<object, HashSet<IObserver<T>>>();

            private WeakReference _observer;

            private WeakReference _target;

            public IDisposable Subscription;

            public WeakObserver(object target, IObserver<T> observer)
            {
                if (!_references.TryGetValue(target, out var referencesHash))
                {
                    _references.Add(target, referencesHash = new HashSet<IObserver<T>>());
                }

                referencesHash.Add(observer);

                _observer = new WeakReference(observer);
                _target = new WeakReference(target);
                Subscription = null;
            }

            /// <summary>
            /// Returns null once the observer has been collected and, by default, disposes the
            /// source subscription at that point.
            /// </summary>
            private IObserver<T> GetTarget(bool disposeIfNotAlive = true)
            {
                var observer = _observer.Target as IObserver<T>;

                if (observer == null & disposeIfNotAlive)
                {
                    Dispose();
                }

                return observer;
            }

            void IObserver<T>.OnCompleted()
            {
                GetTarget()?.OnCompleted();
            }

            void IObserver<T>.OnError(Exception error)
            {
                GetTarget()?.OnError(error);
            }

            void IObserver<T>.OnNext(T value)
            {
                GetTarget()?.OnNext(value);
            }

            public void Dispose()
            {
                // Ends the source subscription, then removes the observer from the target's set
                // only if both are still alive, so the observer can be collected.
                Subscription?.Dispose();
                Subscription = null;
                var target = _target.Target;
                var observer = _observer.Target as IObserver<T>;
                if (target != null && observer != null && _references.TryGetValue(target, out var referencesHash))
                {
                    referencesHash.Remove(observer);
                }
            }
        }
    }
}
