/*
 * Payload for busy-state changes; both media player stateful flags default to true and
 * ForceNotBusy defaults to false.
 */
using System;

namespace Pelberia.Editor.Model.Events;

public class ApplicationIsBusyEventArgs : EventArgs
{
    public bool IsBusy;
    public bool ForceNotBusy;
    public bool MediaPlayerStatefulPause = true;
    public bool MediaPlayerStatefulResume = true;

    public ApplicationIsBusyEventArgs(bool isBusy)
    {
        IsBusy = isBusy;
    }
}
