/*
 * Pairs each element with the time since the first element passed through. The start time lives in
 * one closure per call, so all subscriptions share it and it is set only once.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;

namespace TelvaRia.Core.Extensions
{
    public static class LoadingStatusSubjectObservableExtensions
    {
        public static IObservable<TimeInterval<T>> TotalTimeInterval<T>(this IObservable<T> observable)
        {
            var start = DateTime.MinValue;
            return observable.Select(v =>
            {
                if (start == DateTime.MinValue)
                {
                    start = DateTime.Now;
                }

                return new TimeInterval<T>(v, DateTimeOffset.Now - start);
            });
        }
    }
}
