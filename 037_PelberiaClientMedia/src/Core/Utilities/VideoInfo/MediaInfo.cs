using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.XPath;

namespace Pelberia.Client.Media.Core.Utilities.VideoInfo;

/// <summary>
/// The format and streams of one media file, read from ffprobe's XML output.
/// </summary>
public class MediaInfo : IMediaInfo
{
    public MediaInfo(XPathDocument result)
    {
        Result = result;
    }

    public XPathDocument Result { get; }

    /// <summary>
    /// Zero when the tool gave no duration.
    /// </summary>
    public TimeSpan Duration =>
        double.TryParse(GetAttrValue("/ffprobe/format/@duration"), NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds)
            ? TimeSpan.FromSeconds(seconds)
            : TimeSpan.Zero;

    public string FormatLongName => GetAttrValue("/ffprobe/format/@format_long_name");

    public string FormatName => GetAttrValue("/ffprobe/format/@format_name");

    public KeyValuePair<string, string>[] FormatTags => Tags(Result.CreateNavigator().SelectSingleNode("/ffprobe/format"));

    public StreamInfo[] Streams =>
        Result.CreateNavigator().Select("/ffprobe/streams/stream").Cast<XPathNavigator>()
            .Select(node => new StreamInfo(node.Clone())).ToArray();

    /// <summary>
    /// The value the expression selects, or null when it selects nothing.
    /// </summary>
    public string GetAttrValue(string xpath) => Result.CreateNavigator().SelectSingleNode(xpath)?.Value;

    private static KeyValuePair<string, string>[] Tags(XPathNavigator node) =>
        node == null
            ? Array.Empty<KeyValuePair<string, string>>()
            : node.Select("tag").Cast<XPathNavigator>()
                .Select(t => new KeyValuePair<string, string>(t.GetAttribute("key", ""), t.GetAttribute("value", ""))).ToArray();

    public class StreamInfo
    {
        private readonly XPathNavigator _node;

        internal StreamInfo(XPathNavigator node)
        {
            _node = node;
        }

        private string Attr(string name)
        {
            var value = _node.GetAttribute(name, "");
            return value.Length == 0 ? null : value;
        }

        private int Number(string name) => int.TryParse(Attr(name), NumberStyles.Integer, CultureInfo.InvariantCulture, out var value) ? value : 0;

        public string Index => Attr("index");
        public string CodecName => Attr("codec_name");
        public string CodecLongName => Attr("codec_long_name");
        public string CodecType => Attr("codec_type");
        public string PixelFormat => Attr("pix_fmt");
        public int Width => Number("width");
        public int Height => Number("height");

        /// <summary>
        /// Frames per second from the tool's ratio, e.g. 30000/1001 gives about 29.97; zero when unknown.
        /// </summary>
        public float FrameRate
        {
            get
            {
                var parts = (Attr("r_frame_rate") ?? "").Split('/');
                return parts.Length == 2
                       && float.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var num)
                       && float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var den)
                       && den != 0
                    ? num / den
                    : 0;
            }
        }

        public KeyValuePair<string, string>[] Tags => MediaInfo.Tags(_node);
    }
}
