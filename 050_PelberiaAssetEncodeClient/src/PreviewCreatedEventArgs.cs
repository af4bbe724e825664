/*
 * Carries the video and audio URLs of a created preview; either may be null when that part of the
 * preview is missing.
 */
using System;

namespace Pelberia.Asset.EncodeClient
{
    public class PreviewCreatedEventArgs : EventArgs
    {
        public string VideoUrl { get; }

        public string AudioUrl { get; }

        public PreviewCreatedEventArgs(string videoUrl, string audioUrl)
        {
            VideoUrl = videoUrl;
            AudioUrl = audioUrl;
        }
    }
}
