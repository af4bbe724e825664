/*
 * Holds one audio or video frame's position and size in a transport-stream segment and its
 * computed size in the MP4 output, ordered by timestamp.
 */
using System;

namespace Pelberia.Vid.Vmp4Net.Core
{
    public struct Mp4Frame : IComparable<Mp4Frame>
    {
        public bool IsKey { get; }

        public bool IsVideo { get; }

        public int Mp4Size { get; }

        public string SegmentFullPath { get; }

        public long TsMicros { get; }
        public long Ts { get; }
        public int TsPos { get; }
        public int TsSize { get; }
        public int ShortNalPrefixCount { get; }
        /// <summary>
        /// Mp4Pos is the only settable member; it starts at 0 and can be filled in later.
        /// </summary>
        public long Mp4Pos { get; set; }

        public Mp4Frame(long tsMicros, long ts, int position, bool isKey, int tsSize, int shortNalPrefixCount,
            string segmentRelativePath, bool isVideo)
        {
            Mp4Pos = 0;

            TsMicros = tsMicros;
            Ts = ts;
            TsPos = position;
            IsKey = isKey;
            TsSize = tsSize;
            ShortNalPrefixCount = shortNalPrefixCount;
            IsVideo = isVideo;
            SegmentFullPath = segmentRelativePath;

            // Video grows by one byte per short NAL prefix, e.g. 1000 plus 3 gives 1003. Other
            // frames under 10 bytes keep their size, and larger ones lose 7, so 200 becomes 193.
            if (IsVideo)
            {
                Mp4Size = TsSize + shortNalPrefixCount;
            }
            else
            {
                if (TsSize < 10)
                {
                    Mp4Size = TsSize;
                }
                else
                {
                    Mp4Size = TsSize - 7;
                }
            }
        }

        public int CompareTo(Mp4Frame other)
        {
            if (TsMicros < other.TsMicros)
            {
                return -1;
            }
            if (TsMicros > other.TsMicros)
            {
                return 1;
            }

            // At equal times a non-video frame sorts before a video one; two frames of the same
            // kind compare equal.
            if (TsMicros == other.TsMicros && IsVideo != other.IsVideo)
            {
                return other.IsVideo ? -1 : 1;
            }
            return 0;
        }
    }
}
