using System;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Pelberia.Client.Skia;

/// <summary>
/// A list that raises change notifications, with bulk operations whose notification behaviour is
/// stated for each member.
/// </summary>
public interface IContentCollection<T> : IList<T>, INotifyCollectionChanged
{
    /// <summary>
    /// Add items without triggering CollectionChanged(Add)
    /// </summary>
    /// <param name="collection"></param>
    void AddRange(IEnumerable<T> collection);

    /// <summary>
    /// Insert items without triggering CollectionChanged(Add)
    /// </summary>
    /// <param name="collection"></param>
    /// <param name="index"></param>
    void InsertRange(IEnumerable<T> collection, int index);

    /// <summary>
    /// Add items and trigger CollectionChanged(Add)
    /// </summary>
    /// <param name="collection"></param>
    void Load(IEnumerable<T> collection);

    /// <summary>
    /// Suspend notification of collection changed
    /// </summary>
    /// <returns>IDisposable object for resume notification automatically</returns>
    IDisposable SuspendNotifications();

    /// <summary>
    /// Move the info at the oldIndex to newIndex
    /// </summary>
    /// <param name="oldIndex"></param>
    /// <param name="newIndex"></param>
    void Move(int oldIndex, int newIndex);

    /// <summary>
    /// Remove collection indexed starting at the index->index+count
    /// <br/>
    /// This function is for content reassembly-like and will trigger one CollectionChanged(RemoveRange)
    /// </summary>
    /// <param name="index"></param>
    /// <param name="count"></param>
    void RemoveRange(int index, int count);

    /// <summary>
    /// Array constructor that is synced
    /// </summary>
    /// <returns></returns>
    T[] ToArraySynced();
    /// <summary>
    /// List constructor that is synced
    /// </summary>
    /// <returns></returns>
    List<T> ToListSynced();
}
