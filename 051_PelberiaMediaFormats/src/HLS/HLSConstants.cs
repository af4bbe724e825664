/*
 * Holds the literal text of HLS playlist tags, attribute names and enumerated attribute values as
 * shared read-only strings, so the code that reads, writes or models playlists matches one
 * spelling. Tag constants that end in a colon begin a line whose value or attribute list follows
 * right after the colon. The three without a colon make up a whole line on their own. The fields
 * are static readonly rather than const, so they can't be used as case labels in a switch.
 */
namespace Pelberia.Media.Formats.HLS
{
    public static class HLSConstants
    {
        public static readonly string TAG_EXT3MU = "#EXTM3U";
        public static readonly string TAG_EXT_X_VERSION = "#EXT-X-VERSION:";
        public static readonly string TAG_EXT_X_MEDIA = "#EXT-X-MEDIA:";
        public static readonly string TAG_EXT_X_STREAM_INF = "#EXT-X-STREAM-INF:";
        public static readonly string TAG_EXT_X_SESSION_DATA = "#EXT-X-SESSION-DATA:";

        /// <summary>
        /// Target duration and media sequence carry whole numbers, matching the int properties
        /// TargetDuration and MediaSequence of HLSMediaPlaylist.
        /// </summary>
        public static readonly string TAG_EXT_X_TARGETDURATION = "#EXT-X-TARGETDURATION:";
        public static readonly string TAG_EXT_X_MEDIA_SEQUENCE = "#EXT-X-MEDIA-SEQUENCE:";
        public static readonly string TAG_EXT_X_START = "#EXT-X-START:";
        public static readonly string TAG_EXT_X_PLAYLIST_TYPE = "#EXT-X-PLAYLIST-TYPE:";
        /// <summary>
        /// These are the two text values that may follow TAG_EXT_X_PLAYLIST_TYPE.
        /// </summary>
        public static readonly string TAGVALUE_EXT_X_PLAYLIST_TYPE_VOD = "VOD";
        public static readonly string TAGVALUE_EXT_X_PLAYLIST_TYPE_EVENT = "EVENT";
        public static readonly string TAG_EXT_X_ENDLIST = "#EXT-X-ENDLIST";

        /// <summary>
        /// Comes before each segment URI line and carries the segment duration, with an optional
        /// title after a comma, the text behind Duration and Title on HLSMediaSegment.
        /// </summary>
        public static readonly string TAG_EXTINF = "#EXTINF:";
        public static readonly string TAG_EXT_X_BITRATE = "#EXT-X-BITRATE:"; // optional
        /// <summary>
        /// Marks the next segment as a discontinuity, the text behind
        /// HLSMediaSegment.IsDiscontinuity.
        /// </summary>
        public static readonly string TAG_EXT_X_DISCONTINUITY = "#EXT-X-DISCONTINUITY";

        /// <summary>
        /// Attribute names in the comma-separated NAME=value list after TAG_EXT_X_STREAM_INF.
        /// </summary>
        public static readonly string VARIANT_PROPERTYNAME_PROGRAMID = "PROGRAM-ID";
        public static readonly string VARIANT_PROPERTYNAME_BANDWIDTH = "BANDWIDTH";
        public static readonly string VARIANT_PROPERTYNAME_AVERAGE_BANDWIDTH = "AVERAGE-BANDWIDTH";
        public static readonly string VARIANT_PROPERTYNAME_CODECS = "CODECS";
        public static readonly string VARIANT_PROPERTYNAME_FRAME_RATE = "FRAME-RATE";
        public static readonly string VARIANT_PROPERTYNAME_RESOLUTION = "RESOLUTION";
        public static readonly string VARIANT_PROPERTYNAME_HDCP_LEVEL = "HDCP-LEVEL";
        public static readonly string VARIANT_PROPERTYVALUE_HDCP_LEVEL_NONE = "NONE";
        public static readonly string VARIANT_PROPERTYVALUE_HDCP_LEVEL_TYPE_0 = "TYPE-0";
        /// <summary>
        /// Here AUDIO, VIDEO, SUBTITLES and CLOSED-CAPTIONS are attribute names whose values are
        /// group ids that link a variant to the HLSMedia entries sharing that GroupId. The same
        /// words reused below as MEDIA_PROPERTYVALUE_TYPE_* are values of TYPE.
        /// </summary>
        public static readonly string VARIANT_PROPERTYNAME_AUDIO = "AUDIO";
        public static readonly string VARIANT_PROPERTYNAME_VIDEO = "VIDEO";
        public static readonly string VARIANT_PROPERTYNAME_SUBTITLES = "SUBTITLES";
        public static readonly string VARIANT_PROPERTYNAME_CLOSED_CAPTIONS = "CLOSED-CAPTIONS";


        /// <summary>
        /// Attribute names and TYPE values in the list after TAG_EXT_X_MEDIA; each name maps to a
        /// property of HLSMedia, and TYPE feeds MediaType.
        /// </summary>
        public static readonly string MEDIA_PROPERTYNAME_TYPE = "TYPE";
        public static readonly string MEDIA_PROPERTYVALUE_TYPE_AUDIO = "AUDIO";
        public static readonly string MEDIA_PROPERTYVALUE_TYPE_VIDEO = "VIDEO";
        public static readonly string MEDIA_PROPERTYVALUE_TYPE_SUBTITLES = "SUBTITLES";
        public static readonly string MEDIA_PROPERTYVALUE_TYPE_CLOSED_CAPTIONS = "CLOSED-CAPTIONS";
        public static readonly string MEDIA_PROPERTYNAME_URI = "URI";
        public static readonly string MEDIA_PROPERTYNAME_GROUP_ID = "GROUP-ID";
        public static readonly string MEDIA_PROPERTYNAME_LANGUAGE = "LANGUAGE";
        public static readonly string MEDIA_PROPERTYNAME_ASSOC_LANGUAGE = "ASSOC-LANGUAGE";
        public static readonly string MEDIA_PROPERTYNAME_NAME = "NAME";
        public static readonly string MEDIA_PROPERTYNAME_DEFAULT = "DEFAULT";
        public static readonly string MEDIA_PROPERTYNAME_AUTOSELECT = "AUTOSELECT";
        public static readonly string MEDIA_PROPERTYNAME_FORCED = "FORCED";
        public static readonly string MEDIA_PROPERTYNAME_INSTREAM_ID = "INSTREAM-ID";
        public static readonly string MEDIA_PROPERTYNAME_CHARACTERISTICS = "CHARACTERISTICS";
        public static readonly string MEDIA_PROPERTYNAME_CHANNELS = "CHANNELS";

        /// <summary>
        /// Attribute names after TAG_EXT_X_START, which back the HLSStart held in
        /// HLSPlaylist.Start.
        /// </summary>
        public static readonly string HLSSTART_PROPERTYNAME_TIMEOFFSET = "TIME-OFFSET";
        public static readonly string HLSSTART_PROPERTYNAME_PRECISE = "PRECISE";


        /// <summary>
        /// Attribute names after TAG_EXT_X_SESSION_DATA, one for each property of
        /// HLSSessionDataEntry.
        /// </summary>
        public static readonly string SESSIONDATA_PROPERTYNAME_DATAID = "DATA-ID";
        public static readonly string SESSIONDATA_PROPERTYNAME_VALUE = "VALUE";
        public static readonly string SESSIONDATA_PROPERTYNAME_URI = "URI";
        public static readonly string SESSIONDATA_PROPERTYNAME_LANGUAGE = "LANGUAGE";

        /// <summary>
        /// DATA-ID under which HLSMasterPlaylist.Title reads and writes its value in the session
        /// data list.
        /// </summary>
        public static readonly string SESSIONDATA_DATAID_TITLE = "com.ixtanor.vidsdk.title";


        /// <summary>
        /// Text form of yes/no attributes such as DEFAULT, AUTOSELECT, FORCED and PRECISE; HLSMedia
        /// holds the first three as nullable bools.
        /// </summary>
        public static readonly string PROPERTYVALUE_YES = "YES";
        public static readonly string PROPERTYVALUE_NO = "NO";
    }
}
