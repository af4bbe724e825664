// Stand-in for ReactiveUI's old collection interfaces (removed from ReactiveUI), written from the
// project's callers: the members they call and implement, nothing more.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace ReactiveUI
{
    /// <summary>Item property-change notifications of a collection (when ChangeTrackingEnabled).</summary>
    public interface IReactiveNotifyCollectionItemChanged<out TSender>
    {
        IObservable<IReactivePropertyChangedEventArgs<TSender>> ItemChanging { get; }
        IObservable<IReactivePropertyChangedEventArgs<TSender>> ItemChanged { get; }
        bool ChangeTrackingEnabled { get; set; }
    }

    public interface IReactiveCollection<out T> : IReactiveNotifyCollectionChanged<T>, IReactiveNotifyCollectionItemChanged<T>,
        IEnumerable<T>, INotifyCollectionChanged, IReactiveObject
    {
        void Reset();
    }

    public interface IReadOnlyReactiveCollection<out T> : IReadOnlyCollection<T>, IReactiveCollection<T>
    {
    }

    public interface IReadOnlyReactiveList<out T> : IReadOnlyReactiveCollection<T>, IReadOnlyList<T>
    {
        bool IsEmpty { get; }
    }

    public interface IReactiveDerivedList<out T> : IReadOnlyReactiveList<T>, IDisposable
    {
    }

    public interface IReactiveList<T> : IReactiveCollection<T>, IList<T>
    {
        bool IsEmpty { get; }
        void AddRange(IEnumerable<T> collection);
        void InsertRange(int index, IEnumerable<T> collection);
        void RemoveAll(IEnumerable<T> items);
        void RemoveRange(int index, int count);
    }
}
