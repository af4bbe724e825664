/*
 * Parses HLS text with HLSSerializer and checks the media playlist it builds. It checks the media
 * sequence, the end-list flag, the segment URIs, start times and discontinuity marks, and the
 * total duration. It also checks which inputs are refused with ArgumentException.
 */
using Pelberia.Media.Formats.HLS;

namespace Pelberia.Tests.Media;

// The video download job reads HLS playlists to find the segments it fetches.
public class HlsPlaylistReadingTests
{
    [Fact]
    public void MediaPlaylistSegmentsStartWhereThePreviousEnds()
    {
        // Deserialize returns the general playlist type; a media playlist comes back as
        // HLSMediaPlaylist.
        var playlist = (HLSMediaPlaylist)new HLSSerializer().Deserialize(
            "#EXTM3U\n#EXT-X-VERSION:3\n#EXT-X-TARGETDURATION:10\n#EXT-X-MEDIA-SEQUENCE:5\n" +
            "#EXTINF:9.5,\nseg0.ts\n#EXT-X-DISCONTINUITY\n#EXTINF:4,\nseg1.ts\n#EXT-X-ENDLIST\n");

        Assert.Equal(5, playlist.MediaSequence);
        Assert.True(playlist.IsFinal);
        Assert.Equal(new[] { "seg0.ts", "seg1.ts" }, playlist.Segments.Select(s => s.Uri));
        // A segment's start is the sum of the durations before it: seg1 starts after seg0's 9.5
        // seconds.
        Assert.Equal(TimeSpan.FromSeconds(9.5), playlist.Segments[1].StartTime);
        // The DISCONTINUITY tag marks the segment that follows it, seg1, and not seg0.
        Assert.Equal(new[] { false, true }, playlist.Segments.Select(s => s.IsDiscontinuity));
        // 9.5 + 4 = 13.5 seconds.
        Assert.Equal(TimeSpan.FromSeconds(13.5), playlist.TotalDuration);
    }

    // A live playlist's discontinuity sequence counter is not itself a discontinuity.
    [Fact]
    public void DiscontinuitySequenceTagDoesNotMarkTheNextSegment()
    {
        var playlist = (HLSMediaPlaylist)new HLSSerializer().Deserialize(
            "#EXTM3U\n#EXT-X-TARGETDURATION:10\n#EXT-X-MEDIA-SEQUENCE:7\n#EXT-X-DISCONTINUITY-SEQUENCE:2\n" +
            "#EXTINF:4,\nseg7.ts\n#EXTINF:4,\nseg8.ts\n");

        Assert.Equal(new[] { false, false }, playlist.Segments.Select(s => s.IsDiscontinuity));
    }

    [Fact]
    public void MasterTagInAMediaPlaylistIsRefused()
    {
        var serializer = new HLSSerializer();

        // TARGETDURATION makes this a media playlist, so the master-only STREAM-INF tag in it is
        // refused.
        Assert.Throws<ArgumentException>(() => serializer.Deserialize("#EXTM3U\n#EXT-X-TARGETDURATION:10\n#EXT-X-STREAM-INF:BANDWIDTH=1\nlow.m3u8\n"));
        // A space before #EXTM3U is refused too, so the header has to open the text.
        Assert.Throws<ArgumentException>(() => serializer.Deserialize(" #EXTM3U\n"));
    }
}
