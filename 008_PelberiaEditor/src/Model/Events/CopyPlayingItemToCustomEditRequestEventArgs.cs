/*
 * Handleable request naming the target custom edit; Handled starts false through the parameterless
 * HandledEventArgs base.
 */
using System.ComponentModel;

namespace Pelberia.Editor.Model.Events;

public class CopyPlayingItemToCustomEditRequestEventArgs : HandledEventArgs
{
    public string DestinationCustomEditId { get; }

    public CopyPlayingItemToCustomEditRequestEventArgs(string destinationCustomEditId)
    {
        DestinationCustomEditId = destinationCustomEditId;
    }
}
