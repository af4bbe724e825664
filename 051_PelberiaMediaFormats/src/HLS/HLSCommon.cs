/*
 * Enumerations for HLS playlist kind, media playlist type, HDCP level and media type. The first
 * member of each is zero, so a default-initialized field holds it.
 */
using Pelberia.Media.Formats.Common;
using System.Diagnostics.Contracts;

namespace Pelberia.Media.Formats.HLS
{
    public enum HLSMediaPlaylistType
    {
        Live = 0,
        VOD,
        Event
    }

    public enum HLSPlaylistType
    {
        Master = 0,
        Media
    }

    public enum HLSHDCPLevel
    {
        None = 0,
        Type0
    }

    public enum HLSMediaType
    {
        Audio = 0,
        Video,
        Subtitles,
        ClosedCaptions
    }
}
