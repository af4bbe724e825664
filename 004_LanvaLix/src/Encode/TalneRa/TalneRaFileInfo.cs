/*
 * One video file of a clip: its name, size, last access time and profile id.
 */
using System;

namespace LanvaLix.Encode.TalneRa
{
    public class TalneRaFileInfo
    {
        public string FileName { get; set; }
        public long FileSize { get; set; }
        public DateTime LastAccessTime { get; set; }
        public int ProfileId { get; set; }
    }
}
