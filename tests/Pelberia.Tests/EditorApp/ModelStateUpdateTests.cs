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

    // A playlist's Duplicate and Paste save copies of the selected clips: a copy is a new clip on the
    // server, so deleting it later leaves the original.
    [Fact]
    public void A_copy_of_a_clip_drops_its_id_and_keeps_its_content()
    {
        var clip = new CustomerClipState(new EditorClip { CustomerClip = new CustomerClip { Id = "c1", Title = "Corner three" } });

        var copy = (CustomerClipState)clip.Clone(true);

        Assert.Null(copy.Data.CustomerClip.Id);
        Assert.Equal("Corner three", copy.Data.CustomerClip.Title);
        Assert.Equal("c1", clip.Data.CustomerClip.Id);
    }
}
