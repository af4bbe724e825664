/*
 * Plain stored form of a media source; it converts implicitly to MediaSource by copying its three
 * fields and compares with other sources by MediaIdentifier.
 */
using Pelberia.Editor.Model.Interfaces;
using LanvaLix.Editor;
using System;

namespace Pelberia.Editor.Data
{
    public class MediaSourceBase : IMediaSourceWithMp4SegmentSettings
    {
        public string MediaIdentifier { get; init; }
        public MediaSourceType SourceType { get; init; }
        public Mp4SegmentSettings Mp4SegmentSettings { get; init; }

        /// <summary>
        /// Convert a MediaSourceBase to MediaSource
        /// </summary>
        /// <param name="mediaSourceBase">source</param>
        public static implicit operator MediaSource(MediaSourceBase mediaSourceBase)
        {
            return new MediaSource()
            {
                MediaIdentifier = mediaSourceBase.MediaIdentifier,
                SourceType = mediaSourceBase.SourceType,
                Mp4SegmentSettings = mediaSourceBase.Mp4SegmentSettings,
            };
        }

        public virtual bool Equals(IMediaSource other)
        {
            if (other == null)
                return false;

            // When other is not a MediaSourceBase, the answer comes from other's own Equals with
            // this as the argument; otherwise the identifiers are compared as exact,
            // case-sensitive strings.
            if ((other as MediaSourceBase) is not { } compare)
                return other.Equals(this);

            return MediaIdentifier.Equals(compare.MediaIdentifier);
        }
    }
}
