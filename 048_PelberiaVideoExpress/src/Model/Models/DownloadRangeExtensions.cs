/*
 * Turns a download range into a URL plus optional byte bounds, and splits a range into fixed-size
 * chunks that each act as their own IDownloadRange. A chunk keeps its own byte counter and a
 * numbered temporary file name. It takes URL, job, cancellation and pause state from its parent,
 * so pausing the parent pauses every chunk made from it.
 */
namespace Pelberia.VideoExpress.Model.Models {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Extensions;
    using Pelberia.VideoExpress.Services;

    public static class DownloadRangeExtensions {
        /// <summary>
        /// Generate a range for this file
        /// <para>If the url contains "ChunkDownload.ashx?" then it will return that url with the range parameters</para>
        /// <para>Otherwise it will return the url with the RangeStart/RangeEnd as the start and end</para>
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public static (string url, long? start, long? end) ToRange(this IDownloadRange file) {
            // The match is a case-sensitive substring test, and that handler gets the start and
            // total size as query parameters instead of separate bounds. Url is read twice here,
            // so a delegate-backed URL is produced twice.
            if (file.Url.Contains("ChunkDownload.ashx?")) 
                return ($"{file.Url}&GetBytes=False&StartByte={file.RangeStart}&TotalBytes={file.RemoteBytes}", null, null);
            return (file.Url, file.RangeStart, file.RangeEnd);
        }

        private class ChunkRange : IDownloadRange {

            public IDownloadRange File { get; set; }
            public DownloadJob Job => File.Job;
            public long RangeStart { get; set; }
            public long RangeEnd { get; set; }
            /// <summary>
            /// RangeEnd is inclusive, so a chunk spanning 100..199 has RemoteBytes 100 and is
            /// Complete once LocalBytes reaches 100.
            /// </summary>
            public long RemoteBytes => this.RangeEnd - this.RangeStart + 1;
            public bool Complete => this.BytesLeft == 0;
            public bool Cancelled => this.File.Cancelled;
            public string Url => this.File.Url;
            public int ChunkIndex { get; set; }
            public int? JobID => File.JobID;
            /// <summary>
            /// For parent "clip.mp4" and index 3 this gives "clip.mp4.00003.tmp"; indexes above
            /// 99999 simply get more digits.
            /// </summary>
            public string LocalName => File.LocalName + "." + ChunkIndex.ToString().PadLeft(5, '0') + ".tmp";
            public string Hash { get; set; }

            public DateTime LastRead {
                get => this.Counter.LastRead;
                set => this.Counter.LastRead = value;
            }

            public async System.Threading.Tasks.Task Pause() {
                await File.Pause();
            }

            public bool Paused => File.Paused;

            public long BytesLeft => this.RemoteBytes - this.LocalBytes;

            ByteCounter Counter = new ByteCounter();

            public long LocalBytes {
                get => this.Counter.LocalBytes;
                set => this.Counter.LocalBytes = value;
            }
            
            public long DownloadedBytes => this.Counter.DownloadedBytes;

            public event System.EventHandler PausedChanged;

            public void IncrementBytes(int bytes, bool downloaded = true, bool ondisk = true) {
                this.Counter.IncrementBytes(bytes, downloaded, ondisk);
            }

        }

        /// <summary>
        /// Generates a list of download file chunks if the file needs to be chunked
        /// </summary>
        /// <param name="file"></param>
        /// <param name="chunkSize"></param>
        /// <returns></returns>
        public static IEnumerable<IDownloadRange> Chunks(this IDownloadRange file, long chunkSize) {
            // The loop treats the parent's RangeEnd as exclusive, while each chunk's end is
            // inclusive. Example: RangeStart 0, RangeEnd 250 and chunkSize 100 give 0..99,
            // 100..199 and 200..249. When RangeStart is at or past RangeEnd, no chunk is produced.
            // Because the method is lazy, each enumeration builds new chunks with fresh counters.
            var index = 0;
            var begin = file.RangeStart;
            var end = file.RangeEnd;
            for(var i = begin; i < end; i += chunkSize)
                yield return file.Chunk(index++, i, Math.Min(chunkSize, end - i));
        }

        /// <summary>
        /// The length is turned into the inclusive end start + length - 1.
        /// </summary>
        public static IDownloadRange Chunk(this IDownloadRange file, int index, long start, long length) {
            return new ChunkRange() {
                File = file,
                RangeStart = start,
                RangeEnd = start + length - 1,
                ChunkIndex = index
            };
        }
    }
}
