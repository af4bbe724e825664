/*
 * Checks three parts of the edit model: where condensed playback starts in a clip, which sport id
 * an edit reference reports, and how documents compare in a set under GenericDataModelComparer.
 * Clip is a bare IPlaybackContent whose start and end are in milliseconds, so 20_000 to 60_000 is
 * 20 s to 60 s.
 */
using Pelberia.Editor;
using Pelberia.Editor.Data.Model;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Model.Playback;
using LanvaLix;

namespace Pelberia.Tests.Editor;

public class EditModelTests
{
    private sealed class Clip(ulong start, ulong end) : IPlaybackContent
    {
        public string Title => "clip";
        public MediaContentType ContentType => default;
        public bool CanTrim => true;
        public bool CanSwitchPlayerMode => false;
        public bool CanStartLate => true;
        public string Id => "c1";
        public IEnumerable<TrimmingBase> GetTrimmings() => [];
        public bool SetTrimming(TrimmingBase trimming, double? sourceLength) => false;
        public ulong GetPlaybackStartTime() => start;
        public ulong GetPlaybackEndTime() => end;
    }

    [Fact]
    public void Condensed_playback_starts_at_least_three_seconds_before_the_end_and_never_before_the_start()
    {
        var clip = new Clip(start: 20_000, end: 60_000);

        // Asking for 1 s is less than the 3 s minimum, so the minimum applies: the 60 s end minus
        // 3 s gives 57 s.
        clip.GetCondensePlaybackPositions(TimeSpan.FromSeconds(1), out var late);
        Assert.Equal(TimeSpan.FromSeconds(57), late);

        // Going 90 s back from the 60 s end would land before the start, so the start, 20 s, is
        // used.
        clip.GetCondensePlaybackPositions(TimeSpan.FromSeconds(90), out late);
        Assert.Equal(TimeSpan.FromSeconds(20), late);

        // Counted from the start, 10 s after 20 s gives 30 s.
        clip.GetCondensePlaybackPositions(TimeSpan.FromSeconds(10), out late, relativeToStartTime: true);
        Assert.Equal(TimeSpan.FromSeconds(30), late);
    }

    [Fact]
    public void A_team_source_edit_names_its_own_sport_and_any_other_edit_takes_its_playlist_types()
    {
        var soccerPlaylist = new SportSpecificPlaylistType("soccer");

        // A team source edit reports its own SportId, hockey. A custom edit takes soccer from its
        // playlist type instead, and a plain PlaylistType gives null.
        Assert.Equal("hockey", new TeamSourceEditReference { SportId = "hockey", PlaylistType = soccerPlaylist }.TryGetSportId());
        Assert.Equal("soccer", new CustomEditReference { SportId = "hockey", PlaylistType = soccerPlaylist }.TryGetSportId());
        Assert.Null(new CustomEditReference { PlaylistType = new PlaylistType() }.TryGetSportId());
    }

    // An inline reference (Id alone) and a linked one (Id and Iid) to the same document are one item.
    [Fact]
    public void Documents_of_one_id_are_one_item_in_a_set_whatever_their_iids()
    {
        var comparer = GenericDataModelComparer.Instance;

        // Iid 5 against no Iid, and Iid 5 against Iid 7, each still leave one element in the set.
        Assert.Single(new HashSet<DocumentRef>([new DocumentRef("e1"), new DocumentRef("e1") { Iid = 5 }], comparer));
        Assert.Single(new HashSet<IDocument>([new ApiEntity { Id = "e1", Iid = 5 }, new ApiEntity { Id = "e1", Iid = 7 }], comparer));
    }
}
