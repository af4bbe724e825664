/*
 * Describes a clip that is cut on demand from a hosted asset. The constructor takes the asset id,
 * the start and end in milliseconds and a URL, builds a file name from them and puts that name
 * into the URL path. It also sets the source type, the timing and a default quality.
 */
using System;
using System.Linq;

using LanvaLix.Assets;
using LanvaLix.Editor;


namespace Pelberia.Client.Editor.Api
{
    public class DynamicCutMediaFile : MediaFile
    {
        private readonly string _assetId;
        private readonly ulong _startTime;
        private readonly ulong _endTime;

        public string RemoteUrl { get; }


        public DynamicCutMediaFile() { }

        public DynamicCutMediaFile(string assetId, ulong startTime, ulong endTime, string url)
        {
            _assetId = assetId;
            _startTime = startTime;
            _endTime = endTime;
            MediaSourceType = MediaSourceType.Silverlight;


            var builder = new UriBuilder(url);
            var qbrm = builder.Uri.Segments.Reverse().Skip(1).FirstOrDefault() ?? "3500";

            FileName = $"{_assetId}_{_startTime}_{_endTime}_{qbrm.Trim('/')}.mp4";
            // Only a literal "clip.mp4" in the path is replaced. Any other path is left as it is,
            // while FileName still carries the built name.
            builder.Path = builder.Path.Replace("clip.mp4", FileName);

            RemoteServer = builder.Uri.AbsoluteUri;

            RemoteUrl = builder.Uri.AbsoluteUri;
            Quality = new VideoQuality();

            EventTiming = new EventTiming
            {
                StartTime = TimeSpan.FromMilliseconds(startTime),
                EndTime = TimeSpan.FromMilliseconds(endTime)
            };
        }
    }
}
