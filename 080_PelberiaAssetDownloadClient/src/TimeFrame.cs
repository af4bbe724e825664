/*
 * Holds a start and end offset as TimeSpans, which GetTrackSegments uses to pick overlapping
 * segments.
 */
using System;

namespace Pelberia.Asset.DownloadClient
{
    public class TimeFrame
    {
        public TimeSpan StartTime { get; set; }
        public TimeSpan EndTime { get; set; }

        public TimeFrame(TimeSpan startTime, TimeSpan endTime)
        {
            StartTime = startTime;
            EndTime = endTime;
        }

        /// <summary>
        /// FromMilliseconds(5000, 12000) yields a 5 s to 12 s frame.
        /// </summary>
        public static TimeFrame FromMilliseconds(long startTime, long endTime)
        {
            return new TimeFrame(TimeSpan.FromMilliseconds(startTime), TimeSpan.FromMilliseconds(endTime));
        }
    }
}
