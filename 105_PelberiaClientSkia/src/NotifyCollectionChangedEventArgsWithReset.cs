/*
 * Reset event arguments that also carry a list of items, since the base type's Reset form carries
 * none.
 */
using System.Collections;
using System.Collections.Specialized;

namespace Pelberia.Client.Skia;

public class NotifyCollectionChangedEventArgsWithReset : NotifyCollectionChangedEventArgs
{
    /// <summary>
    /// Private, so instances come only from CreateWithReset, which always uses the Reset action.
    /// </summary>
    private NotifyCollectionChangedEventArgsWithReset(NotifyCollectionChangedAction action) : base(action) { }

    public static NotifyCollectionChangedEventArgsWithReset CreateWithReset(IList resetItems)
    {
        return new NotifyCollectionChangedEventArgsWithReset(NotifyCollectionChangedAction.Reset)
        {
            ResetItems = resetItems
        };
    }

    public IList ResetItems { get; private set; }
}
