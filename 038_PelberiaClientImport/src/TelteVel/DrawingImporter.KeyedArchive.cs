using Claunia.PropertyList;
using SkiaSharp;

namespace Pelberia.Client.Import.TelteVel;

/// <summary>
/// Parses raw drawing bytes back into structured shapes
/// </summary>
internal static class DrawingImporter
{
    /// <summary>
    /// Parses raw drawing bytes into a structured <see cref="Drawing" />
    /// </summary>
    /// <param name="drawingData">The raw binary plist data</param>
    /// <returns>The parsed drawing with its subshapes resolved</returns>
    internal static Drawing ParseDrawing(NSData drawingData)
    {
        // Null input gives a null drawing rather than an exception. Malformed bytes still throw
        // below, from the null-forgiving casts.
        if (drawingData == null)
        {
            return null;
        }

        // The bytes are a keyed archive: the root holds the object table, and "$top" holds
        // references into it.
        var drawingRoot = BinaryPropertyListParser.Parse(drawingData.Bytes) as NSDictionary;
        var objects = drawingRoot!.ObjectForKey(Import.TelteVelConstants.Drawing.Objects) as NSArray;
        var top = drawingRoot.ObjectForKey("$top") as NSDictionary;
        var canvasRoot = top!.GetChildDictionary("root", objects!, "VTDrawing");

        return ParseCanvasRoot(objects!, canvasRoot);
    }

    private static Drawing ParseCanvasRoot(NSArray objects, NSDictionary objectsRoot)
    {
        // These reads discard their results. They only fail early if the keys cannot be resolved.
        objectsRoot.GetChildDictionary("backgroundFill", objects);
        objectsRoot.GetChildDictionary("temporaryDrawingObjects", objects);
        objectsRoot.GetBoolForKey("maintainAspectRatio");
        objectsRoot.GetDoubleForKey("duration");

        var drawing = new Drawing();
        ParseCanvasProperties(objectsRoot, objects, drawing);

        // Shapes must be parsed before timing, because timing events are matched to shapes by
        // HashCode.
        var shapesList = objectsRoot.GetValuesForArray("STDrawingObjectsCodingKey", objects);
        drawing.Shapes = ParseShapes(shapesList, objects);

        ParseTimingData(objectsRoot, drawing.Shapes, objects);

        return drawing;
    }

    /// <summary>
    /// Parses the canvas size and places it on the receiving <see cref="Drawing" />
    /// </summary>
    /// <param name="canvasProperties">The canvas properties dictionary</param>
    /// <param name="objects">The drawing object table</param>
    /// <param name="drawing">The drawing that receives the parsed properties</param>
    private static void ParseCanvasProperties(NSDictionary canvasProperties, NSArray objects, Drawing drawing)
    {
        var sizeIndex = canvasProperties.GetPlistIndexForKey("size");
        // Size is stored as a string such as "{1920, 1080}", which gives width 1920 and height
        // 1080. Non-integer parts make int.Parse throw.
        var sizeParts = (objects[sizeIndex] as NSString)!.Content
            .Trim('{', '}')
            .Split(',')
            .Select(x => x.Trim())
            .ToArray();
        drawing.Size = new SKSize(int.Parse(sizeParts[0]), int.Parse(sizeParts[1]));
    }

    /// <summary>
    /// Resolves each drawing object reference and parses it into a shape, discarding unparseable objects
    /// </summary>
    /// <param name="shapes">The object references pulled from the drawing objects array</param>
    /// <param name="objects">The drawing object table</param>
    /// <returns>The successfully parsed shapes</returns>
    private static IEnumerable<SCOverlayShape> ParseShapes(IEnumerable<object> shapes, NSArray objects)
    {
        // Unknown shape classes are dropped here. Malformed known shapes still throw inside
        // ParseShape.
        return shapes.Cast<NSDictionary>()
            .Select(x => ShapeImporter.ParseShape(x, objects))
            .ToList()
            .Where(x => x.CanBeParsed)
            .Select(x => x.Shape)
            .ToList();
    }

    /// <summary>
    /// Reads STTimelineEventsKey from the canvas and applies each event to its matching shape
    /// </summary>
    /// <param name="objectsRoot">The canvas root dictionary</param>
    /// <param name="shapes">The already parsed shapes to enrich with timing</param>
    /// <param name="objects">The drawing object table</param>
    private static void ParseTimingData(NSDictionary objectsRoot, IEnumerable<SCOverlayShape> shapes, NSArray objects)
    {
        var timelineData = objectsRoot.GetChildDictionary("STDrawingTimelineCodingKey", objects);
        var timelineEvents = timelineData.GetValuesForArray("STTimelineEventsKey", objects);
        foreach (NSDictionary timelineEvent in timelineEvents)
        {
            var shapeHashCode = timelineEvent.GetIntForKey("STManagingTimelineEventObjectHashCodingKey");
            // Events whose hash matches no parsed shape are skipped. If hashes repeat, only the
            // first matching shape receives the timing.
            var shape = shapes.FirstOrDefault(x => x.HashCode == shapeHashCode);
            if (shape is not { })
            {
                continue;
            }

            var eventInstances = timelineEvent.GetValuesForArray("STTimelineEventInstancesKey", objects);
            // Only the first instance is used. An event with no instances makes First throw.
            var firstInstance = (NSDictionary)eventInstances.First();
            shape.Timing.StartTime = firstInstance.GetDoubleForKey("STTimelineInstanceStartTimeKey");
            shape.Timing.Duration = firstInstance.GetDoubleForKey("STTimelineInstanceDurationKey");
            shape.Timing.TimelineInstanceId = firstInstance.GetIntForKey("STTimelineInstanceIDKey");
        }
    }
}
