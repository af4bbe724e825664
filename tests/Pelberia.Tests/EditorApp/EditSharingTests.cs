/*
 * Checks CustomerEditState.IsSharedAsReadOnlyFor for an edit's owner and for users on its
 * read-only list, its read-write list, or both.
 */
using LanvaLix.Editor;
using LanvaLix.Security;
using Pelberia.Data;

namespace Pelberia.Tests.EditorApp;

public class EditSharingTests
{
    [Fact]
    public void An_edit_is_read_only_only_for_its_read_only_sharers()
    {
        var edit = new CustomerEditState(new CustomerEdit
        {
            User = new UserRef { Id = "owner" },
            SharedWithUsersReadOnly = ["viewer", "both"],
            SharedWithUsersReadWrite = ["editor", "both"]
        });

        Assert.True(edit.IsSharedAsReadOnlyFor("viewer"));
        Assert.False(edit.IsSharedAsReadOnlyFor("owner"));
        Assert.False(edit.IsSharedAsReadOnlyFor("editor"));
        // A user on both lists is not read-only.
        Assert.False(edit.IsSharedAsReadOnlyFor("both"));
    }
}
