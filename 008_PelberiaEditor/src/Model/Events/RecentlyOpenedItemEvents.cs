/*
 * Three pub-sub events cover adding an item, reopening an item and a failed reopen of a recently
 * opened item. All three share one payload that wraps the item.
 */
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Model.Configuration;
using System;

namespace Pelberia.Editor.Model.Events;

public class AddRecentlyOpenedItemEvent : PubSubEvent<RecentlyOpenedItemEventArgs>
{
}

public class ReopenRecentlyOpenedItemEvent : PubSubEvent<RecentlyOpenedItemEventArgs>
{
}

public class RecentlyOpenedItemReopenFailedEvent : PubSubEvent<RecentlyOpenedItemEventArgs>
{
}

public class RecentlyOpenedItemEventArgs : EventArgs
{
    /// <summary>
    /// Settable, so the wrapped item can be replaced after construction.
    /// </summary>
    public RecentlyOpenItem Item {get;set;}
    public RecentlyOpenedItemEventArgs(RecentlyOpenItem item)
    {
        Item = item;
    }
}
