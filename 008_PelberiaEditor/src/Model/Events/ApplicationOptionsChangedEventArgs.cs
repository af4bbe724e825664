/*
 * Payload for options changes; IsFromLoadRequest is fixed at construction and cannot change later.
 */
using System;

namespace Pelberia.Editor.Model.Events;

public class ApplicationOptionsChangedEventArgs : EventArgs
{
    public bool IsFromLoadRequest { get; }

    public ApplicationOptionsChangedEventArgs(bool isFromLoadRequest)
    {
        IsFromLoadRequest = isFromLoadRequest;
    }
}
