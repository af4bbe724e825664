/*
 * Converts the older, unversioned overlay JSON into a TextOverlayModel. The text is first parsed
 * into legacy GraphicsElement objects, and Transform maps each one to a TextOverlayData, choosing
 * the new shape type by the element's class name. The CopyProps overloads then copy the
 * type-specific fields, and finally the fields every element shares, into a fresh configuration
 * object. Elements with no mapping are kept as they are in LegacyData, so nothing read from the
 * file is lost.
 */
using Newtonsoft.Json.Linq;
using SkiaSharp;
using Pelberia.Client.Controls.TextOverlay.Legacy.GraphicLayer;
using Pelberia.Client.Controls.TextOverlay.Legacy.Helpers;
using Pelberia.Client.Controls.TextOverlay.ViewModels;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Shapes.Interfaces;
using Pelberia.Client.Skia.Shapes.ViewModels;
using Serilog;
using ShapeType = Pelberia.Client.Skia.Primitives.ShapeType;

namespace Pelberia.Client.Controls.TextOverlay.Serialization.Persistence;

public class LegacyTextOverlayDeserializer : ITextOverlayDeserializerEx
{
    /// <summary>
    /// A null or empty version means the text carries no version marker, which is the case this
    /// deserializer claims.
    /// </summary>
    public bool CanHandle(string version) => string.IsNullOrEmpty(version);

    public TextOverlayModel Deserialize(string text)
    {
        // Blank or whitespace-only input yields an empty model rather than being handed to the
        // legacy parser.
        return string.IsNullOrWhiteSpace(text)
            ? new TextOverlayModel()
            : Parse(text);
    }

    private TextOverlayModel Parse(string text)
    {
        var model = new TextOverlayModel();
        var elements = LegacyDeserializer.ImportFromJsonString(text);

        // The Select lambda has side effects: unmapped elements are added to model.LegacyData as
        // it runs. ToList forces a single enumeration, so each element is transformed exactly once
        // and the output order follows the input.
        var textOverlayDatas = elements
            .Select(e =>
            {
                var x = Transform(e);
                if (x != null)
                {
                    // Bounds come straight from the legacy element's position and size. For
                    // example, X 10, Y 20, width 100 and height 50 give a rectangle whose left,
                    // top, right and bottom are 10, 20, 110 and 70.
                    x.Data.Bounds = SKRect.Create((float)e.ElementX, (float)e.ElementY, (float)e.ElementWidth, (float)e.ElementHeight);
                    x.AdditionalData = new Dictionary<string, JToken>();
                }
                else
                {
                    model.LegacyData.Add(e);
                }

                return x;
            })
            .Where(x => x != null)
            .ToList();
        model.TextOverlays = textOverlayDatas;

        // The canvas size is read from the first element only, and an empty element list leaves it
        // as Size.Empty.
        model.CanvasMaxPoint = elements.Count > 0 ? (Size)elements.First().CanvasMaxPoint : Size.Empty;

        return model;
    }

    private static TextOverlayData? Transform(GraphicsElement e)
    {
        // Matching uses the runtime type's simple name, not its full name. A subclass with a
        // different name therefore falls to the default branch and goes to LegacyData.
        switch (e.GetType().Name)
        {
            case nameof(Legacy.GraphicLayer.TextElement):
                return new TextOverlayData()
                {
                    Data = new KnownTextOverlayData()
                    {
                        Type = ShapeType.TextBox,
                        ShapeConfiguration = CopyProps((Legacy.GraphicLayer.TextElement)e, new EditableTextBoxShapeConfiguration())
                    }
                };

            case nameof(ImageElement):
                return new TextOverlayData()
                {
                    Data = new KnownTextOverlayData()
                    {
                        Type = ShapeType.Image,
                        ShapeConfiguration = CopyProps((ImageElement)e, new ImageShapeConfigurationViewModel())
                    }
                };

            case nameof(FreeHandElement):
                return new TextOverlayData()
                {
                    Data = new KnownTextOverlayData()
                    {
                        Type = ShapeType.FreeHand,
                        ShapeConfiguration = CopyProps((FreeHandElement)e, new FreeHandDrawShapeConfigurationViewModel())
                    }
                };

            case nameof(ArrowElement):
                return new TextOverlayData()
                {
                    Data = new KnownTextOverlayData()
                    {
                        Type = ShapeType.Arrow,
                        ShapeConfiguration = CopyProps((ArrowElement)e, new ArrowShapeConfiguration())
                    }
                };

            // The guarded Rectangle case must come before the plain ShapeElement case. With this
            // order, every ShapeElement that is not a rectangle becomes a circle.
            case nameof(ShapeElement) when e.GraphicsElementType == Legacy.GraphicLayer.ShapeType.Rectangle:
                return new TextOverlayData()
                {
                    Data = new KnownTextOverlayData()
                    {
                        Type = ShapeType.OutlinedRectangle,
                        ShapeConfiguration = CopyProps((ShapeElement)e, new DashedRectangleShapeConfiguration())
                    }
                };

            case nameof(ShapeElement):
                return new TextOverlayData()
                {
                    Data = new KnownTextOverlayData()
                    {
                        Type = ShapeType.Circle,
                        ShapeConfiguration = CopyProps((ShapeElement)e, new DashedCircleShapeConfiguration())
                    }
                };

            case nameof(LineElement):
                return new TextOverlayData()
                {
                    Data = new KnownTextOverlayData()
                    {
                        Type = ShapeType.Line,
                        ShapeConfiguration = CopyProps((LineElement)e, new LineShapeConfiguration())
                    }
                };

            default:
                Log.Error("Not implemented Text Overlay type mapping {Type}", e.GetType().Name);
                return null;
        }
    }

    private static IImageConfiguration CopyProps(ImageElement from, IImageConfiguration to)
    {
        to.ImagePath = from.ImageData.ImageDataFileName;

        // The cast picks the shared GraphicsElement overload. Without it, overload resolution
        // would choose this same method again and recurse.
        CopyProps(from, (ITextOverlayShapeConfiguration)to);

        return to;
    }

    private static IEditableTextBoxConfiguration CopyProps(Legacy.GraphicLayer.TextElement from, IEditableTextBoxConfiguration to)
    {
        to.WrapText = from.IsTextWrapped;

        // Each run-level style is reduced to the value that covers the most characters, as
        // computed by AverageValue.
        to.Color = AverageValue(from, x => x.RunFontColor).ToSKColor();
        // ElementText wins when it is non-null. Otherwise paragraphs are joined with newlines and
        // their runs are concatenated with no separator.
        to.Text = from.ElementText ?? string.Join("\n", from.ExtendedElementText.TextParagraphs.Select(y => string.Join("", y.ParagraphRuns.Select(x => x.RunText))));
        to.IsUnderline = AverageValue(from, x => x.IsRunFontUnderlined);
        to.IsBold =  AverageValue(from, x => x.IsRunFontBold);
        to.IsItalic = AverageValue(from, x => x.IsRunFontItalic);
        // Convert.ToUInt16 throws OverflowException for a value outside the range 0 to 65535.
        to.FontSize = Convert.ToUInt16(AverageValue(from, x => x.RunFontSize));
        to.FamilyName = from.ElementFontName;

        CopyProps(from, (ITextOverlayShapeConfiguration)to);

        return to;
    }

    /// <summary>
    /// Returns the value that covers the most characters, weighted by run text length, not a
    /// numeric average. Runs with empty text are ignored. For example, a bold run "Hello" (5) and a
    /// plain run "Hi" (2) give the groups true=5 and false=2, so the result is true. If no run has
    /// text, defaultValue is returned. On a tie, the value seen first wins, because GroupBy keeps
    /// first-occurrence order and OrderByDescending is stable.
    /// </summary>
    private static T? AverageValue<T>(Legacy.GraphicLayer.TextElement from, Func<ExtendedTextElementRun, T?> func, T? defaultValue = default)
    {
        var letters = from.ExtendedElementText.TextParagraphs
            .SelectMany(x => x.ParagraphRuns.Where(y => !string.IsNullOrEmpty(y.RunText)).Select(y => (Count: y.RunText.Length, Value: func.Invoke(y))));

        var mostDefinedProp = letters
            .GroupBy(x => x.Value, x => x.Count)
            .OrderByDescending(x => x.Sum())
            .FirstOrDefault();

        return mostDefinedProp != null
            ? mostDefinedProp.Key
            : defaultValue;
    }

    private static IFreeHandDrawConfiguration CopyProps(FreeHandElement from, IFreeHandDrawConfiguration to)
    {
        // A new path is built for each call. An empty point list leaves the path empty.
        to.Path = new SKPath();

        foreach(var point in from.PolylineShapePoints) 
        {
            // The first point starts the contour and each later point adds a segment. Points are
            // stored relative to the element, so ElementX and ElementY are added to make them
            // canvas coordinates.
            if (to.Path.PointCount == 0)
            {
                to.Path.MoveTo((float)(point.X + from.ElementX), (float)(point.Y + from.ElementY));
            }
            else
            {
                to.Path.LineTo((float)(point.X + from.ElementX), (float)(point.Y + from.ElementY));
            }
        }

        CopyProps(from, (ITextOverlayShapeConfiguration)to);

        return to;
    }

    private static IArrowShapeConfiguration CopyProps(ArrowElement from, IArrowShapeConfiguration to)
    {
        // Enum conversions here and in the shape and line overloads cast by numeric value. This
        // works only while the legacy and new enums keep matching underlying values.
        to.ArrowDirection = (Pelberia.Client.Skia.Shapes.Enums.ArrowDirection)from.ArrowElementType;

        CopyProps(from, (ITextOverlayShapeConfiguration)to);

        return to;
    }

    private static IOutlinedRectangleConfiguration CopyProps(ShapeElement from, IOutlinedRectangleConfiguration to)
    {
        to.DashType = (Pelberia.Client.Skia.Shapes.Abstraction.StrokeTypes)from.ElementStrokeType;

        CopyProps(from, (ITextOverlayShapeConfiguration)to);

        return to;
    }

    private static ICircleConfiguration CopyProps(ShapeElement from, ICircleConfiguration to)
    {
        to.DashType = (Pelberia.Client.Skia.Shapes.Abstraction.StrokeTypes)from.ElementStrokeType;

        CopyProps(from, (ITextOverlayShapeConfiguration)to);

        return to;
    }

    private static ITextOverlayLineShapeConfiguration CopyProps(LineElement from, ITextOverlayLineShapeConfiguration to)
    {
        to.LineElementType = (Pelberia.Client.Skia.Shapes.Abstraction.Line.LineElementTypes)from.LineElementType;
        to.BeginArrowShape = (Pelberia.Client.Skia.Shapes.Abstraction.Line.LineArrowTypes)from.BeginArrowType;
        to.EndArrowShape = (Pelberia.Client.Skia.Shapes.Abstraction.Line.LineArrowTypes)from.EndArrowType;

        CopyProps(from, (ITextOverlayShapeConfiguration)to);

        return to;
    }

    private static void CopyProps(GraphicsElement from, ITextOverlayShapeConfiguration to)
    {
        // Times are carried over by tick count.
        to.InTime = TimeSpan.FromTicks(from.InTime.Ticks);
        to.DurationTime = TimeSpan.FromTicks(from.DurationTime.Ticks);
        to.AutoPauseDuration = from.AutoPauseDuration;
        to.AutoPauseEnabled = from.AutoPauseEnabled;
        to.DismissAfterAutoPause = from.DismissAfterAutoPause;
        to.OrderId = from.OrderId;
        to.ElementHorizontalAlignment = (Pelberia.Client.Controls.TextOverlay.ViewModels.Enums.HorizontalAlignments)from.ElementHorizontalAlignment;
        to.ElementVerticalAlignment = (Pelberia.Client.Controls.TextOverlay.ViewModels.Enums.VerticalAlignments)from.ElementVerticalAlignment;
        to.DisplayForFullClip = from.DisplayForFullClip;

        // Each cast selects one of the overloads below. It throws InvalidCastException if the
        // configuration object does not implement that interface, so every configuration reaching
        // here must implement all three.
        CopyProps(from, (IShapeConfigurationWithBorder)to);
        CopyProps(from, (IShapeConfigurationWithFill)to);
        CopyProps(from, (IShapeConfigurationWithBorderThickness)to);
    }

    private static void CopyProps(GraphicsElement from, IShapeConfigurationWithFill to)
    {
        to.Fill = from.SelectedColor.ToSKColor();
    }

    private static void CopyProps(GraphicsElement from, IShapeConfigurationWithBorder to)
    {
        to.BorderColor = from.ElementStrokeColor.ToSKColor();
    }
    private static void CopyProps(GraphicsElement from, IShapeConfigurationWithBorderThickness to)
    {
        to.BorderThickness = (ushort)from.ElementStrokeThickness;
    }
}
