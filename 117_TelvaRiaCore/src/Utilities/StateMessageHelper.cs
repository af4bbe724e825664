/*
 * Supplies do-nothing IStateMessage and IStateMessage<T> instances for places that need a message
 * object but no traffic. Each is a singleton per type argument. Sending discards the message,
 * listening returns Disposable.Empty and never calls the callback, and reading the current value
 * gives the type's default.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Pelberia.Common;

namespace TelvaRia.Core.Utilities
{
    public class StateMessageHelper
    {
        public static IStateMessage<T> Empty<T>()
        {
            return NullStateMessage<T>.Empty;
        }

        public static IStateMessage Empty()
        {
            return NullStateMessage.Empty;
        }

        private class NullStateMessage<T> : IStateMessage<T>
        {
            /// <summary>
            /// One shared instance per T, and the private constructor keeps every caller on it.
            /// </summary>
            public static readonly IStateMessage<T> Empty = new NullStateMessage<T>();

            private NullStateMessage()
            {
            }

            public IObservable<T> AsObservable(object trackingTarget, bool includeLatest = true)
            {
                // Completes at once without values whatever includeLatest says, so WithLatestFrom
                // over it emits nothing.
                return Observable.Empty<T>();
            }

            public T GetCurrentOrDefault()
            {
                return default;
            }

            public Task<T> GetCurrentOrDefaultAsync()
            {
                // The task is already completed, so awaiting it never waits.
                return Task.FromResult(default(T));
            }

            public IDisposable Listen(object trackingTarget, Action<T> callback)
            {
                return Disposable.Empty;
            }

            public IDisposable ListenIncludeLatest(object trackingTarget, Action<T> callback)
            {
                return Disposable.Empty;
            }

            public void Send(T message)
            {
            }
        }

        private class NullStateMessage : IStateMessage
        {
            public static readonly IStateMessage Empty = new NullStateMessage();

            private NullStateMessage()
            {
            }

            public IObservable<object> AsObservable(object trackingTarget, bool includeLatest = true)
            {
                return Observable.Empty<object>();
            }

            public IDisposable Listen(object trackingTarget, Action callback)
            {
                return Disposable.Empty;
            }

            public void Send()
            {
            }
        }
    }
}
