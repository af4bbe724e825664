using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Reactive.Concurrency;
using System.Reactive.Linq;

namespace Pelberia.Client.Skia.Extensions;

/// <summary>
/// Rx helpers the views use to follow their view models' collections.
/// </summary>
public static class CollectionChangesExtensions
{
    /// <summary>
    /// The collection's change notifications as lists; each notification is passed on as it is raised.
    /// </summary>
    public static IObservable<IList<NotifyCollectionChangedEventArgs>> AggregateBuffer(this INotifyCollectionChanged source) =>
        Observable.FromEventPattern<NotifyCollectionChangedEventHandler, NotifyCollectionChangedEventArgs>(
                h => source.CollectionChanged += h,
                h => source.CollectionChanged -= h)
            .Select(e => (IList<NotifyCollectionChangedEventArgs>)new[] { e.EventArgs });

    /// <summary>
    /// The scheduler without its long-running optimisation, so work runs on pool threads rather than
    /// dedicated ones.
    /// </summary>
    public static IScheduler DisableLongRunningTasks(this IScheduler scheduler) =>
        scheduler.DisableOptimizations(typeof(ISchedulerLongRunning));
}
