/*
 * Request payload that starts with Handled false; a handler may set it to true.
 */
using System.ComponentModel;

namespace Pelberia.Editor.Model.Events;

public class AddPlayingItemToDestinationRequestEventArgs : HandledEventArgs
{
    public AddPlayingItemToDestinationRequestEventArgs() : base(false)
    {
    }
}
