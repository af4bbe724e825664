using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Diagnostics.CodeAnalysis;

namespace Pelberia.Client;

/// <summary>
/// Extensions for <see cref="IObservable{T}"/>
/// </summary>
public static class ObservableExtensions
{
    /// <summary>
    /// Select and invoke an async function subscription
    /// </summary>
    /// <typeparam name="T">Type of the data being projected</typeparam>
    /// <param name="source">Source to projection</param>
    /// <param name="projection">Projection to perform with async functionality</param>
    /// <returns>Projection as an async observable subscription</returns>
    public static IObservable<IObservable<Unit>> SelectAsync<T>(
        this IObservable<T> source,
        Func<T, Task> projection) =>
        source.Select(t => Observable.FromAsync(() => projection(t)));

    /// <inheritdoc cref="SelectAsync{T}(IObservable{T},Func{T, Task})"/>
    /// <param name="scheduler">Scheduler to use</param>
    public static IObservable<IObservable<Unit>> SelectAsync<T>(
        this IObservable<T> source,
        Func<T, Task> projection,
        IScheduler scheduler) =>
        source.Select(t => Observable.FromAsync(() => projection(t), scheduler));

    /// <summary>
    /// Subscribe and evaluate each step with an async function wait
    /// </summary>
    /// <param name="source">Source to subscribe with async actions</param>
    /// <param name="onNextAsync">Function to invoke on next as an async subscription</param>
    /// <returns>Subscription</returns>
    public static IDisposable SubscribeAsync<T>(
        this IObservable<T> source,
        Func<Task> onNextAsync) =>
        source.Select(_ => Observable.FromAsync(onNextAsync)).Concat()
            .Subscribe();

    /// <inheritdoc cref="SubscribeAsync{T}(IObservable{T},Func{Task})"/>
    public static IDisposable SubscribeAsync<T>(
        this IObservable<T> source,
        Func<Task> onNextAsync,
        IScheduler scheduler) =>
        source.Select(_ => Observable.FromAsync(onNextAsync, scheduler)).Concat()
            .Subscribe();

    /// <inheritdoc cref="SubscribeAsync{T}(IObservable{T},Func{Task})"/>
    /// <param name="onNextAsync">Function which is being invoked with an argument</param>
    public static IDisposable SubscribeAsync<T>(
        this IObservable<T> source,
        Func<T, Task> onNextAsync) =>
        source.Select(t => Observable.FromAsync(() => onNextAsync(t))).Concat()
            .Subscribe();

    /// <inheritdoc cref="SubscribeAsync{T}(IObservable{T},Func{T, Task})"/>
    /// <param name="scheduler">Scheduler to use</param>
    public static IDisposable SubscribeAsync<T>(
        this IObservable<T> source,
        Func<T, Task> onNextAsync,
        IScheduler scheduler) =>
        source.Select(t => Observable.FromAsync(() => onNextAsync(t), scheduler)).Concat()
            .Subscribe();

    /// <summary>
    /// Subscribe and evaluate events concurrent with an async function wait
    /// </summary>
    /// <param name="source">Source to subscribe with async actions</param>
    /// <param name="onNextAsync">Function to invoke on next as an async subscription</param>
    /// <returns>Subscription</returns>
    public static IDisposable SubscribeAsyncConcurrent<T>(
        this IObservable<T> source,
        Func<Task> onNextAsync) =>
        source.Select(
                _ => Observable.FromAsync(onNextAsync))
            .Merge()
            .Subscribe();

    /// <inheritdoc cref="SubscribeAsyncConcurrent{T}(IObservable{T},Func{Task})"/>
    /// <param name="maxConcurrent">Maximum concurrent evaluations</param>
    public static IDisposable SubscribeAsyncConcurrent<T>(
        this IObservable<T> source,
        Func<Task> onNextAsync,
        int maxConcurrent) =>
        source.Select(
                number => Observable.FromAsync(onNextAsync))
            .Merge(maxConcurrent)
            .Subscribe();

    /// <summary>
    /// Observe collection changes from <see cref="INotifyCollectionChanged"/>
    /// </summary>
    /// <param name="collection">Collection to observe</param>
    /// <returns>Observable of collection changed event</returns>
    public static IObservable<EventPattern<NotifyCollectionChangedEventArgs>> ObserveCollectionChanged(
        this INotifyCollectionChanged collection) =>
        Observable.FromEventPattern<NotifyCollectionChangedEventHandler, NotifyCollectionChangedEventArgs>(
            handler => (sender, e) => handler.Invoke(sender, e),
            h => collection.CollectionChanged += h,
            h => collection.CollectionChanged -= h);

    /// <summary>
    /// Wait for collection until a timer triggers
    /// </summary>
    /// <param name="source">Source to collect</param>
    /// <param name="timeSpan">Timer expiration</param>
    /// <param name="timerScheduler">Timer scheduler</param>
    /// <typeparam name="TSource">Type of the source</typeparam>
    /// <returns>Collection of types</returns>
#pragma warning disable RCS1175
    public static IObservable<IList<TSource>> BufferOnDemand<TSource>(
        this IObservable<TSource> source,
        TimeSpan timeSpan,
        IScheduler timerScheduler)
    {
        // The constant key puts every item in one group, and the group's timer starts only when an
        // item opens it, not on a fixed clock. With timeSpan 100 ms and items at 0, 30 and 250 ms,
        // this emits [a, b] at 100 ms and [c] at 350 ms. No empty list is ever emitted, and an
        // open group is flushed when the source completes.
        return source.GroupByUntil(_ => true, _ => Observable.Timer(timeSpan, timerScheduler))
            .SelectMany(group => group.ToArray());
    }
#pragma warning restore RCS1175

    /// <summary>
    /// Buffer on timespan, unless immediate scheduler
    /// </summary>
    /// <param name="source">Source to buffer</param>
    /// <param name="timeSpan">Interval for wait</param>
    /// <param name="scheduler">Scheduler to use</param>
    /// <typeparam name="T">Type fo the source</typeparam>
    /// <returns>List of items if not immediate scheduler, else each item singular list</returns>
    public static IObservable<IList<T>> BufferWhenNotImmediate<T>(
        this IObservable<T> source,
        TimeSpan timeSpan,
        IScheduler scheduler)
    {
        // This is a reference comparison, so only the ImmediateScheduler singleton skips the
        // timing. Other schedulers, including test schedulers, take the timed path below.
        if (scheduler == ImmediateScheduler.Instance)
        {
            // Each item is wrapped in its own one-element list as it arrives, so items are never
            // grouped and no empty lists appear.
            return source.Select(x => new List<T> { x });
        }

        // Time-based Buffer emits on every interval, including empty lists when no item arrived in
        // that window.
        return source.Buffer(timeSpan, scheduler);
    }

    /// <summary>
    /// Throttle if not immediate
    /// </summary>
    /// <param name="source">Observable to throttle</param>
    /// <param name="dueTime">Throttling cd</param>
    /// <param name="scheduler">Scheduler to use</param>
    /// <typeparam name="T">Type of the source</typeparam>
    /// <returns>Throttle observable</returns>
    public static IObservable<T> ThrottleWhenNotImmediate<T>(
        this IObservable<T> source,
        TimeSpan dueTime,
        IScheduler scheduler)
    {
        if (scheduler == ImmediateScheduler.Instance)
        {
            // With the immediate scheduler, every item passes through unchanged and none is
            // dropped.
            return source;
        }

        // An item is dropped whenever another arrives within dueTime. With a 100 ms dueTime, items
        // at 0, 50 and 300 ms yield the 50 ms item at 150 ms and the 300 ms item at 400 ms.
        return source.Throttle(dueTime, scheduler);
    }

    /// <summary>
    /// Sample if not immediate
    /// </summary>
    /// <param name="source">Observable to sample</param>
    /// <param name="interval">Sampling interval</param>
    /// <param name="scheduler">Scheduler to use</param>
    /// <typeparam name="T">Type of the source</typeparam>
    /// <returns>Sampled observable</returns>
    public static IObservable<T> SampleWhenNotImmediate<T>(
        this IObservable<T> source,
        TimeSpan interval,
        IScheduler scheduler)
    {
        if (scheduler == ImmediateScheduler.Instance)
        {
            // With the immediate scheduler, every item passes through unchanged, with no sampling
            // loss.
            return source;
        }

        // Sample emits the latest item once per interval, and only if a new item arrived since the
        // previous tick. Intermediate items are lost.
        return source.Sample(interval, scheduler);
    }

    /// <summary>
    /// Delay only with non immediate scheduler
    /// </summary>
    /// <param name="source">Source observable</param>
    /// <param name="dueTime">Due time to delay</param>
    /// <param name="scheduler">Scheduler to use</param>
    /// <typeparam name="T">Type of the source</typeparam>
    /// <returns>Delay observable</returns>
    public static IObservable<T> DelayWhenNotImmediate<T>(
        this IObservable<T> source,
        TimeSpan dueTime,
        IScheduler scheduler)
    {
        if (scheduler == ImmediateScheduler.Instance)
        {
            // With the immediate scheduler, items are delivered synchronously with no shift.
            return source;
        }

        // Every item is shifted later by dueTime on the given scheduler, and their order is kept.
        return source.Delay(dueTime, scheduler);
    }
}
