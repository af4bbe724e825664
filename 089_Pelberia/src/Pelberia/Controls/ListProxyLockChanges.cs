/*
 * Runs a change action while holding the caller's lock and collects the collection-changed events
 * the action adds to the list.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Pelberia.Controls;

internal static class ListProxyLockChanges
{
    public static void LockChanges(this ListProxy listProxy, object lockObject, Action<List<NotifyCollectionChangedEventArgs>> action)
    {
        List<NotifyCollectionChangedEventArgs> collectionChangedEvents = new();

        lock (lockObject)
        {
            action.Invoke(collectionChangedEvents);
        }

        // Events are raised only after the lock is released, so handlers never run while the lock
        // is held.
        foreach (NotifyCollectionChangedEventArgs args in collectionChangedEvents)
        {
            listProxy.RaiseCollectionChanged(args);
        }
    }
}
