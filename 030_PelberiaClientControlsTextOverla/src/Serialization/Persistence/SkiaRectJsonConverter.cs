/*
 * Writes an SKRect as a JSON object with left, top, right and bottom fields and restores it
 * through the nested Rect struct, keeping all four edges as floats.
 */
using System;
using Newtonsoft.Json;
using SkiaSharp;

namespace Pelberia.Client.Controls.TextOverlay.Serialization.Persistence;

public class SkiaRectJsonConverter : SkiaJsonConverter<SKRect>
{
    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
        return (SKRect)serializer.Deserialize<Rect>(reader);
    }

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        serializer.Serialize(writer, (Rect)(SKRect)value);
    }

    public struct Rect
    {
        public float Bottom { get; set; }

        public float Right { get; set; }

        public float Top { get; set; }

        public float Left { get; set; }

        public static explicit operator SKRect(Rect value)
        {
            // SKRect takes edges in the order left, top, right, bottom, e.g. left 10, top 20,
            // right 110, bottom 70 is a 100 by 50 rectangle.
            return new SKRect(value.Left, value.Top, value.Right, value.Bottom);
        }

        public static explicit operator Rect(SKRect value)
        {
            return new Rect
            {
                Top = value.Top,
                Left = value.Left,
                Right = value.Right,
                Bottom = value.Bottom
            };
        }
    }
}
