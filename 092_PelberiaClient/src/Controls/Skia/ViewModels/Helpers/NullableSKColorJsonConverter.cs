/*
 * Serializes nullable SkiaSharp colors with Newtonsoft.Json by routing them through the nested
 * Color struct, whose four byte properties become the JSON members. ReadJson deserializes a Color?
 * and casts it to SKColor?, and WriteJson casts the other way before serializing. Both explicit
 * operators pass null through as null.
 */
using System;
using Newtonsoft.Json;
using SkiaSharp;

namespace Pelberia.Client.Controls.Skia.ViewModels.Helpers;

public class NullableSKColorJsonConverter : JsonConverter
{
	public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
		JsonSerializer serializer)
	{
		return (SKColor?)serializer.Deserialize<Color?>(reader);
	}

	public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
	{
		serializer.Serialize(writer, (Color?)(SKColor?)value);
	}

	public override bool CanConvert(Type objectType)
	{
		// Only the nullable SKColor? type matches here, so plain SKColor properties are not
		// handled by this converter.
		return typeof(SKColor?) == objectType;
	}

	public override bool CanWrite => true;

	public struct Color
	{
		public byte Alpha { get; set; }
		public byte Red { get; set; }
		public byte Green { get; set; }
		public byte Blue { get; set; }

		public static explicit operator SKColor?(Color? value)
		{
			if (value is not null)
			{
				var color = new SKColor(value.Value.Red, value.Value.Green, value.Value.Blue, value.Value.Alpha);
				return color;
			}

			return null;
		}

		public static explicit operator Color?(SKColor? value)
		{
			if (value.HasValue)
			{
				var color = new Color
				{
					Alpha = value.Value.Alpha,
					Red = value.Value.Red,
					Green = value.Value.Green,
					Blue = value.Value.Blue
				};
				return color;
			}

			return null;
		}
	}
}
