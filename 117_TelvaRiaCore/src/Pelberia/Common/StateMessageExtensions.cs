/*
 * Adds helpers on IStateMessage: pairing one message stream with the latest value of another,
 * sending a Type message by its generic argument, and bracketing work between a started and a
 * finished message.
 */
using System;
using System.Reactive.Linq;

namespace Pelberia.Common
{
    public static class StateMessageExtensions
    {
        public static IObservable<(T1, T2)> WithLatestFrom<T1, T2>(this IStateMessage<T1> stateMessage1, IStateMessage<T2> stateMessage2, object trackingTarget)
        {
            // With includeLatest false on both streams nothing is replayed on subscription, so
            // messages from stateMessage1 are dropped until stateMessage2 sends at least once
            // afterwards.
            var observable1 = stateMessage1.AsObservable(trackingTarget, includeLatest: false);
            var observable2 = stateMessage2.AsObservable(trackingTarget, includeLatest: false);
            return observable1.WithLatestFrom(observable2, (p1, p2) => (p1, p2));
        }

        public static IObservable<TResult> WithLatestFrom<T1, T2, TResult>(this IStateMessage<T1> stateMessage1, IStateMessage<T2> stateMessage2, object trackingTarget, Func<T1, T2, TResult> resultConverter)
        {
            var observable1 = stateMessage1.AsObservable(trackingTarget, includeLatest: false);
            var observable2 = stateMessage2.AsObservable(trackingTarget, includeLatest: false);
            return observable1.WithLatestFrom(observable2, resultConverter);
        }

        public static void Send<TMessage>(this IStateMessage<Type> stateMessage)
        {
            stateMessage.Send(typeof(TMessage));
        }

        /// <summary>
        /// Sends started now and finished when the returned scope is disposed, so finished is sent
        /// however the work inside the scope ends.
        /// </summary>
        public static IDisposable CreateMessageScope(this IStateMessage started, IStateMessage finished)
        {
            started.Send();
            // Disposable.Create runs finished.Send at most once, even if the scope is disposed
            // repeatedly.
            return System.Reactive.Disposables.Disposable.Create(finished.Send);
        }
    }
}
