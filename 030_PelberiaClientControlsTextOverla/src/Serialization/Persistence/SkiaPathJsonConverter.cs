/*
 * Stores an SKPath as a JSON object holding its SVG path data string and rebuilds the path by
 * parsing that string when reading.
 */
using System;
using Newtonsoft.Json;
using SkiaSharp;

namespace Pelberia.Client.Controls.TextOverlay.Serialization.Persistence;

public class SkiaPathJsonConverter : SkiaJsonConverter<SKPath>
{
    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
        // A JSON null yields a null path before any attempt to read the Path struct.
        if (reader.TokenType == JsonToken.Null)
            return null;
        return (SKPath)serializer.Deserialize<Path>(reader);
    }

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        serializer.Serialize(writer, (Path)(SKPath)value);
    }

    public struct Path
    {
        public string SvgPath { get; set; }

        public static explicit operator SKPath(Path value)
        {
            // For example {"svgPath":"M0 0 L10 10"} is parsed into a path with one move to 0,0 and
            // one line to 10,10.
            return SKPath.ParseSvgPathData(value.SvgPath);
        }

        public static explicit operator Path(SKPath value)
        {
            return new Path
            {
                SvgPath = value.ToSvgPathData()
            };
        }
    }
}
