/*
 * Declares read-only media information: duration, long and short format names, format tags,
 * per-stream details, the result as an XPathDocument, and a lookup taking an xpath string.
 */
using System;
using System.Collections.Generic;
using System.Xml.XPath;

namespace Pelberia.Client.Media.Core.Utilities.VideoInfo
{
    public interface IMediaInfo
    {
        TimeSpan Duration { get; }
        string FormatLongName { get; }
        string FormatName { get; }
        /// <summary>
        /// Tags are an array of key/value string pairs, so the type itself does not rule out
        /// duplicate keys.
        /// </summary>
        KeyValuePair<string, string>[] FormatTags { get; }
        XPathDocument Result { get; }
        MediaInfo.StreamInfo[] Streams { get; }
        string GetAttrValue(string xpath);
    }
}
