/*
 * Turns a drawing blob from the package metadata into a Drawing by reading it as a series of
 * length-prefixed records. ParseDrawing hands the bytes to ProcessDrawingSegments, which loops
 * over the records and lets ReadSegment build a typed segment from each record's type id. The
 * segments are then folded into the drawing: the first record must give the canvas size, vertex
 * and z-order records update the most recently added shape, and every other kind goes to
 * WithShape.
 */
using Claunia.PropertyList;
using System.Buffers.Binary;
using System.Runtime.CompilerServices;

namespace Pelberia.Client.Import.TelteVel;

public class DrawingImporter
{
    /// <summary>
    /// A null blob gives an empty Drawing whose Shapes is null; an empty blob, or one that does not
    /// start with a dimensions record, gives null.
    /// </summary>
    public static Drawing ParseDrawing(NSData? drawingData)
    {
        var drawing = new Drawing();

        if (drawingData != null)
        {
            drawing = ProcessDrawingSegments(drawingData.Bytes);
        }

        return drawing;
    }

    private static Drawing ProcessDrawingSegments(byte[] data)
    {
        Drawing drawingInstance = null;

        using var ms = new MemoryStream(data);
        using var binReader = new BinaryReader(ms);

        while (binReader.BaseStream.Position != binReader.BaseStream.Length)
        {
            //each instance drawing consist of:
            //1st uint - number of bytes to follow
            //2nd uint - drawing type (19 == drawing instance, 23 == vertex, 24 == ??, 25 = shape data, 26 == line data)
            //3rd floats - depends on the type

            var bytesToRead = binReader.ReadUInt32();
            // The position just after the length field, which the length counts from, type id
            // included: a record of length 12 at offset 0 puts the next record at 4 + 12 = 16.
            var currentPosition = binReader.BaseStream.Position;

            var segment = ReadSegment(binReader);

            // Only the first record may create the drawing; anything other than a dimensions
            // record there abandons the whole blob with null.
            if (drawingInstance == null)
            {
                drawingInstance = new Drawing();

                switch (segment)
                {
                    case DimensionsSegment dimensionsSegment:
                        drawingInstance.Size = new SkiaSharp.SKSize(dimensionsSegment.Width, dimensionsSegment.Height);
                        break;
                    default:
                        return null;
                }
            }

            switch (segment)
            {
                // The size was taken when the drawing was created; later dimensions records change
                // nothing.
                case DimensionsSegment dimensionsSegment:
                {
                    break;
                }

                // Vertex and z-order records carry no shape of their own and change the last shape
                // added, so at least one shape must come before them.
                case VerticesSegment verticesSegment:
                {
                    var lastDrawing = drawingInstance.Shapes.Last();
                    lastDrawing.HashCode = verticesSegment.HashCode;
                    break;
                }
                case ZOrderSegment zOrderSegment:
                {
                    var lastDrawing = drawingInstance.Shapes.Last();
                    lastDrawing.ZOrder = zOrderSegment.ZIndex;
                    break;
                }
                default:
                {
                    // WithShape returns the drawing to keep using, so its result is stored back.
                    drawingInstance = drawingInstance.WithShape(segment);
                    break;
                }
            }

            // Seeking from the saved position skips bytes a reader left unread and undoes any it
            // read past the record, so one record's layout cannot shift the next. A length
            // reaching past the end leaves Position beyond Length, and the next ReadUInt32 throws
            // EndOfStreamException.
            binReader.BaseStream.Position = currentPosition + bytesToRead;
        }

        return drawingInstance;
    }

    /// <summary>
    /// Reads the type id and hands the stream to the matching reader; ids 27 and 28 both produce an
    /// image fill.
    /// </summary>
    private static Segment ReadSegment(BinaryReader binReader)
    {
        var drawingType = binReader.ReadUInt32();

        switch (drawingType)
        {
            case DimensionsSegment.TypeIdentifier:
            {
                var segment = new DimensionsSegment();
                segment.Width = binReader.ReadSingle();
                segment.Height = binReader.ReadSingle();
                return segment;
            }
            case TimingSegment.TypeIdentifier:
            {
                var segment = new TimingSegment();
                segment.Read(binReader);
                return segment;
            }
            case LineSegment.TypeIdentifier:
            {
                var segment = new LineSegment();
                segment.Read(binReader);

                return segment;
            }
            case ShapeSegment.TypeIdentifier:
            {
                var segment = new ShapeSegment();
                segment.Read(binReader);
                return segment;
            }
            case SplineSegment.TypeIdentifier:
            {
                var segment = new SplineSegment();
                segment.Read(binReader);
                return segment;
            }
            case FillSegment.TypeIdentifier:
            {
                var segment = new FillSegment();
                segment.Read(binReader);

                return segment;
            }
            case FillImageSegment.TypeIdentifier:
            case FillImageSegment.TypeIdentifier2:
            {
                var segment = new FillImageSegment();
                segment.Read(binReader);

                return segment;
            }
            case TextSegment.TypeIdentifier:
            {
                var segment = new TextSegment();
                segment.Read(binReader);
                return segment;
            }

            case ZOrderSegment.TypeIdentifier:
            {
                var segment = new ZOrderSegment();
                segment.Read(binReader);
                return segment;
            }
            case VerticesSegment.TypeIdentifier:
            {
                var segment = new VerticesSegment();
                segment.Read(binReader);
                return segment;
            }
            default:
            {
                break;
            }
        }

        // An unknown type id throws here, which ends parsing of this drawing and of the package
        // import that asked for it.
        throw new NotImplementedException("Cannot handle drawing type " + drawingType);
    }
}
