/*
 * Checks that the size Mp4DownloadManager reports for a clip's download equals the TotalSize of a
 * Vmp4Context built directly from the same frames. IndexServer answers every HTTP request with one
 * protobuf Vmp4Index, which holds a single video variant with one segment of three frames.
 * VideoSlice describes those same frames to Vmp4Context. Both read the shared AvcC and Ts arrays,
 * so the two descriptions stay in step. NoHls gives the manager no HLS context.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using Google.Protobuf;
using Microsoft.Extensions.Logging.Abstractions;
using Pelberia.Vid.Sdk.Model.Vmp4;
using Pelberia.Vid.Vmp4Net.Client;
using Pelberia.Vid.Vmp4Net.Core;
using Pelberia.Vid.Vmp4Net.Core.Abstractions;
using Pelberia.Vid.Vmp4Net.Core.Utils;

namespace Pelberia.Tests.Vmp4Net
{
    public class Mp4DownloadManagerTests
    {
        private static readonly byte[] AvcC = { 1, 0x64, 0, 0x1f, 0xff, 0xe1, 0, 0 };
        /// <summary>
        /// Frame times in the 90 kHz timescale, 3000 ticks (1/30 s) apart, matching TsDelta.
        /// </summary>
        private static readonly long[] Ts = { 0, 3000, 6000 };

        private sealed class IndexServer : HttpMessageHandler
        {
            /// <summary>
            /// The request is never looked at, so whatever URL the manager fetches gets the same
            /// index.
            /// </summary>
            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken ct)
            {
                var segment = new Vmp4IndexSegment
                {
                    Descript = new Vmp4IndexSegmentDescript { IndexedItemRelativePath = "seg0.ts" },
                    Content = new Vmp4IndexSegmentContent(),
                };
                // Frame i sits at byte i*188 of seg0.ts and is 500 bytes long with a
                // short-NAL-prefix count of 2; only frame 0 is a key frame.
                segment.Content.FrameIndexes.AddRange(Ts.Select((ts, i) => new Vmp4IndexFrame
                    { Ts = ts, Position = i * 188, Size = 500, IsKey = i == 0, ShortNalPrefixCount = 2 }));
                var video = new Vmp4IndexVariantContent
                {
                    Metadata = new Vmp4IndexVariantMetadata
                    {
                        Extradata = ByteString.CopyFrom(AvcC),
                        TimeInfo = new Vmp4IndexVariantTimeInfo { Timescale = 90000, TsDelta = 3000 },
                        MetadataVideo = new Vmp4IndexVariantMetadataVideo { Width = 1280, Height = 720 },
                    },
                };
                video.Segments.Add(segment);
                var index = new Vmp4Index { Content = new Vmp4IndexContent { Vmp4IndexPrimary = new Vmp4IndexPrimary() } };
                index.Content.Vmp4IndexPrimary.VariantVideos.Add(new Vmp4IndexVariant { Content = video });

                var content = new ByteArrayContent(index.ToByteArray());
                content.Headers.TryAddWithoutValidation("Content-Type", "application/x-protobuf; messageType=\"synergy.model.vmp4.Vmp4Index\"");
                return Task.FromResult(new HttpResponseMessage(HttpStatusCode.OK) { Content = content });
            }
        }

        private sealed class NoHls : IHlsContextFactory
        {
            public IHlsContext CreateContext(string host, string share, string location) => null;
            public IHlsContext CreateContext(string m3U8Path) => null;
        }

        private sealed class VideoSlice : IVideoVariantSlice
        {
            public long Duration => 6000;
            public int FramesCount => 3;
            public long Timescale => 90000;
            public byte[] ExtraData => AvcC;
            public long TsDelta => 3000;
            public int VideoWidth => 1280;
            public int VideoHeight => 720;

            /// <summary>
            /// Built from the same Ts, the same i*188 step and the same key flag, 500 and 2 as the
            /// index frames, with each time also passed through Rescale.ToMicros at 90000.
            /// </summary>
            public IEnumerable<Mp4Frame> GetMp4Frames() => Ts.Select((ts, i) =>
                new Mp4Frame(Rescale.ToMicros(ts, 90000), ts, i * 188, i == 0, 500, 2, "seg0.ts", true));
        }

        [Fact]
        public async Task A_download_made_from_the_clips_vmp4_index_is_as_large_as_the_mp4_of_that_index()
        {
            var tempDir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            try
            {
                var manager = new Mp4DownloadManager(new HttpClient(new IndexServer()),
                    new Mp4DownloadManagerOptions { TempDir = tempDir, HlsContextFactory = new NoHls() },
                    NullLogger<Mp4DownloadManager>.Instance);

                // The CDN URL never reaches a network, because the HttpClient's handler is
                // IndexServer.
                using var download = await manager.TryCreateDownload("https://cdn.example/a/clip.mp4", Path.Combine(tempDir, "clip.mp4"));

                // There is no audio slice, because the index has only a video variant.
                using var expected = new Vmp4Context(null, new VideoSlice());
                // Checked first, so a download the manager could not make fails here rather than
                // when Size is read.
                Assert.NotNull(download);
                Assert.Equal(expected.TotalSize, download.Size);
            }
            finally
            {
                // The temp dir may never have been created, so it is checked for before the
                // recursive delete.
                if (Directory.Exists(tempDir))
                    Directory.Delete(tempDir, true);
            }
        }
    }
}
