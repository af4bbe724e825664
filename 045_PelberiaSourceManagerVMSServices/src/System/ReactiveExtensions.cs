using System.Reactive.Concurrency;
using System.Reactive.Threading.Tasks;
using System.Runtime.CompilerServices;
using ReactiveUI;

namespace System;

// ReSharper disable once InconsistentNaming
public static class ReactiveExtensions
{
    /// <summary>
    /// Dispatch an update asynchronously to the UI
    /// </summary>
    /// <param name="source"></param>
    /// <param name="update"></param>
    /// <typeparam name="T"></typeparam>
    public static async Task<T> DispatchUpdate<T>(this T source, Action<T> update)
    {
        // Completed from the scheduled action, so callers resume only after the update has run on
        // the main thread scheduler.
        var tcs = new TaskCompletionSource<T>();
        RxApp.MainThreadScheduler.Schedule(()=>
        {
            try
            {
                update(source);
                // If the update throws, the returned task is faulted with that exception instead.
                tcs.TrySetResult(source);
            }
            catch (Exception ex)
            {
                tcs.TrySetException(ex);
            }
        });
        
        //Wait until update completes
        return await tcs.Task.ConfigureAwait(false);    
    }
    
    /// <summary>
    /// Sets backing field and raises OnUI property changed event
    /// </summary>
    /// <param name="source">object which is raising property change</param>
    /// <param name="backingField">pointer to backing field</param>
    /// <param name="newValue">backing field new value</param>
    /// <param name="propertyName">name of the property that changed</param>
    /// <exception cref="ArgumentNullException"><paramref name="propertyName" /> is <c>null</c>.</exception>
    /// <typeparam name="TObj"></typeparam>
    /// <typeparam name="TRet">property type</typeparam>
    public static void RaiseOnUIAndSetIfChanged<TObj, TRet>(this TObj source, ref TRet backingField, TRet newValue, [CallerMemberName] string? propertyName = default) where TObj : IReactiveObject
    {
        // Uses the default equality comparer, so setting an equal value raises no notification.
        if (!EqualityComparer<TRet>.Default.Equals(backingField, newValue))
        {
            backingField = newValue;
            source.RaiseOnUIPropertyChanged(propertyName);
        }
    }

    /// <summary>
    /// raises on ui thread <see cref="source"/>  property changed event
    /// </summary>
    /// <param name="source">object raising event</param>
    /// <param name="propertyName"></param>
    /// <exception cref="ArgumentNullException"><paramref name="propertyName" /> is <c>null</c>.</exception>
    /// <typeparam name="TObj"></typeparam>
    public static void RaiseOnUIPropertyChanged<TObj>(this TObj source, [CallerMemberName] string? propertyName = default) where TObj : IReactiveObject
    {
        // The event is queued, not raised inline, so subscribers may see it after later code on
        // the calling thread has run.
        RxApp.MainThreadScheduler.Schedule(()=> source.RaisePropertyChanged(propertyName));
    }
}
