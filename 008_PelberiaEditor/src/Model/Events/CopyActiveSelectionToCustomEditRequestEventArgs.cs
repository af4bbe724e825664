/*
 * Payload naming the custom edit that receives the copied active selection; the id is read-only
 * after construction.
 */
using System;

namespace Pelberia.Editor.Model.Events;

public class CopyActiveSelectionToCustomEditRequestEventArgs : EventArgs
{
    public string DestinationCustomEditId { get; }

    public CopyActiveSelectionToCustomEditRequestEventArgs(string destinationCustomEditId)
    {
        DestinationCustomEditId = destinationCustomEditId;
    }
}
