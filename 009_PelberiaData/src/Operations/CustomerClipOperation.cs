using System.Collections.Generic;
using System.Linq;

namespace Pelberia.Data;

/// <summary>
/// A change of the clip arrangement of an edit: clips added, clips deleted by id, or a new order.
/// </summary>
public class CustomerClipOperation
{
    /// <summary>
    /// The kind of change. The second names are the ones some readers switch on.
    /// </summary>
    public enum OperationState
    {
        Add,
        Delete,
        Reorder,
        Update,
        CreateOrUpdate = Add,
        Added = Add,
        Remove = Delete,
        Removed = Delete,
        Order = Reorder,
        Reordered = Reorder,
    }

    public OperationState Action { get; private init; }

    public string EditId { get; private init; }

    public CustomerClipState[] Clips { get; private init; } = [];

    public string[] ClipIds { get; private init; } = [];

    public IDictionary<string, uint> Order { get; private init; } = new Dictionary<string, uint>();

    public static CustomerClipOperation Add(IEnumerable<CustomerClipState> clips)
    {
        var added = clips.ToArray();
        return new CustomerClipOperation
        {
            Action = OperationState.Add,
            Clips = added,
            ClipIds = added.Select(c => c.Data.CustomerClip.Id).ToArray(),
            EditId = added.Select(c => c.Data.CustomerClip.Edit?.Id).FirstOrDefault(id => id != null),
        };
    }

    public static CustomerClipOperation Delete(IEnumerable<string> clipIds)
        => new() { Action = OperationState.Delete, ClipIds = clipIds.ToArray() };

    public static CustomerClipOperation Reorder(string editId, IDictionary<string, uint> order)
        => new() { Action = OperationState.Reorder, EditId = editId, Order = order, ClipIds = order.Keys.ToArray() };
}
