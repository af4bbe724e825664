/*
 * Writes an SKColor as a JSON object with separate red, green, blue and alpha byte fields and
 * reads it back through the nested Color struct.
 */
using System;
using Newtonsoft.Json;
using SkiaSharp;

namespace Pelberia.Client.Controls.TextOverlay.Serialization.Persistence;

public class SkiaColorJsonConverter : SkiaJsonConverter<SKColor>
{
    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
        // Fields are matched by name under the camel case settings, e.g.
        // {"red":255,"green":0,"blue":0,"alpha":128} becomes SKColor(255, 0, 0, 128).
        return (SKColor)serializer.Deserialize<Color>(reader);
    }

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        // The Color struct is not an SKColor, so the serializer writes it with default handling
        // instead of calling this converter again.
        serializer.Serialize(writer, (Color)(SKColor)value);
    }

    public struct Color
    {
        public byte Green { get; set; }

        public byte Red { get; set; }

        public byte Alpha { get; set; }

        public byte Blue { get; set; }

        public static explicit operator SKColor(Color value)
        {
            byte a = value.Alpha;

            return new SKColor(value.Red, value.Green, value.Blue, a);
        }

        public static explicit operator Color(SKColor value)
        {
            return new Color
            {
                Alpha = value.Alpha,
                Red = value.Red,
                Green = value.Green,
                Blue = value.Blue
            };
        }
    }
}
