using System.Runtime.CompilerServices;
using Claunia.PropertyList;
using SkiaSharp;

namespace Pelberia.Client.Import.TelteVel;

/// <summary>
/// Parses one keyed shape dictionary from an SC drawing into the app's shape model
/// </summary>
internal static class ShapeImporter
{
    /// <summary>
    /// Reads one shape dictionary from the drawing and maps it onto the app shape model by its class name
    /// </summary>
    /// <param name="nsDictionary">The dictionary referenced from the drawing objects array</param>
    /// <param name="objects">The drawing object table</param>
    /// <returns>
    /// A tuple where <c>CanBeParsed</c> is true for a supported shape and false for an unknown class name,
    /// paired with the shape populated with its bounds, stroke and class specific data
    /// </returns>
    internal static (bool CanBeParsed, SCOverlayShape Shape) ParseShape(NSDictionary nsDictionary, NSArray objects)
    {
        // Unknown class names still produce a base shape with bounds, so callers must filter on
        // CanBeParsed.
        var canBeParsed = true;
        var className = nsDictionary.GetClassName(objects);

        SCOverlayShape shape;
        switch (className)
        {
            case "STStrokedLine":
                var lineShape = new SCLineShape();
                var lineBeginningType = nsDictionary.GetChildDictionary("STLineOriginLineEndingCodingKey", objects);
                lineShape.LineBeginningType = ParseLineEnding(lineBeginningType, objects);
                var lineEndingType = nsDictionary.GetChildDictionary("STLineDestinationLineEndingCodingKey", objects);
                lineShape.LineEndingType = ParseLineEnding(lineEndingType, objects);
                var lineStrokeData = nsDictionary.GetChildDictionary("STStrokedObjectCodingKey", objects);
                lineShape.Stroke = ParseStrokeData(lineStrokeData, objects);
                var originPoint = nsDictionary.GetChildDictionary("STLineOriginPointCodingKey", objects);
                lineShape.OriginPoint = originPoint.GetPointFromDictionary();
                var destinationPoint = nsDictionary.GetChildDictionary("STLineDestinationPointCodingKey", objects);
                lineShape.DestinationPoint = destinationPoint.GetPointFromDictionary();
                shape = lineShape;
                break;
            case "STShapedDrawingObject":
                // ShapeType is cast straight from the stored integer, so values outside the enum
                // pass through unchecked.
                var shapedObject = new SCShapedObject
                {
                    ShapeType = (SCShapedObjectType)nsDictionary.GetIntForKey("STShapedObjectShapeCodingKey"),
                    Fill = ParseFillData(nsDictionary.GetChildDictionary("STShapedObjectFillCodingKey", objects), objects),
                    CornerRadius = nsDictionary.GetDoubleForKey("STShapedObjectCornerRadiusCodingKey"),
                };
                var shapedStrokeData = nsDictionary.GetChildDictionary("STStrokedObjectCodingKey", objects);
                shapedObject.Stroke = ParseStrokeData(shapedStrokeData, objects);
                shape = shapedObject;
                break;
            case "STTextBox":
                var textBox = new SCTextBox();
                var textObject = nsDictionary.GetChildDictionary("STTextBoxTextObjectCodingKey", objects);
                textBox.TextSize = textObject.GetDoubleForKey("STTextObjectTextFontSizeCodingKey");
                textBox.TextAlignment = (SCTextAlignment)textObject.GetIntForKey("STTextObjectTextAlignmentCodingKey");
                // Text and font name are table references that are resolved directly, so a missing
                // entry throws NullReferenceException.
                textBox.Text = (objects[textObject.GetPlistIndexForKey("STTextObjectTextCodingKey")] as NSString)!.Content;
                textBox.FontFamily = (objects[textObject.GetPlistIndexForKey("STTextObjectTextFontNameCodingKey")] as NSString)!.Content;
                var textColorDictionary = textObject.GetChildDictionary("STTextObjectTextColorCodingKey", objects);
                textBox.TextColor = textColorDictionary.GetColorFromDictionary();
                shape = textBox;
                break;
            case "STSpline":
                var splineObject = new SCSplineObject
                {
                    ScaleFactorX = nsDictionary.GetDoubleForKey("STSplineScaleFactorXCodingKey"),
                    ScaleFactorY = nsDictionary.GetDoubleForKey("STSplineScaleFactorYCodingKey"),
                    SplineSmoothness = nsDictionary.GetBoolForKey("STSplineSmoothnessCodingKey"),
                };
                var splineLineBeginningType = nsDictionary.GetChildDictionary("STLineOriginLineEndingCodingKey", objects);
                var splineLineEndingType = nsDictionary.GetChildDictionary("STLineDestinationLineEndingCodingKey", objects);
                splineObject.LineBeginningType = ParseLineEnding(splineLineBeginningType, objects);
                splineObject.LineEndingType = ParseLineEnding(splineLineEndingType, objects);
                var splinePoints = nsDictionary.GetChildDictionary("STSplinePointsCodingKey", objects);
                // The point list is an archived array of references. Each one is resolved through
                // the object table into a point dictionary.
                var splinePointsArray = (splinePoints.ObjectForKey("NS.objects") as NSArray)!;
                splineObject.Points = splinePointsArray
                    .Select(x => (objects[(int)((UID)x).ToUInt64()] as NSDictionary)!.GetPointFromDictionary())
                    .ToList();
                var splineStrokeData = nsDictionary.GetChildDictionary("STStrokedObjectCodingKey", objects);
                splineObject.Stroke = ParseStrokeData(splineStrokeData, objects);
                var splineOriginPoint = nsDictionary.GetChildDictionary("STLineOriginPointCodingKey", objects);
                splineObject.OriginPoint = splineOriginPoint.GetPointFromDictionary();
                var splineDestinationPoint = nsDictionary.GetChildDictionary("STLineDestinationPointCodingKey", objects);
                splineObject.DestinationPoint = splineDestinationPoint.GetPointFromDictionary();
                shape = splineObject;
                break;
            default:
                shape = new SCOverlayShape();
                canBeParsed = false;
                break;
        }

        // Origins keep their stored signs, so a stored (-5, 10) stays (-5, 10). Width and
        // height keep their signs.
        var frameX = nsDictionary.GetDoubleForKey("STObjectFrameOriginXCodingKey");
        var frameY = nsDictionary.GetDoubleForKey("STObjectFrameOriginYCodingKey");
        var frameWidth = nsDictionary.GetDoubleForKey("STObjectFrameSizeWidthCodingKey");
        var frameHeight = nsDictionary.GetDoubleForKey("STObjectFrameSizeHeightCodingKey");
        shape.Bounds = SKRect.Create(
            (float)frameX,
            (float)frameY,
            (float)frameWidth,
            (float)frameHeight
        );
        shape.ZOrder = nsDictionary.GetIntForKey("STObjectZetOrderCodingKey");
        // HashCode is the key DrawingImporter uses to attach timeline events to this shape.
        shape.HashCode = nsDictionary.GetIntForKey("STObjectHashCodingKey");

        return (canBeParsed, shape);
    }

    /// <summary>
    /// Parses the keyed fill dictionary, including the nested image dictionary when the fill is image based
    /// </summary>
    /// <param name="fillData">The fill dictionary resolved from STShapedObjectFillCodingKey</param>
    /// <param name="objects">The drawing object table</param>
    /// <returns>The parsed fill with its type, color and any embedded image</returns>
    private static OverlayShapeFill ParseFillData(NSDictionary fillData, NSArray objects)
    {
        var fill = new OverlayShapeFill
        {
            FillType = (SCFillType)fillData.GetIntForKey("STFillTypeCodingKey"),
            ImageFillType = (SCImageFillType)fillData.GetIntForKey("STFillImageFillTypeCodingKey"),
            Image = ParseImageData(fillData.GetChildDictionary("STFillImageCodingKey", objects), objects),
            GradientAngle = fillData.GetDoubleForKey("STFillGradientAngleCodingKey"),
        };
        var colorDictionary = fillData.GetChildDictionary("STFillColorCodingKey", objects);
        fill.Color = colorDictionary.GetColorFromDictionary();
        var gradientEndColorDictionary = fillData.GetChildDictionary("STFillGradientEndColorCodingKey", objects);
        // The gradient end color is optional and stays null when absent. The main fill color is
        // read without a null check.
        fill.GradientEndColor = gradientEndColorDictionary?.GetColorFromDictionary();
        return fill;
    }

    /// <summary>
    /// Parses the keyed image dictionary, resolving the embedded PNG bytes
    /// </summary>
    /// <param name="imageData">The image dictionary resolved from STFillImageCodingKey, or null when not image based</param>
    /// <param name="objects">The drawing object table</param>
    /// <returns>The embedded image bytes, or null when the fill is not image based</returns>
    private static SCImageData? ParseImageData(NSDictionary? imageData, NSArray objects)
    {
        if (imageData == null)
        {
            return null;
        }

        var nsImageDataDictionary = (objects[imageData.GetPlistIndexForKey("STImagePNGCodingKey")] as NSData)!;
        return new SCImageData
        {
            Bytes = nsImageDataDictionary.Bytes,
            Length = nsImageDataDictionary.Length,
        };
    }

    /// <summary>
    /// Maps a line ending class name to the line ending enum
    /// </summary>
    /// <param name="lineEndingType">The line ending dictionary, null for no ending</param>
    /// <param name="objects">The drawing object table</param>
    /// <returns>The corresponding line ending, or LineEnding.None when the dictionary is null</returns>
    /// <exception cref="ArgumentException">Thrown when the class name is not a recognized line ending</exception>
    private static LineEnding ParseLineEnding(NSDictionary? lineEndingType, NSArray objects)
    {
        if (lineEndingType == null)
        {
            return LineEnding.None;
        }

        // An unknown ending id throws ArgumentException. That aborts the whole drawing, not just
        // this shape.
        var lineEndingClassName = (objects[lineEndingType.GetPlistIndexForKey("STLineEndingIdCodingKey")] as NSString)!;
        switch (lineEndingClassName.Content)
        {
            case "Simple Arrow":
                return LineEnding.SimpleArrow;
            case "Filled Arrow":
                return LineEnding.FilledArrow;
            case "Romb":
                return LineEnding.Romb;
            case "Club":
                return LineEnding.Club;
            case "Termination":
                return LineEnding.Termination;
        }

        throw new ArgumentException($"{lineEndingClassName.Content} is not a recognized line ending type");
    }

    /// <summary>
    /// Parses the keyed stroke dictionary, including its nested color dictionary, mapping numeric line style to the stroke type
    /// </summary>
    /// <param name="strokeData">The stroke dictionary resolved from STStrokedObjectCodingKey</param>
    /// <param name="objects">The drawing object table</param>
    /// <returns>The parsed stroke with its color, width, hidden state and line style</returns>
    private static OverlayShapeStroke ParseStrokeData(NSDictionary strokeData, NSArray objects)
    {
        var stroke = new OverlayShapeStroke();

        var strokeColorDictionary = (objects[strokeData.GetPlistIndexForKey("STStrokeSTColorCodingKey")] as NSDictionary)!;
        stroke.Color = strokeColorDictionary.GetColorFromDictionary();
        stroke.Width = strokeData.GetDoubleForKey("STStrokeWidthCodingKey");
        stroke.Hidden = strokeData.GetBoolForKey("STStrokeHiddenCodingKey");
        // The pattern integer is cast straight to StrokeType, with no range check.
        stroke.Type = (StrokeType)strokeData.GetIntForKey("STStrokePatternTypeCodingKey");

        return stroke;
    }
}
