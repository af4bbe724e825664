/*
 * Describes a clip by game Iid and event ids, together with its video files; VideoFiles starts
 * empty.
 */
using System.Collections.Generic;
namespace LanvaLix.Encode.TalneRa
{
    public class TalneRaClipInfo
    {
        public TalneRaClipInfo()
        {
            VideoFiles = new List<TalneRaFileInfo>();
        }

        public string GameIid { get; set; }
        public string PossessionEventId { get; set; }
        public string SegmentEventId { get; set; }
        public List<TalneRaFileInfo> VideoFiles { get; set; }

        /// <summary>
        /// Both checks can be true at once, since each looks only at whether its own id is
        /// non-empty.
        /// </summary>
        public bool IsPossession() => !string.IsNullOrEmpty(PossessionEventId);

        public bool IsSegment() => !string.IsNullOrEmpty(SegmentEventId);
    }
}
