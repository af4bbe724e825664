/*
 * Maps a stored MediaSource by its SourceType, or a live IMediaSource by its interface, to the
 * matching MediaSourceEx subclass, and returns null for anything unmatched.
 */
using Pelberia.Editor.Model.Interfaces;
using LanvaLix.Editor;

namespace Pelberia.Editor.Data
{
    /// <summary>
    /// A <see cref="MediaSourceEx"/> factory
    /// </summary>
    public static class MediaSourceFactory
    {
        public static MediaSourceEx Create(MediaSource source)
        {
            return source.SourceType switch
            {
                MediaSourceType.Segment => new SegmentMediaSource(source),
                MediaSourceType.File or MediaSourceType.Image => new ResourceMediaSource(source),
                MediaSourceType.Stream or MediaSourceType.HyperAsset => new StreamMediaSource(source),
                _ => null
            };
        }

        public static MediaSourceEx Create(IMediaSource source)
        {
            // Cases are tried in order, so a source that implements both ISegmentMediaSource and
            // IResourceMediaSource, as SegmentMediaSource does, becomes a segment source; a stream
            // source keeps its Mp4 segment settings only when it also exposes them.
            return source switch
            {
                ISegmentMediaSource segmentMediaSource => new SegmentMediaSource(segmentMediaSource),
                IResourceMediaSource resourceMediaSource => new ResourceMediaSource(resourceMediaSource.Location),
                IStreamMediaSource streamMediaSource => source is IMediaSourceWithMp4SegmentSettings mediaSourceWithMp4SegmentSettings ? 
                    new StreamMediaSource(streamMediaSource.AssetRef, mediaSourceWithMp4SegmentSettings.Mp4SegmentSettings) : 
                    new StreamMediaSource(streamMediaSource.AssetRef),
                _ => null
            };
        }
    }
}
