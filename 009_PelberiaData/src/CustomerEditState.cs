using LanvaLix.Editor;

namespace Pelberia.Data;

/// <summary>
/// Client state of an edit.
/// </summary>
public class CustomerEditState : ModelState<CustomerEdit>
{
    public CustomerEditState(CustomerEdit data) : base(data)
    {
    }

    /// <summary>
    /// False marks an edit that the commands refuse to save.
    /// </summary>
    public bool CanBeSaved { get; set; } = true;

    /// <summary>
    /// True when another user's edit is shared with this user to view only: the user is among the
    /// read-only sharers and not among the read-write ones.
    /// </summary>
    public bool IsSharedAsReadOnlyFor(string userId) =>
        Data?.User?.Id != userId
        && (Data?.SharedWithUsersReadOnly?.Contains(userId) ?? false)
        && !(Data?.SharedWithUsersReadWrite?.Contains(userId) ?? false);
}
