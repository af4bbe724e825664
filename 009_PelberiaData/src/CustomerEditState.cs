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

    public bool IsOwnedBy(string userId) => Data?.User?.Id == userId;

    public bool IsOwnedByOrSharedAsReadWriteFor(string userId) =>
        IsOwnedBy(userId) || (Data?.SharedWithUsersReadWrite?.Contains(userId) ?? false);

    /// <summary>
    /// True when another user's edit is shared with this user to view only: the user is among the
    /// read-only sharers and not among the read-write ones.
    /// </summary>
    public bool IsSharedAsReadOnlyFor(string userId) => GetShareStatusFor(userId) == ShareStatus.SharedReadOnly;

    /// <summary>
    /// The owner sees how the edit is shared with others (read-write before read-only); any other
    /// user sees how it is shared with him.
    /// </summary>
    public ShareStatus GetShareStatusFor(string userId)
    {
        var readWrite = Data?.SharedWithUsersReadWrite;
        var readOnly = Data?.SharedWithUsersReadOnly;
        if (IsOwnedBy(userId))
        {
            return readWrite?.Count > 0 ? ShareStatus.SharingReadWrite
                : readOnly?.Count > 0 ? ShareStatus.SharingReadOnly
                : ShareStatus.None;
        }

        return readWrite?.Contains(userId) == true ? ShareStatus.SharedReadWrite
            : readOnly?.Contains(userId) == true ? ShareStatus.SharedReadOnly
            : ShareStatus.None;
    }
}
