using LanvaLix.Editor;
using Pelberia.Data;

namespace Pelberia.Tests.EditorApp;

public class ModelStateUpdateTests
{
    [Fact]
    public void An_edit_state_takes_over_newer_changes_and_ignores_older_ones()
    {
        var edit = new CustomerEditState(new CustomerEdit { Id = "e1", Title = "Old" }) { Version = 2 };

        Assert.True(edit.Update(new CustomerEditState(new CustomerEdit { Id = "e1", Title = "New" }) { Version = 3 }));
        Assert.False(edit.Update(new CustomerEditState(new CustomerEdit { Id = "e1", Title = "Older" }) { Version = 1 }));

        Assert.Equal("New", edit.Data.Title);
        Assert.Equal(3u, edit.Version);
    }
}
