/*
 * One session data entry; HLSMasterPlaylist looks entries up by DataId and keeps any whose Uri is
 * set.
 */
using System;

namespace Pelberia.Media.Formats.HLS
{
    public class HLSSessionDataEntry
    {
        public string DataId { get; set; }
        public string Value { get; set; }
        public string Uri { get; set; }
        public string Language { get; set; }
    }
}
