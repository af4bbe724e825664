/*
 * Describes a change to event tags as an action plus the tags it covers; each factory copies the
 * given tags into a new array, so later changes to the caller's sequence do not alter the
 * operation.
 */
using System.Collections.Generic;
using System.Linq;
using LanvaLix.Tagging;

namespace Pelberia.Data;

/// <summary>
/// Event tags added or removed.
/// </summary>
public class EventTagOperation
{
    public enum OperationState
    {
        Add,
        Remove,
        Added = Add,
        Removed = Remove,
        /// <summary>
        /// Updated shares Add's value, so an update and an add are indistinguishable.
        /// </summary>
        Updated = Add
    }

    public OperationState Action { get; private init; }

    public EventTag[] Tags { get; private init; } = [];

    public static EventTagOperation Add(EventTag tag) => Add([tag]);

    public static EventTagOperation Add(IEnumerable<EventTag> tags) => new() { Action = OperationState.Add, Tags = tags.ToArray() };

    public static EventTagOperation Delete(EventTag tag) => Delete([tag]);

    public static EventTagOperation Delete(IEnumerable<EventTag> tags) => new() { Action = OperationState.Remove, Tags = tags.ToArray() };
}
