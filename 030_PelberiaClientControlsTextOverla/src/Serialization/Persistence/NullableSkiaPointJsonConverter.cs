/*
 * Serializes nullable SKPoint values through the nested Point struct. The JSON therefore holds a
 * plain object with X and Y properties, and a null point is written and read back as null.
 */
namespace Pelberia.Client.Controls.TextOverlay.Serialization.Persistence;

using Newtonsoft.Json;
using SkiaSharp;

public class NullableSkiaPointJsonConverter : SkiaJsonConverter<SKPoint?>
{
    public override object? ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
    {
        return (SKPoint?)serializer.Deserialize<Point?>(reader);
    }

    public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
    {
        serializer.Serialize(writer, (Point?)(SKPoint?)value);
    }

    /// <summary>
    /// Both explicit operators map null to null, and otherwise copy X and Y one-to-one between
    /// Point and SKPoint.
    /// </summary>
    public struct Point
    {
        public float X { get; set; }

        public float Y { get; set; }

        public static explicit operator SKPoint?(Point? value)
        {
            return value.HasValue
                ? new SKPoint(value.Value.X, value.Value.Y)
                : null;
        }

        public static explicit operator Point?(SKPoint? value)
        {
            return value.HasValue
                ? new Point()
                {
                    X = value.Value.X,
                    Y = value.Value.Y
                }
                : null;
        }
    }
}
