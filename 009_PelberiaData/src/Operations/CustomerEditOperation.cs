using System.Collections.Generic;
using System.Linq;

namespace Pelberia.Data;

/// <summary>
/// A change of the set of edits: edits added or updated, or edits deleted by id.
/// </summary>
public class CustomerEditOperation
{
    /// <summary>
    /// The kind of change. AddData and RemoveId are the names some readers switch on.
    /// </summary>
    public enum OperationState
    {
        CreateOrUpdate,
        Delete,
        Finished,
        AddData = CreateOrUpdate,
        RemoveId = Delete,
    }

    public OperationState Action { get; private init; }

    public CustomerEditState[] Edits { get; private init; } = [];

    public string[] EditIds { get; private init; } = [];

    public static CustomerEditOperation Add(IEnumerable<CustomerEditState> edits)
    {
        var added = edits.ToArray();
        return new CustomerEditOperation
        {
            Action = OperationState.CreateOrUpdate,
            Edits = added,
            EditIds = added.Select(e => e.Data.Id).ToArray(),
        };
    }

    public static CustomerEditOperation Delete(IEnumerable<string> editIds)
        => new() { Action = OperationState.Delete, EditIds = editIds.ToArray() };
}
