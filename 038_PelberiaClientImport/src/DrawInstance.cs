/*
 * Holds the imported drawing model and turns it into the overlay editor's model. A Drawing carries
 * a canvas size and a list of SCOverlayShape subclasses, each with bounds, timing, z-order and a
 * hash. TransformToTextOverlay maps each shape, in list order, to one TextOverlayData, and the
 * shape's runtime type chooses its ShapeConfiguration. Small private helpers translate stroke,
 * fill, arrow, alignment and font values, and ConvertToSKPath turns spline points into an SKPath.
 * Package, Set and Event group drawings with titles, times and labels as TelteVelImporter fills
 * them.
 */
using SkiaSharp;
using Pelberia.Client.Controls.TextOverlay.Serialization.Persistence;
using Pelberia.Client.Controls.TextOverlay.ViewModels;
using Pelberia.Client.Import.TelteVel;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Shapes.Abstraction;
using Pelberia.Client.Skia.Shapes.Abstraction.Line;
using Pelberia.Client.Skia.Shapes.Interfaces;
using Pelberia.Client.Skia.Shapes.ViewModels;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Pelberia.Client.Import;

public class Drawing
{
	public SKSize Size { get; set; }
	public IEnumerable<SCOverlayShape> Shapes { get; set; }
}

public class SCOverlayShape
{
	/// <summary>
	/// Copied into the overlay data as is, except for lines, which replace it with a box spanned by
	/// their two points.
	/// </summary>
	public SKRect Bounds { get; set; }

	/// <summary>
	/// Get-only and created with the shape, so it is never null; TransformShape reads StartTime and
	/// Duration as seconds.
	/// </summary>
	public TimingData Timing { get; } = new();

	/// <summary>
	/// Set from a ZOrderSegment that follows the shape in the record stream; TransformShape does
	/// not read it.
	/// </summary>
	public int ZOrder { get; set; }

	/// <summary>
	/// Set from the VerticesSegment that follows the shape in the record stream; TransformShape
	/// does not read it.
	/// </summary>
	public int HashCode { get; set; }
}

public class TimingData
{
	public double StartTime { get; set; }

	public double Duration { get; set; }

	public int TimelineInstanceId { get; set; }
}

class SCLineShape : SCOverlayShape
{
	public LineEnding LineBeginningType { get; set; }
	public LineEnding LineEndingType { get; set; }
	/// <summary>
	/// Width goes through Convert.ToUInt16, so it must round to a value from 0 to 65535.
	/// </summary>
	public OverlayShapeStroke Stroke { get; set; }
	public SKPoint OriginPoint { get; set; }
	public SKPoint DestinationPoint { get; set; }
}

class SCShapedObject : SCOverlayShape
{
	public OverlayShapeFill Fill { get; set; }
	public double CornerRadius { get; set; }
	public TelteVel.SCShapedObjectType ShapeType { get; set; }

	public OverlayShapeStroke Stroke { get; set; }
}


class SCSplineObject : SCOverlayShape
{
	public double ScaleFactorX { get; set; }
	public double ScaleFactorY { get; set; }
	public OverlayShapeStroke Stroke { get; set; }
	/// <summary>
	/// Offsets from OriginPoint that ConvertToSKPath multiplies by ScaleFactorX and ScaleFactorY
	/// before adding the origin.
	/// </summary>
	public IEnumerable<SKPoint> Points { get; set; }
	public SKPoint OriginPoint { get; set; }
	public SKPoint DestinationPoint { get; set; }
	public LineEnding LineBeginningType { get; set; }
	public LineEnding LineEndingType { get; set; }
	public bool SplineSmoothness { get; set; }
}

class SCTextBox : SCOverlayShape
{
	public string Text { get; set; }
	public double TextSize { get; set; }
	public SKColor TextColor { get; set; }
	public TelteVel.SCTextAlignment TextAlignment { get; set; }
	/// <summary>
	/// Matched by prefix against TextFontsAvailable in NormalizeFontFamily; a name that matches
	/// none becomes Arial.
	/// </summary>
	public String FontFamily { get; set; }
}

public class OverlayShapeStroke
{
	public SKColor Color { get; set; }
	public double Width { get; set; }

	public bool Hidden { get; set; }

	public StrokeType Type { get; set; }
}

public class OverlayShapeFill
{
	public TelteVel.SCFillType FillType { get; set; }
	public SCImageData Image { get; set; }
	public TelteVel.SCImageFillType ImageFillType { get; set; }
	public SKColor Color { get; set; }
	/// <summary>
	/// ConvertFill reads only Color, so a gradient loses this end colour and its angle when
	/// converted.
	/// </summary>
	public SKColor? GradientEndColor { get; set; }
	public double GradientAngle { get; set; }
}

public class SCImageData
{
	public byte[] Bytes { get; set; }
	/// <summary>
	/// Holds the declared record length, which can differ from Bytes.Length because
	/// FillImageSegment drops three leading bytes and clamps to the data present.
	/// </summary>
	public int Length { get; set; }
}

public class Package
{
	public String Title { get; set; }
	public String MasterVideoPath { get; set; }
	public Double StartTime { get; set; }
	public Double EndTime { get; set; }
	public String Version { get; set; }
	public Drawing Drawing { get; set; }
	public List<Set> Sets { get; } = new List<Set>();
}

public class Set
{
	public String Title { get; set; }
	/// <summary>
	/// A "#"-prefixed hex ARGB string built by the importer, or null when the set has no colour
	/// dictionary.
	/// </summary>
	public String Color { get; set; }
	public List<Event> Events { get; } = new();
}

public class Event
{
	public String Notes { get; set; }
	public Double StartTime { get; set; }
	public Double EndTime { get; set; }
	public String ImageData { get; set; }

	public Drawing Drawing { get; set; }
	/// <summary>
	/// Filled from the event's "codes" array: top-level strings first, then strings inside nested
	/// arrays.
	/// </summary>
	public List<String> Labels { get; } = new List<string>();
}

public static class OverlayConverter
{
	/// <summary>
	/// Order matters: NormalizeFontFamily takes the first prefix match and falls back to the first
	/// entry, Arial.
	/// </summary>
	private static IEnumerable<string> TextFontsAvailable { get; } = new string[]
	{
		"Arial",
		"Helvetica",
		"Times New Roman",
		"Courier",
	};

	/// <summary>
	/// Converts an imported drawing to the overlay model; a null drawing, or one built from absent
	/// data with no shape list, gives a null model.
	/// </summary>
	public static TextOverlayModelV2 TransformToTextOverlay(Drawing drawing)
	{
		if (drawing?.Shapes == null)
		{
			return null;
		}
		var model = new TextOverlayModelV2();

		// Relies on an explicit conversion from SKSize to Size, so the canvas size becomes the
		// model's maximum point.
		model.CanvasMaxPoint = (Size)drawing.Size;

		// Select is lazy; ToList below runs TransformShape once per shape in list order, and that
		// is when image fills get written to disk.
		var transformedShapes = drawing.Shapes.Select(scShape => TransformShape(scShape));

		model.TextOverlays = transformedShapes.ToList();

		return model;
	}

	private static TextOverlayData? TransformShape(SCOverlayShape scShape)
	{
		// Bounds start as the shape's own bounds; only the line branch overrides them.
		var trData = new TextOverlayData();
		var data = trData.Data = new KnownTextOverlayData()
		{
			Bounds = scShape.Bounds
		};

		switch (scShape)
		{
			case SCLineShape lineShape:

				data.Type = ShapeType.Line;
				var singleLine = new LineShapeConfiguration();
				singleLine.BeginArrowShape = ConvertArrowShape(lineShape.LineBeginningType);
				singleLine.EndArrowShape = ConvertArrowShape(lineShape.LineEndingType);
				singleLine.LineElementType = LineElementTypes.NormalLine;
				// Convert.ToUInt16 rounds to nearest with ties to even, so 2.5 gives 2 and 3.5
				// gives 4, and throws OverflowException when the rounded width falls outside 0 to
				// 65535.
				singleLine.BorderThickness = Convert.ToUInt16(lineShape.Stroke.Width);
				singleLine.BorderColor = lineShape.Stroke.Color;

				// This result replaces the NormalLine set above, so the stroke type alone decides
				// the line kind.
				singleLine.LineElementType = MapLineElementType(lineShape.Stroke.Type);

				// The box starts at the origin point and reaches the destination, so width or
				// height turns negative when the line runs left or up: origin (10,20) to (4,50)
				// gives Left 10, Top 20, Right 4, Bottom 50, which keeps the line's direction.
				data.Bounds = SKRect.Create(lineShape.OriginPoint, new SKSize(lineShape.DestinationPoint.X - lineShape.OriginPoint.X, lineShape.DestinationPoint.Y - lineShape.OriginPoint.Y));
				data.ShapeConfiguration = singleLine;

				break;

			case SCShapedObject shapedObject:

				// Rectangles and rounded rectangles share these branches. Image fills are checked
				// first so they become image shapes and never dashed rectangles.
				if (shapedObject.ShapeType == TelteVel.SCShapedObjectType.Rectangle || shapedObject.ShapeType == TelteVel.SCShapedObjectType.RoundedRectangle)
				{
					if (shapedObject.Fill.FillType == TelteVel.SCFillType.Image)
					{
						data.Type = ShapeType.Image;
						var shape = new ImageShapeConfigurationViewModel();
						shape.BorderThickness = Convert.ToUInt16(shapedObject.Stroke.Width);
						shape.BorderColor = shapedObject.Stroke.Color;
						// Each conversion writes the image bytes to a new GUID-named file in the
						// internet cache folder; the image shape then refers to the file only by
						// its path.
						var tempFolder = Environment.GetFolderPath(Environment.SpecialFolder.InternetCache);
						var tempFileName = "Import_" + Guid.NewGuid().ToString() + ".png";
						var tempFilePath = Path.Combine(tempFolder, tempFileName);
						File.WriteAllBytes(tempFilePath, shapedObject.Fill.Image.Bytes);
						shape.ImagePath = tempFilePath;

						data.ShapeConfiguration = shape;
						// This break leaves the whole switch case, so the dashed-rectangle and
						// ellipse checks below are never reached for image fills.
						break;
					}
				}

				if (shapedObject.ShapeType == TelteVel.SCShapedObjectType.Rectangle || shapedObject.ShapeType == TelteVel.SCShapedObjectType.RoundedRectangle)
				{
					if (shapedObject.Fill.FillType != TelteVel.SCFillType.Image)
					{
						// Plain and rounded rectangles both become a dashed rectangle;
						// CornerRadius is not carried over.
						data.Type = ShapeType.DashedRectangle;
						var rectangle = new DashedRectangleShapeConfiguration();
						rectangle.BorderThickness = Convert.ToUInt16(shapedObject.Stroke.Width);
						rectangle.BorderColor = shapedObject.Stroke.Color;
						rectangle.DashType = ConvertStrokeType(shapedObject.Stroke.Type);
						rectangle.Fill = ConvertFill(shapedObject);
						data.ShapeConfiguration = rectangle;
						break;
					}
				}

				// Ellipses become a dashed circle, with dash style and flat fill converted the
				// same way as for rectangles.
				if (shapedObject.ShapeType == TelteVel.SCShapedObjectType.Ellipse)
				{
					data.Type = ShapeType.DashedCircle;
					var circle = new DashedCircleShapeConfiguration();
					circle.BorderThickness = Convert.ToUInt16(shapedObject.Stroke.Width);
					circle.BorderColor = shapedObject.Stroke.Color;
					circle.DashType = ConvertStrokeType(shapedObject.Stroke.Type);
					circle.Fill = ConvertFill(shapedObject);
					data.ShapeConfiguration = circle;
					break;
				}
				break;

			case SCTextBox textBox:

				data.Type = ShapeType.Label;
				var text = new EditableTextBoxShapeConfiguration();

				text.Text = textBox.Text;
				text.Color = textBox.TextColor;
				text.Fill = SKColors.Transparent;
				text.BorderThickness = 0;
				// Font size is rounded to a whole number with the same rules and 0 to 65535 range
				// as stroke widths.
				text.FontSize = Convert.ToUInt16(textBox.TextSize);

				text.FamilyName = NormalizeFontFamily(textBox.FontFamily);
				text.HorizontalAlignment = ConvertTextAlignment(textBox.TextAlignment);
				text.VerticalAlignment = Skia.Layout.VerticalAlignment.Center;
				text.WrapText = true;
				data.ShapeConfiguration = text;
				break;

			case SCSplineObject splineObject:

				data.Type = ShapeType.FreeHandDraw;
				var freeHand = new FreeHandDrawShapeConfigurationViewModel();

				freeHand.BorderColor = splineObject.Stroke.Color;
				freeHand.BorderThickness = Convert.ToUInt16(splineObject.Stroke.Width);
				// SplineSmoothness and the spline's line endings are not used; the path is built
				// from straight segments only.
				freeHand.Path = ConvertToSKPath(splineObject);
				data.ShapeConfiguration = freeHand;
				break;
		}

		// The cast lets timing be written once, whichever configuration the branch above stored.
		var sharedData = (ITextOverlayShapeConfiguration)data.ShapeConfiguration;
		// Timing values are seconds: a Duration of 2.5 becomes a TimeSpan of two and a half
		// seconds.
		sharedData.DurationTime = TimeSpan.FromSeconds(scShape.Timing.Duration);
		sharedData.InTime = TimeSpan.FromSeconds(scShape.Timing.StartTime);

		return trData;
	}

	/// <summary>
	/// Lines have only two kinds here: solid strokes and unknown values give NormalLine, and every
	/// broken stroke style gives PassingLine.
	/// </summary>
	private static LineElementTypes MapLineElementType(StrokeType strokeType)
	{
		switch (strokeType)
		{
			case StrokeType.Solid:
				return LineElementTypes.NormalLine;
			// The passing line is the dashed line kind.
			case StrokeType.Dashed:
			case StrokeType.DashAndDots:
			case StrokeType.Dotted:
				return LineElementTypes.PassingLine;
			default:
				return LineElementTypes.NormalLine;
		}
	}

	/// <summary>
	/// Gives one flat colour for dashed rectangles and circles: no fill gives transparent, solid
	/// and gradient fills both give Fill.Color, and an unlisted fill type throws
	/// NotImplementedException.
	/// </summary>
	private static SKColor ConvertFill(SCShapedObject circleShape)
	{
		switch (circleShape.Fill.FillType)
		{
			case TelteVel.SCFillType.None:
				return SKColors.Transparent;
			case TelteVel.SCFillType.Color:
			case TelteVel.SCFillType.Gradient:
				return circleShape.Fill.Color;
			case TelteVel.SCFillType.Image:
				return SKColors.Red;
			default:
				throw new NotImplementedException($"Fill type ${circleShape.Fill.FillType} is not recognized");
		}
	}

	/// <summary>
	/// Starts at OriginPoint and adds a straight segment to each scaled and offset point: origin
	/// (100,50), scale (2,0.5) and point (10,40) give (120,70). With no points the path holds only
	/// the move.
	/// </summary>
	private static SKPath ConvertToSKPath(SCSplineObject shape)
	{
		var path = new SKPath();

		var origin = shape.OriginPoint;
		path.MoveTo(origin);

		foreach (SKPoint point in shape.Points)
		{
			var newPoint = new SKPoint((float)(point.X * shape.ScaleFactorX + origin.X), (float)(point.Y * shape.ScaleFactorY + origin.Y));
			path.LineTo(newPoint);
		}

		return path;
	}

	/// <summary>
	/// Compares the imported name with each font after removing the font's spaces, by
	/// case-sensitive prefix: "TimesNewRomanPSMT" gives Times New Roman, "Helvetica-Bold" gives
	/// Helvetica, and an unmatched name gives Arial.
	/// </summary>
	private static String NormalizeFontFamily(string fontFamily)
	{
		return TextFontsAvailable.FirstOrDefault(font => fontFamily.StartsWith(font.Replace(" ", ""))) ?? TextFontsAvailable.First();
	}

	/// <summary>
	/// Justified has no SKTextAlign counterpart and, like any unlisted value, becomes Left.
	/// </summary>
	private static SKTextAlign ConvertTextAlignment(TelteVel.SCTextAlignment original)
	{
		switch (original)
		{
			case TelteVel.SCTextAlignment.Left:
				return SKTextAlign.Left;
			case TelteVel.SCTextAlignment.Right:
				return SKTextAlign.Right;
			case TelteVel.SCTextAlignment.Center:
				return SKTextAlign.Center;
			case TelteVel.SCTextAlignment.Justified:
				return SKTextAlign.Left;
			default:
				return SKTextAlign.Left;
		}
	}

	/// <summary>
	/// Maps each imported stroke style one to one onto a dash pattern; an unlisted value becomes
	/// Solid.
	/// </summary>
	private static StrokeTypes ConvertStrokeType(StrokeType strokeType)
	{
		switch (strokeType)
		{
			case StrokeType.Solid:
				return StrokeTypes.Solid;
			case StrokeType.Dashed:
				return StrokeTypes.Lines;
			case StrokeType.DashAndDots:
				return StrokeTypes.LineDot;
			case StrokeType.Dotted:
				return StrokeTypes.Dotted;
			default:
				return StrokeTypes.Solid;
		}
	}

	/// <summary>
	/// Both arrow styles become one plain Arrow head, a termination becomes a cross line, and every
	/// other ending gives no head.
	/// </summary>
	private static LineArrowTypes ConvertArrowShape(LineEnding lineType)
	{
		switch (lineType)
		{
			case LineEnding.SimpleArrow:
			case LineEnding.FilledArrow:
				return LineArrowTypes.Arrow;
			// A termination bar ends the line with a cross line.
			case LineEnding.Termination:
				return LineArrowTypes.Line;
			default:
				return LineArrowTypes.None;
		}
	}
}
