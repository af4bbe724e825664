/*
 * Wraps a VideoSource in the IMediaSource type the caller names, choosing by the source's runtime
 * type and, for a MediaFile, by whether Game is 0. Create covers HyperAsset and MediaFile;
 * CreateSegment builds segment wrappers and covers MediaFile only. The delivery host goes to the
 * dynamic-cut constructor, or onto the MediaFile before it is wrapped. The as cast yields null,
 * not an exception, when the built wrapper is not a TSource.
 */
using Pelberia.Editor.Model.Extensions;
using Pelberia.Editor.Model.Interfaces;
using LanvaLix.Assets;

namespace Pelberia.Editor.Data;

public static class VideoSourceFactory
{
    public static TSource Create<TSource>(VideoSource source, string deliveryHost = null) where TSource : class, IMediaSource
    {
        switch (source)
        {
            case HyperAsset hyperAsset:
                return new HyperAssetVideoSource(hyperAsset) as TSource;
            case MediaFile mediaFile:
                // check if Video is a 'dynamic cut'
                if (mediaFile.Game == 0)
                {
                    return new DynamicCutVideoSource(mediaFile, deliveryHost) as TSource;
                }
                else
                {
                    // ensure deliveryhost always set, even on non-dynamic media sources
                    mediaFile.SetRemoteServer(deliveryHost);

                    return new ResourceVideoSource(mediaFile) as TSource;
                }
            default:
                // A null source, or any VideoSource subtype without a case above, throws here.
                throw new NotSupportedException();
        }
    }

    public static TSource CreateSegment<TSource>(VideoSource source, string deliveryHost = null) where TSource : class, IMediaSource
    {
        switch (source)
        {
            case MediaFile mediaFile:
                // check if Video is a 'dynamic cut'
                if (mediaFile.Game == 0)
                {
                    return new DynamicCutSegmentVideoSource(mediaFile, deliveryHost) as TSource;
                }
                else
                {
                    // ensure deliveryhost always set, even on non-dynamic media sources
                    mediaFile.SetRemoteServer(deliveryHost);

                    return new ResourceSegmentVideoSource(mediaFile) as TSource;
                }
            // HyperAsset has no case in this method, so it also ends here and throws.
            default:
                throw new NotSupportedException();
        }
    }
}
