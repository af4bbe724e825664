/*
 * Defines one class per drawing record kind, each tagged with the type id that
 * DrawingImporter.ReadSegment switches on. Once the importer has read the length and type id, the
 * reader for that kind reads its fixed fields from the stream (little-endian, as BinaryReader
 * reads them), skips fields it does not use and stores the rest as properties. Dimensions are read
 * inline by the importer instead. Because the importer seeks to the next record by length
 * afterwards, a reader may stop early. Variable-length parts, such as spline points, font names,
 * text and image bytes, are clamped to the data present.
 */
using SkiaSharp;
using System.Buffers.Binary;
using System.Text;

namespace Pelberia.Client.Import.TelteVel;

internal interface ISegment
{
    void Read(BinaryReader reader);
}

// 22
internal class DimensionsSegment : Segment
{
    /// <summary>
    /// This class has no Read method; ReadSegment reads its width and height floats inline.
    /// </summary>
    public const uint TypeIdentifier = 22;

    public float Width { get; set; }

    public float Height { get; set; }
}

// 19
internal class TimingSegment : Segment
{
    public const uint TypeIdentifier = 19;

    public int TimelineInstanceId { get; set; }

    public int StartTime { get; set; }

    public int Duration { get; set; }

    /// <summary>
    /// Reads three 32-bit integers in order: timeline instance id, start, duration, kept in the
    /// units they are stored in.
    /// </summary>
    public void Read(BinaryReader binReader)
    {
        TimelineInstanceId = binReader.ReadInt32();
        StartTime = binReader.ReadInt32();
        Duration = binReader.ReadInt32();
    }
}

// 26
internal class LineSegment : Segment
{
    public const uint TypeIdentifier = 26;
    public SCLineShapeData Shape { get; set; }

    /// <summary>
    /// After four skipped bytes, reads the pen start and end as two float pairs, then two ending
    /// codes, each mapped by ReadBeginningType.
    /// </summary>
    public void Read(BinaryReader reader)
    {
        var size = reader.ReadBytes(4);
        Shape = new SCLineShapeData();
        Shape.PenPosition.X = reader.ReadSingle();
        Shape.PenPosition.Y = reader.ReadSingle();
        Shape.PenDestination.X = reader.ReadSingle();
        Shape.PenDestination.Y = reader.ReadSingle();
        Shape.LineBeginning = ReadBeginningType(reader.ReadUInt32());
        Shape.LineEnding = ReadBeginningType(reader.ReadUInt32());
    }

    /// <summary>
    /// Codes 0, 5 and 6, and any code above 10, all map to Line.
    /// </summary>
    public LineEnding ReadBeginningType(uint value)
    {
        switch (value)
        {
            case 1:
                return LineEnding.Arrow;

            case 2:
                return LineEnding.FilledArrow;

            case 3:
                return LineEnding.Tail;

            case 4:
                return LineEnding.FilledTail;

            case 7:
                return LineEnding.NutZone;
            case 8:
                return LineEnding.FilledNutZone;

            case 9:
                return LineEnding.NutZoneTwist;
            case 10:
                return LineEnding.FilledNutZoneTwist;

            case 0:
            default:
                return LineEnding.Line;
        }
    }
}

// 25
internal class ShapeSegment : Segment
{
    public const uint TypeIdentifier = 25;
    public SKRect Size { get; set; }
    public SCShapedObjectType Type { get; set; }
    public float CornerRadius { get; set; }

    public OverlayShapeStroke Stroke { get; set; }

    /// <summary>
    /// Reads the rectangle as left, top, right, bottom, skips two words, then reads the shape type.
    /// The corner radius is present only for rounded rectangles, so the record's length depends on
    /// the type. The type is cast without a check, so an unlisted value passes through as an
    /// unnamed enum value.
    /// </summary>
    public void Read(BinaryReader reader)
    {
        var size = reader.ReadBytes(4);
        Size = new SKRect(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
        var unkwn1 = reader.ReadUInt32();
        var unkwn2 = reader.ReadUInt32();
        Type = (SCShapedObjectType)reader.ReadUInt32();
        if (Type == SCShapedObjectType.RoundedRectangle)
        {
            CornerRadius = reader.ReadSingle();
        }
    }
}

// 24
internal class SplineSegment : Segment
{
    public const uint TypeIdentifier = 24;
    public SCSplineDataUtil Spline { get; set; }

    public void Read(BinaryReader reader)
    {
        // The type id was read just before Read was called, so this points at the type id, four
        // bytes back, where the size bound is measured from.
        var startPosition = reader.BaseStream.Position - 4;

        Spline = new SCSplineDataUtil();
        var size = reader.ReadUInt32();
        Spline.InitialPenLocation.X = reader.ReadSingle();
        Spline.InitialPenLocation.Y = reader.ReadSingle();
        Spline.ScaleFactorX = reader.ReadSingle();
        Spline.ScaleFactorY = reader.ReadSingle();
        var unkwn2 = reader.ReadUInt32();
        Spline.SplineBeginningType = (LineEnding)reader.ReadUInt32();
        Spline.SplineEndingType = (LineEnding)reader.ReadUInt32();

        uint numPoints = reader.ReadUInt32();

        // Stops after numPoints points or at startPosition + size, whichever comes first: with
        // size 56, the 40 header bytes leave room for two 8-byte points, so only two are read even
        // if numPoints says five.
        for (uint i = 0; i < numPoints && reader.BaseStream.Position < startPosition + size; i++)
        {
            SKPoint point = new SKPoint();
            point.X = reader.ReadSingle();
            point.Y = reader.ReadSingle();
            Spline.Vertices.Add(point);
        }
    }
}

// 21
internal class FillSegment : Segment
{
    public const uint TypeIdentifier = 21;
    public SCFillType FillType { get; set; }

    public SKColor GradientFillTopColor { get; set; }

    public SKColor GradientFillBottomColor { get; set; }

    public SKColor SolidFillColor { get; set; }

    public float GradientAngle { get; set; }

    /// <summary>
    /// Each colour is four bytes. The first byte of the first group, inverted, is the alpha shared
    /// by all three colours, so 0 gives 255, fully opaque, and 255 gives 0. Bytes 1 to 3 of each
    /// later group are red, green and blue.
    /// </summary>
    public void Read(BinaryReader reader)
    {
        var length = reader.ReadBytes(4);
        FillType = (SCFillType)reader.ReadUInt32();
        var colorBytesA = reader.ReadBytes(4);
        var alpha = (byte)(255 - colorBytesA[0]);
        var colorBytesB = reader.ReadBytes(4);
        SolidFillColor = new SKColor(colorBytesB[1], colorBytesB[2], colorBytesB[3], alpha);
        var colorBytesC = reader.ReadBytes(4);
        GradientFillTopColor = new SKColor(colorBytesC[1], colorBytesC[2], colorBytesC[3], alpha);
        var colorBytesD = reader.ReadBytes(4);
        GradientFillBottomColor = new SKColor(colorBytesD[1], colorBytesD[2], colorBytesD[3], alpha);
        var unkwn1 = reader.ReadUInt32();
        var unkwn2 = reader.ReadUInt32();
        var unkwn3 = reader.ReadUInt32();
        // A 32-bit unsigned value widened to float, so the angle is always a whole number.
        GradientAngle = reader.ReadUInt32();
    }
}

internal class FontInfo
{
    public String FontFamily { get; set; }

    public String RawData { get; set; }
}

// 23
internal class VerticesSegment : Segment
{
    public const uint TypeIdentifier = 23;
    public int HashCode { get; set; }

    public void Read(BinaryReader binReader)
    {
        // The unsigned value is reinterpreted as int, so in an unchecked context values above
        // int.MaxValue come out negative.
        HashCode = (int)binReader.ReadUInt32();
    }
}

// 30
internal class ZOrderSegment : Segment
{
    public const uint TypeIdentifier = 30;
    public int TimeLineInstanceId { get; set; }
    public int ZIndex { get; set; }

    /// <summary>
    /// The importer uses only ZIndex; TimeLineInstanceId is kept as read.
    /// </summary>
    public void Read(BinaryReader reader)
    {
        TimeLineInstanceId = reader.ReadInt32();
        ZIndex = reader.ReadInt32();
    }
}

// 29
internal class TextSegment : Segment
{
    public const uint TypeIdentifier = 29;

    public SKRect Size { get; set; }
    public SCTextAlignment TextAlignment { get; set; }
    public String FontFamily { get; set; }
    public String Text { get; set; }
    public double TextSize { get; set; }
    public SKColor TextColor { get; set; }

    /// <summary>
    /// After the type id come a length, four skipped bytes, the rectangle, eight skipped bytes, the
    /// alignment, a length-prefixed font string, the size as a float, 68 skipped bytes and a
    /// length-prefixed UTF-16 text.
    /// </summary>
    public void Read(BinaryReader reader)
    {
        var length = reader.ReadUInt32();
        reader.ReadBytes(4);

        Size = new SKRect(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());

        reader.ReadBytes(8);

        TextAlignment = (SCTextAlignment)reader.ReadUInt32();
        var fontInfoLength = reader.ReadUInt32();

        var fontInfoRemaining = reader.BaseStream.Length - reader.BaseStream.Position;
        // The font bytes decode with Encoding.Default, which depends on the runtime, and only the
        // part before the first comma is kept: "Arial,Bold" gives "Arial".
        var familyName = Encoding.Default.GetString(reader.ReadBytes((int)Math.Min(fontInfoLength, fontInfoRemaining)));
        int separatorIndex = familyName.IndexOf(',');
        FontFamily = familyName.Substring(0, separatorIndex >= 0 ? separatorIndex : familyName.Length);

        TextSize = reader.ReadSingle();
        // The text colour is not read from the record.
        TextColor = SKColor.Empty;

        reader.ReadBytes(68);
        var textLength = reader.ReadInt32();

        var textRemaining = reader.BaseStream.Length - reader.BaseStream.Position;
        // The length counts UTF-16 code units, so 5 means 10 bytes; both string reads clamp to the
        // end of the whole stream, not of this record.
        Text = Encoding.Unicode.GetString(reader.ReadBytes((int)Math.Min((long)textLength * 2, textRemaining)));
    }
}

// 27
// 28
public class FillImageSegment : Segment
{
    public const uint TypeIdentifier = 27;

    public const uint TypeIdentifier2 = 28;

    public SCImageFillType FillType { get; set; }

    public SCImageData Image { get; set; }

    public void Read(BinaryReader reader)
    {
        var nextBytes = reader.ReadBytes(4);
        FillType = (SCImageFillType)reader.ReadUInt32();
        // Stretch records end here with Image left null; only other fill types carry image bytes.
        if (FillType == SCImageFillType.Stretch)
        {
            return;
        }
        var dataLength = reader.ReadUInt32();
        var remaining = reader.BaseStream.Length - reader.BaseStream.Position;
        var rawImage = reader.ReadBytes((int)Math.Min(dataLength, remaining));
        // The first three bytes read are dropped: 10 bytes read give a 7-byte image from offsets 3
        // to 9, and fewer than three give an empty array.
        var imageData = new byte[Math.Max(0, rawImage.Length - 3)];
        for (int i = 0; i < imageData.Length; i++)
        {
            imageData[i] = rawImage[i + 3];
        }

        var image = new SCImageData();
        // Length keeps the declared size rather than the length of Bytes.
        image.Length = (int)dataLength;
        image.Bytes = imageData;
        Image = image;
    }
}
