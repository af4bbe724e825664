/*
 * Turns an imported code window into a VizCanvas2 canvas, and can also serialize that canvas to an
 * XML stream. Convert builds the shape list in a fixed order: first the optional window background
 * image, then one shape per supported button, then links between buttons. While it adds button
 * shapes it records each button's ObjectIndex against the generated shape Id, so that links can
 * find their endpoints afterwards. Every layout value is doubled on the way in, and colors become
 * dash-separated byte strings, with fallbacks for missing values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Pelberia.Client.Controls.Tagging.ViewModels.Persistence;
using Pelberia.Client.Controls.Tagging.ViewModels.Persistence.V2;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Services;
using Pelberia.Client.Skia.Shapes.Abstraction.Link;
using Pelberia.Editor.ViewModel.Extensions;
using Pelberia.Client.Import.TelteVel.CodeWindow;
using Pelberia.Client.Skia.Shapes.Interfaces;

namespace Pelberia.Editor.ViewModel.Services.Tagging.Sc;

public static class ScCodeWindowToVizCanvasConverter
{
	/// <summary>
	/// Coordinates, sizes, font sizes and border widths are all multiplied by this factor in
	/// ScaleLayout.
	/// </summary>
	private const int ImportLayoutScale = 2;
	private const string StretchAlignment = "Stretch";
	private const string DefaultCanvasBackgroundColor = "18-20-24";
	/// <summary>
	/// A color whose alpha byte is below this value is treated as absent and replaced by the
	/// fallback. For example, A = 0.05 gives 13.
	/// </summary>
	private const byte MinimumVisibleAlpha = 16;

	/// <summary>
	/// The caller owns the returned stream.
	/// </summary>
	public static MemoryStream ConvertToTemplateStream(ScCodeWindow codeWindow)
	{
		VizCanvas2 vizCanvas = Convert(codeWindow);
		MemoryStream memoryStream = new MemoryStream();
		new XmlSerializer(typeof(VizCanvas2)).Serialize(memoryStream, vizCanvas);
		// The position is rewound so the caller can read the XML from the start without seeking.
		memoryStream.Position = 0L;
		return memoryStream;
	}

	public static VizCanvas2 Convert(ScCodeWindow codeWindow)
	{
		List<ShapeBaseInfo> list = new List<ShapeBaseInfo>();
		// A duplicate ObjectIndex overwrites the earlier entry, so links resolve to the last
		// button with that index.
		Dictionary<int, string> dictionary = new Dictionary<int, string>();
		if (codeWindow.WindowBackgroundImage is not null)
		{
			// This shape is placed first in the shape list, ahead of every button and link.
			list.Add(CreateWindowBackgroundImage(codeWindow));
		}

		foreach (ScCodeButton codeButton in codeWindow.Buttons)
		{
			LinkableShapeInfo shape = CreateButtonShape(codeButton, codeWindow);
			// Buttons of an unsupported type produce null and get no dictionary entry, so links
			// that touch them are dropped below.
			if (shape is null) continue;

			dictionary[codeButton.ObjectIndex] = shape.Id;
			list.Add(shape);
		}

		foreach (ScCodeLink link in codeWindow.Links)
		{
			// Both endpoints must map to created shapes; otherwise the link is skipped without
			// notice.
			if (!(dictionary.TryGetValue(link.FromButtonObjectIndex, out var value) &&
				dictionary.TryGetValue(link.ToButtonObjectIndex, out var value2))) continue;

			LinkType linkType = MapLinkType(link.LinkType);
			var linkShape = new LinkShape
			{
				Id = Guid.NewGuid().ToString(),
				FromShapeId = value,
				ToShapeId = value2
			};
			// The link's styling comes from the editor defaults for the mapped link type.
			TaggingLinkEditorDefaults.ApplyToLinkShape(linkShape, linkType);
			list.Add(linkShape);
		}

		return new VizCanvas2
		{
			Id = Guid.NewGuid().ToString(),
			Name = codeWindow.Title ?? "Imported Code Window",
			Version = "5",
			BkgColor = ToXmlColor(codeWindow.BackgroundColor, DefaultCanvasBackgroundColor),
			IsDisplayHotkeyEnabled = true,
			Shapes = list
		};
	}

	private static ImageShapeInfo CreateWindowBackgroundImage(ScCodeWindow codeWindow)
	{
		// The null-forgiving operator holds only because Convert checks WindowBackgroundImage
		// before calling this.
		ScEmbeddedImage image = codeWindow.WindowBackgroundImage!;
		var data = ScCodeWindowImageDecoder.EncodePng(image);
		// Bounds start at the origin and use the scaled image size, so a 640x360 image gives
		// "0-0-1280-720".
		return new ImageShapeInfo
		{
			Id = Guid.NewGuid().ToString(),
			ShapeType = ShapeType.Image,
			Bounds = ToBounds(0d, 0d, image.Width, image.Height),
			Fill = DefaultCanvasBackgroundColor,
			BorderThickness = 0,
			ImageData = data is null ? null : System.Convert.ToBase64String(data),
			ImageAlignment = StretchAlignment,
			ImageVerticalAlignment = StretchAlignment
		};
	}

	private static LinkableShapeInfo CreateButtonShape(ScCodeButton button, ScCodeWindow codeWindow)
	{
		// Type 0 becomes a clip, types 1 to 3 become text labels, and any other type yields null.
		switch (button.CodeButtonType)
		{
			case 0:
				var clip = ResolveCodeButtonClipType(button);
				return CreateClipShape(button, clip, codeWindow);
			case 1:
			case 2:
			case 3:
				return CreateClipShape(button, ShapeType.TextBox, codeWindow);
			default:
				return null;
		}
	}

	/// <summary>
	/// PopulateTimeline set gives a ManualClip; cleared gives an AutoClip.
	/// </summary>
	private static ShapeType ResolveCodeButtonClipType(ScCodeButton button)
	{
		if (!button.PopulateTimeline)
			return ShapeType.AutoClip;
		return ShapeType.ManualClip;
	}

	private static LinkableShapeInfo CreateClipShape(ScCodeButton button, ShapeType shapeType, ScCodeWindow codeWindow)
	{
		string kind = shapeType == ShapeType.TextBox ? "Label" : "Clip";
		string displayTextResolved = ScCodeWindowDefaultOutput.ResolveButtonDisplayText(button, kind);
		string fullNameResolved = ScCodeWindowDefaultOutput.ResolveTagName(button, kind);

		// Every shape type other than the two clip types becomes a TextBoxShape.
		LinkableShapeInfo shape = shapeType switch
		{
			ShapeType.AutoClip => new AutoClipShape { ShapeType = shapeType },
			ShapeType.ManualClip => new ManualClipShape { ShapeType = shapeType },
			_ => new TextBoxShape { ShapeType = shapeType }
		};

		shape.Id = Guid.NewGuid().ToString();
		// Only BorderedTextShapeInfo shapes receive text, styling, bounds, timing and tags; any
		// other shape is returned with just its Id.
		if (shape is BorderedTextShapeInfo borderedTextShapeInfo)
		{
			borderedTextShapeInfo.Text = displayTextResolved;
			borderedTextShapeInfo.ShowText = button.ShowTitle;
			borderedTextShapeInfo.ShowHotkey = button.ShowHotkey;
			borderedTextShapeInfo.FamilyName = ShapeTextConfigurationFontReplacer.NormalizeFamilyName(button.FontFamily);
			borderedTextShapeInfo.Size = ScaleFontSize(button.FontSize);
			borderedTextShapeInfo.Fill = ToXmlColor(button.BackgroundColor, "21-73-158");
			borderedTextShapeInfo.BorderColor = ToXmlColor(button.BorderColor, "99-108-118");
			borderedTextShapeInfo.BorderThickness = ScaleThickness(button.BorderWidth);
			borderedTextShapeInfo.Color = ToXmlColor(button.TextColor, "255-255-255");
			borderedTextShapeInfo.Bounds = ToBounds(button.Frame);
			borderedTextShapeInfo.HorizontalAlignment = "Center";
			borderedTextShapeInfo.VerticalAlignment = "Center";
			borderedTextShapeInfo.AutoShrinkText = true;
			borderedTextShapeInfo.IsBold = button.IsBold;
			borderedTextShapeInfo.IsItalic = button.IsItalic;
			borderedTextShapeInfo.IsUnderline = button.IsUnderline;
			ApplyLeadAndLag(button, codeWindow, borderedTextShapeInfo, shapeType);
			borderedTextShapeInfo.Hotkey = button.PelberiaHotkey;
			// Clip buttons are tagged with the full resolved tag name rather than the display
			// text.
			if (button.CodeButtonType == 0 && shapeType is ShapeType.ManualClip or ShapeType.AutoClip)
			{
				borderedTextShapeInfo.Tags = new List<SerializedTagData>
				{
					new SerializedTagData { EditableSubText = fullNameResolved }
				};
				borderedTextShapeInfo.CustomTextApplied = false;
			}
			else if (shapeType == ShapeType.TextBox && button.CodeButtonType is 1 or 2 or 3)
			{
				// This can be null when the button has no usable primary name.
				borderedTextShapeInfo.Tags = CreateStatLabelTags(button);
			}
			if (button.BackgroundImage is not null)
			{
				ApplyButtonBackgroundImage(borderedTextShapeInfo, button.BackgroundImage);
			}
		}

		return shape;
	}

	private static void ApplyButtonBackgroundImage(BorderedTextShapeInfo shape, ScEmbeddedImage image)
	{
		var data = ScCodeWindowImageDecoder.EncodePng(image);
		if (data is null) 
		{
			return;
		}

		if (shape is not BorderedTextShapeInfo borderedTextShapeInfo) return;

		borderedTextShapeInfo.ImageData = System.Convert.ToBase64String(data);
		borderedTextShapeInfo.ImageAlignment = StretchAlignment;
		borderedTextShapeInfo.ImageVerticalAlignment = StretchAlignment;
	}

	private static List<SerializedTagData> CreateStatLabelTags(ScCodeButton button)
	{
		// Both names are trimmed. A blank primary name yields no tags. With secondary "Home" and
		// primary " Goals ", the tag is Compose("Home", "Goals"); with a blank secondary, it is
		// just "Goals".
		string primaryName = button.PrimaryName?.Trim();
		if (string.IsNullOrWhiteSpace(primaryName))
			return null;
		string secondaryName = button.SecondaryName?.Trim();
		return string.IsNullOrWhiteSpace(secondaryName)
			? new List<SerializedTagData>
			{
				new() { EditableSubText = primaryName }
			}
			: new List<SerializedTagData>
			{
				new() { EditableSubText = UserTagPrefixedName.Compose(secondaryName, primaryName) }
			};
	}

	/// <summary>
	/// Only AutoClip falls back to the window's DefaultLeadTime when the button has no custom lead;
	/// other shape types fall back to 0. Lag always falls back to 0. Each value is rounded and
	/// clamped to 0..65535, so 2.6 becomes 3 and -1 becomes 0.
	/// </summary>
	private static void ApplyLeadAndLag(ScCodeButton button, ScCodeWindow codeWindow,
		BorderedTextShapeInfo shape, ShapeType shapeType)
	{
		if (shapeType == ShapeType.AutoClip)
		{
			shape.LeadTime = button.HasCustomLeadTime
				? (ushort)Math.Clamp(Math.Round(button.CustomLeadTime), 0d, ushort.MaxValue)
				: (ushort)Math.Clamp(Math.Round(codeWindow.DefaultLeadTime), 0d, ushort.MaxValue);
			shape.LagTime = button.HasLagTime
				? (ushort)Math.Clamp(Math.Round(button.LagTime), 0d, ushort.MaxValue)
				: (ushort)0;

			return;
		}

		shape.LeadTime = button.HasCustomLeadTime
			? (ushort)Math.Clamp(Math.Round(button.CustomLeadTime), 0d, ushort.MaxValue)
			: (ushort)0;
		shape.LagTime = button.HasLagTime
			? (ushort)Math.Clamp(Math.Round(button.LagTime), 0d, ushort.MaxValue)
			: (ushort)0;
	}

	private static LinkType MapLinkType(int teltevelLinkType)
	{
		// Any non-zero link type links both ways (exclusive); zero is a one-way activation.
		return teltevelLinkType != 0 ? LinkType.Exclusive : LinkType.Activation;
	}

	private static string ToBounds(ScFrame frame)
	{
		// A null frame yields "0-0-0-0".
		return ToBounds(frame?.X ?? 0d, frame?.Y ?? 0d, frame?.Width ?? 0d, frame?.Height ?? 0d);
	}

	private static string ToBounds(double x, double y, double width, double height)
	{
		x = ScaleLayout(x);
		y = ScaleLayout(y);
		width = ScaleLayout(width);
		height = ScaleLayout(height);
		// The result is left-top-right-bottom after scaling. A frame (10.2, 5, 100, 40) becomes x
		// 20.4, y 10, width 200, height 80, giving "20-10-220-90". Math.Round rounds midpoints to
		// even, so 0.5 gives 0.
		return $"{Math.Round(x)}-{Math.Round(y)}-{Math.Round(x + width)}-{Math.Round(y + height)}";
	}

	private static double ScaleLayout(double value) => value * ImportLayoutScale;

	/// <summary>
	/// A size of 3 scales to 6 and is raised to the minimum of 8; a size of 12 becomes 24.
	/// </summary>
	private static ushort ScaleFontSize(int fontSize) => (ushort)Math.Clamp(Math.Round(ScaleLayout(fontSize)), 8d, ushort.MaxValue);

	private static ushort ScaleThickness(double thickness) =>
		TaggingOutlineThickness.ClampUiOutlineStep((ushort)Math.Clamp(Math.Round(ScaleLayout(thickness)), 0d, 5d));

	private static string EnsureXmlColor(string value, string fallback) =>
		!string.IsNullOrWhiteSpace(value) ? value : fallback;

	private static string ToXmlColor(ScRgbaColor color, string fallback)
	{
		if (color is null)
			return fallback;
		// Any NaN component discards the whole color in favour of the fallback.
		if (double.IsNaN(color.R) || double.IsNaN(color.G) || double.IsNaN(color.B) || double.IsNaN(color.A))
			return fallback;

		var r = ToByte(color.R);
		var g = ToByte(color.G);
		var b = ToByte(color.B);
		var a = ToByte(color.A);
		if (a < MinimumVisibleAlpha)
			return fallback;

		// Opaque colors omit alpha. (1, 0.5, 0, 1) gives "255-128-0", because 127.5 rounds to even
		// 128. With A = 0.5 the result is "255-128-0-128".
		var value = a >= 0xFF ? $"{r}-{g}-{b}" : $"{r}-{g}-{b}-{a}";
		return EnsureXmlColor(value, fallback);
	}

	/// <summary>
	/// Components are expected on a 0..1 scale; anything outside that range is clamped to 0 or 255.
	/// </summary>
	private static byte ToByte(double value) => (byte)Math.Clamp(Math.Round(value * 255d), 0d, 255d);
}
