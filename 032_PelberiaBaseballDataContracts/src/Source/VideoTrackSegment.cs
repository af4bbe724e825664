/*
 * One segment of a video track: an unsigned position value named in milliseconds, and the video it
 * points to.
 */
namespace Pelberia.Baseball.DataContracts.Source
{
    public class VideoTrackSegment
    {
        public ulong PostitionMillis {
            get;
            set;
        }
        public VideoEntity Video {
            get;
            set;
        }
    }
}
