/*
 * Event data naming the requester that a tagging status change concerns.
 */
using System;

namespace Pelberia.Editor.Services.Tagging;

public class TaggingStatusChangedEventArgs : EventArgs
{
    public string RequesterId { get; }

    public TaggingStatusChangedEventArgs(string requesterId)
    {
        RequesterId = requesterId;
    }
}
