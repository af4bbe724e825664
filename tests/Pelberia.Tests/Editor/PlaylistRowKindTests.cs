/*
 * Checks how PlaylistRowFactory.KindOf picks the row kind of a stored clip. A slide id decides
 * first, and otherwise the media source's type and whether the clip has camera angles choose
 * between stream, segment and plain media rows.
 */
using Pelberia.Data;
using Pelberia.Editor.Model;
using Pelberia.Editor.ViewModel.Services;
using LanvaLix.Assets;
using LanvaLix.Editor;

namespace Pelberia.Tests.Editor;

public class PlaylistRowKindTests
{
    /// <summary>
    /// Builds a clip state with an optional slide id and at most one media source of the given
    /// type. With no source, the sources list is empty rather than null, and angles adds a single
    /// named VideoAngle.
    /// </summary>
    private static CustomerClipState Clip(string? slideId = null, MediaSourceType? source = null, bool angles = false) =>
        new(new EditorClip
        {
            CustomerClip = new CustomerClip { SlideID = slideId, MediaSources = source is { } t ? [new MediaSource { SourceType = t }] : [] },
            Angles = angles ? [new VideoAngle { Angle = new global::LanvaLix.BasicMonikerRef { Name = "Broadcast" } }] : null
        });

    [Fact]
    public void A_stored_clip_gets_the_row_kind_of_its_slide_id_or_media_sources()
    {
        // The slide id wins here even though a Stream source is present.
        Assert.Equal(MediaContentType.ImageSlide, PlaylistRowFactory.KindOf(Clip(slideId: "7c9e6679-7425-40de-944b-e07fc1f90ae7", source: MediaSourceType.Stream)));
        Assert.Equal(MediaContentType.StreamClip, PlaylistRowFactory.KindOf(Clip(source: MediaSourceType.Archive)));
        Assert.Equal(MediaContentType.SegmentMedia, PlaylistRowFactory.KindOf(Clip(source: MediaSourceType.MP4Segment)));
        // A plain MP4 source still counts as segment media once the clip has angles.
        Assert.Equal(MediaContentType.SegmentMedia, PlaylistRowFactory.KindOf(Clip(source: MediaSourceType.MP4, angles: true)));
        Assert.Equal(MediaContentType.Media, PlaylistRowFactory.KindOf(Clip(source: MediaSourceType.Video)));
    }
}
