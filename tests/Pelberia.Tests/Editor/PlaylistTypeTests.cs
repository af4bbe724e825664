/*
 * Checks PlaylistType's CanEdit rule and its equality.
 */
using Pelberia.Editor.Model;

namespace Pelberia.Tests.Editor;

public class PlaylistTypeTests
{
    [Fact]
    public void A_playlist_can_be_edited_only_while_neither_transient_nor_read_only()
    {
        var playlist = new PlaylistType();
        Assert.True(playlist.CanEdit);

        playlist.IsTransient = true;
        Assert.False(playlist.CanEdit);

        playlist.IsTransient = false;
        playlist.IsReadOnly = true;
        Assert.False(playlist.CanEdit);
    }

    [Fact]
    public void Playlist_types_compare_by_their_flags_and_opening_modes_only()
    {
        // AutoPlay differs, yet the two are equal, so AutoPlay takes no part in equality.
        Assert.Equal(new PlaylistType(isReadOnly: true) { AutoPlay = true }, new PlaylistType(isReadOnly: true));
        Assert.NotEqual(new PlaylistType(isReadOnly: true), new PlaylistType(isSnapshot: true));
    }
}
