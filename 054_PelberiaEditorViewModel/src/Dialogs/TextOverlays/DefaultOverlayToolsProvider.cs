/*
 * Builds the default tool set for a text overlay canvas as a lazily produced sequence, shaped by
 * the given sport. The single extension method yields one OverlayLibraryItemViewModel per tool.
 * Each item is bound to the same canvas, takes its property set from canvas.GetPropertiesFor and
 * gets a MenuKind, a ShapeType, a display name, an IsInitial flag and starting appearance values.
 * The sport decides which extra tools appear and how some flags are set: basketball adds five play
 * lines and a sticker, and baseball or softball sets the angle tool's flag. Callers receive the
 * tools in yield order.
 */
using System;
using System.Collections.Generic;
using Pelberia.Client.Controls.TextOverlay.ViewModels;
using Pelberia.Client.Controls.TextOverlay.ViewModels.Enums;
using Pelberia.Client.Skia.Layout;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Shapes.Abstraction;
using Pelberia.Client.Skia.Shapes.Abstraction.Line;
using Pelberia.Client.Skia.Shapes.Enums;
using Pelberia.Controls.ViewModels;
using Pelberia.Data.Utils;
using Pelberia.Editor.Model.Extensions;
using LanvaLix.Sport;
using SkiaSharp;

namespace Pelberia.Editor.ViewModel.Dialogs.TextOverlays;

/// <summary>
/// Stateless holder for the extension method below; it keeps no fields, so every call builds its
/// items from the arguments alone.
/// </summary>
public static class DefaultOverlayToolsProvider
{
    /// <summary>
    /// Because this is an iterator, none of the body runs until the result is enumerated, and each
    /// new enumeration builds fresh view models and calls the canvas lookups again. For a
    /// non-basketball sport it yields 15 items; basketball adds 6 more, for 21.
    /// </summary>
    public static IEnumerable<OverlayLibraryItemViewModel> CreateDefaultOverlayTools(
        this TextOverlayCanvasViewModel canvas, Sport sport)
    {
        // A null sport or one with a null or empty Id produces an empty sequence, with not even
        // the text tool. Since this is iterator code, the check runs on the first MoveNext, not
        // when the method is called.
        if (sport is null || string.IsNullOrEmpty(sport.Id))
        {
            // Ends the sequence before any local is set up or any canvas method is called.
            yield break;
        }

        // Shared transparent fill for every line-style tool, which draws only a stroke.
        var transparentFill = SKColors.Transparent;
        // Parsed once per enumeration as opaque white in ARGB hex and reused as the stroke or
        // border colour by most tools below. The red arrow line, the area, the scribble, the text
        // and the spotlight set their own colours.
        var lineBorderColor = SKColor.Parse("#FFFFFFFF");

        // The text tool is yielded first for every valid sport. Its box is filled with black at
        // alpha 0x99 (153 of 255, about 60 percent), and its glyphs use the six-digit "#FFFFFF",
        // which parses as opaque white. The text is centred both ways and wraps without shrinking.
        yield return new OverlayLibraryItemViewModel(
            canvas: canvas,
            menuKind: MenuKind.Text,
            shapeType: ShapeType.Text,
            shapeProperties: canvas.GetPropertiesFor(ShapeType.Text)
        )
        {
            Name = "Text",
            IsInitial = true,
            AppearanceData = new TextOverlayCanvasShapeAppearanceData
            {
                Fill = SKColor.Parse("#99000000"),
                BorderColor = SKColors.Transparent,
                BorderThickness = 3,
                FillStyle = FillStyle.Solid,
                FamilyName = VariantsViewModel.DefaultFont,
                FontSize = 22,
                IsStroked = true,
                HorizontalAlignment = SKTextAlign.Center,
                VerticalAlignment = VerticalAlignment.Center,
                IsBold = false,
                IsItalic = false,
                IsUnderline = false,
                WrapText = true,
                AutoShrinkText = false,
                Color = SKColor.Parse("#FFFFFF"),
            },
        };

        // The basketball play lines are yielded before the generic line tools so that they head
        // the line group in the library. They differ only in end caps and dash pattern: cut and
        // pass lines share an end arrow but are solid versus dashed, and the dribble line uses the
        // dribbling (wave) path.
        if (sport.IsBasketball())
        {
            // Cut line: a curved (IsStraight false) NormalLine with an arrow only at the end.
            yield return new OverlayLibraryItemViewModel(
                canvas: canvas,
                menuKind: MenuKind.LineType,
                shapeType: ShapeType.Line,
                shapeProperties: canvas.GetPropertiesFor(ShapeType.Line))
            {
                Name = "Cut line",
                IsInitial = true,
                AppearanceData = new TextOverlayCanvasShapeAppearanceData()
                {
                    Fill = transparentFill,
                    BorderColor = lineBorderColor,
                    BorderThickness = 3,
                    BeginArrowShape = LineArrowTypes.None,
                    EndArrowShape = LineArrowTypes.Arrow,
                    LineElementType = LineElementTypes.NormalLine,
                    IsStraight = false
                }
            };

            // Screen line: like the cut line, but its end cap is LineArrowTypes.Line rather than
            // an arrow.
            yield return new OverlayLibraryItemViewModel(
                canvas: canvas,
                menuKind: MenuKind.LineType,
                shapeType: ShapeType.Line,
                shapeProperties: canvas.GetPropertiesFor(ShapeType.Line))
            {
                Name = "Screen line",
                IsInitial = true,
                AppearanceData = new TextOverlayCanvasShapeAppearanceData()
                {
                    Fill = transparentFill,
                    BorderColor = lineBorderColor,
                    BorderThickness = 3,
                    BeginArrowShape = LineArrowTypes.None,
                    EndArrowShape = LineArrowTypes.Line,
                    LineElementType = LineElementTypes.NormalLine,
                    IsStraight = false
                }
            };

            // Dribble line: same caps as the cut line, but its LineElementTypes.DribblingLines
            // element type sets the path style.
            yield return new OverlayLibraryItemViewModel(
                canvas: canvas,
                menuKind: MenuKind.LineType,
                shapeType: ShapeType.Line,
                shapeProperties: canvas.GetPropertiesFor(ShapeType.Line))
            {
                Name = "Dribble line",
                IsInitial = true,
                AppearanceData = new TextOverlayCanvasShapeAppearanceData()
                {
                    Fill = transparentFill,
                    BorderColor = lineBorderColor,
                    BorderThickness = 3,
                    BeginArrowShape = LineArrowTypes.None,
                    EndArrowShape = LineArrowTypes.Arrow,
                    LineElementType = LineElementTypes.DribblingLines,
                    IsStraight = false
                }
            };

            // Pass line: its PassingLine element type is shared with the generic "Dashed line"
            // below, so the two differ only in their end arrow.
            yield return new OverlayLibraryItemViewModel(
                canvas: canvas,
                menuKind: MenuKind.LineType,
                shapeType: ShapeType.Line,
                shapeProperties: canvas.GetPropertiesFor(ShapeType.Line))
            {
                Name = "Pass line",
                IsInitial = true,
                AppearanceData = new TextOverlayCanvasShapeAppearanceData()
                {
                    Fill = transparentFill,
                    BorderColor = lineBorderColor,
                    BorderThickness = 3,
                    BeginArrowShape = LineArrowTypes.None,
                    EndArrowShape = LineArrowTypes.Arrow,
                    LineElementType = LineElementTypes.PassingLine,
                    IsStraight = false
                }
            };

            // Handoff line: a NormalLine with arrows at both ends, so it matches the generic
            // "Double-arrow line" in appearance except for the IsInitial flag each one carries.
            yield return new OverlayLibraryItemViewModel(
                canvas: canvas,
                menuKind: MenuKind.LineType,
                shapeType: ShapeType.Line,
                shapeProperties: canvas.GetPropertiesFor(ShapeType.Line))
            {
                Name = "Handoff line",
                IsInitial = true,
                AppearanceData = new TextOverlayCanvasShapeAppearanceData()
                {
                    Fill = transparentFill,
                    BorderColor = lineBorderColor,
                    BorderThickness = 3,
                    BeginArrowShape = LineArrowTypes.Arrow,
                    EndArrowShape = LineArrowTypes.Arrow,
                    LineElementType = LineElementTypes.NormalLine,
                    IsStraight = false
                }
            };
        }

        // Red arrow line, thicker at 10 than the 3 used by the other lines. Its IsInitial flag is
        // the inverse of the basketball check, so basketball, which has its own arrowed play lines
        // above, gets it as false.
        yield return new OverlayLibraryItemViewModel(
            canvas: canvas,
            menuKind: MenuKind.LineType,
            shapeType: ShapeType.Line,
            shapeProperties: canvas.GetPropertiesFor(ShapeType.Line))
        {
            Name = "Arrow line",
            IsInitial = !sport.IsBasketball(),
            AppearanceData = new TextOverlayCanvasShapeAppearanceData()
            {
                Fill = transparentFill,
                BorderColor = SKColor.Parse("#FFD32F2F"),
                BorderThickness = 10,
                BeginArrowShape = LineArrowTypes.None,
                EndArrowShape = LineArrowTypes.Arrow,
                LineElementType = LineElementTypes.NormalLine,
                IsStraight = false
            }
        };

        // Plain line with no caps and IsInitial true for every sport. For a sport where the
        // basketball, baseball and softball checks all fail, 8 of the 15 items are initial: Text,
        // Arrow line, Line, Circle, Rectangle, Area, Spotlight and Image.
        yield return new OverlayLibraryItemViewModel(
            canvas: canvas,
            menuKind: MenuKind.LineType,
            shapeType: ShapeType.Line,
            shapeProperties: canvas.GetPropertiesFor(ShapeType.Line))
        {
            Name = "Line",
            IsInitial = true,
            AppearanceData = new TextOverlayCanvasShapeAppearanceData()
            {
                Fill = transparentFill,
                BorderColor = lineBorderColor,
                BorderThickness = 3,
                BeginArrowShape = LineArrowTypes.None,
                EndArrowShape = LineArrowTypes.None,
                LineElementType = LineElementTypes.NormalLine,
                IsStraight = false
            }
        };

        // The dash comes from LineElementTypes.PassingLine, not from a stroke setting, which is
        // why it looks like the basketball pass line without the arrow.
        yield return new OverlayLibraryItemViewModel(
            canvas: canvas,
            menuKind: MenuKind.LineType,
            shapeType: ShapeType.Line,
            shapeProperties: canvas.GetPropertiesFor(ShapeType.Line))
        {
            Name = "Dashed line",
            IsInitial = false,
            AppearanceData = new TextOverlayCanvasShapeAppearanceData()
            {
                Fill = transparentFill,
                BorderColor = lineBorderColor,
                BorderThickness = 3,
                BeginArrowShape = LineArrowTypes.None,
                EndArrowShape = LineArrowTypes.None,
                LineElementType = LineElementTypes.PassingLine,
                IsStraight = false
            }
        };

        // Dotted style comes from LineElementTypes.ShootingLine; like the other variants in this
        // group it starts with IsInitial false.
        yield return new OverlayLibraryItemViewModel(
            canvas: canvas,
            menuKind: MenuKind.LineType,
            shapeType: ShapeType.Line,
            shapeProperties: canvas.GetPropertiesFor(ShapeType.Line))
        {
            Name = "Dotted line",
            IsInitial = false,
            AppearanceData = new TextOverlayCanvasShapeAppearanceData()
            {
                Fill = transparentFill,
                BorderColor = lineBorderColor,
                BorderThickness = 3,
                BeginArrowShape = LineArrowTypes.None,
                EndArrowShape = LineArrowTypes.None,
                LineElementType = LineElementTypes.ShootingLine,
                IsStraight = false
            }
        };

        // Identical appearance to the basketball handoff line, but kept with IsInitial false for
        // all sports.
        yield return new OverlayLibraryItemViewModel(
            canvas: canvas,
            menuKind: MenuKind.LineType,
            shapeType: ShapeType.Line,
            shapeProperties: canvas.GetPropertiesFor(ShapeType.Line))
        {
            Name = "Double-arrow line",
            IsInitial = false,
            AppearanceData = new TextOverlayCanvasShapeAppearanceData()
            {
                Fill = transparentFill,
                BorderColor = lineBorderColor,
                BorderThickness = 3,
                BeginArrowShape = LineArrowTypes.Arrow,
                EndArrowShape = LineArrowTypes.Arrow,
                LineElementType = LineElementTypes.NormalLine,
                IsStraight = false
            }
        };

        // Both ends use LineArrowTypes.Line caps, the same cap the screen line uses at its end.
        yield return new OverlayLibraryItemViewModel(
            canvas: canvas,
            menuKind: MenuKind.LineType,
            shapeType: ShapeType.Line,
            shapeProperties: canvas.GetPropertiesFor(ShapeType.Line))
        {
            Name = "Double-tally line",
            IsInitial = false,
            AppearanceData = new TextOverlayCanvasShapeAppearanceData()
            {
                Fill = transparentFill,
                BorderColor = lineBorderColor,
                BorderThickness = 3,
                BeginArrowShape = LineArrowTypes.Line,
                EndArrowShape = LineArrowTypes.Line,
                LineElementType = LineElementTypes.NormalLine,
                IsStraight = false
            }
        };

        // Circle and rectangle share one look: white at alpha 0x33 (51 of 255, about 20 percent)
        // inside a solid 3-pixel white border.
        yield return new OverlayLibraryItemViewModel(
            canvas: canvas,
            menuKind: MenuKind.Circle,
            shapeType: ShapeType.Circle,
            shapeProperties: canvas.GetPropertiesFor(ShapeType.Circle))
        {
            Name = "Circle",
            IsInitial = true,
            AppearanceData = new TextOverlayCanvasShapeAppearanceData()
            {
                Fill = SKColor.Parse("#33FFFFFF"),
                BorderColor = lineBorderColor,
                BorderThickness = 3,
                DashType = StrokeTypes.Solid,
                FillStyle = FillStyle.Solid
            }
        };

        // Takes its property set from the Rectangle entry, matching its shape type.
        yield return new OverlayLibraryItemViewModel(
            canvas: canvas,
            menuKind: MenuKind.Rectangle,
            shapeType: ShapeType.Rectangle,
            shapeProperties: canvas.GetPropertiesFor(ShapeType.Rectangle))
        {
            Name = "Rectangle",
            IsInitial = true,
            AppearanceData = new TextOverlayCanvasShapeAppearanceData()
            {
                Fill = SKColor.Parse("#33FFFFFF"),
                BorderColor = lineBorderColor,
                BorderThickness = 3,
                DashType = StrokeTypes.Solid,
                FillStyle = FillStyle.Solid
            }
        };

        // The shape type is Area, but the property set is looked up under ShapeType.Rectangle, so
        // this tool receives the rectangle's properties. Fill and border use the same opaque
        // colour, with a Lines dash and a Shadow fill style.
        yield return new OverlayLibraryItemViewModel(
            canvas: canvas,
            menuKind: MenuKind.Area,
            shapeType: ShapeType.Area,
            shapeProperties: canvas.GetPropertiesFor(ShapeType.Rectangle))
        {
            Name = "Area",
            IsInitial = true,
            AppearanceData = new TextOverlayCanvasShapeAppearanceData()
            {
                Fill = SKColor.Parse("#FFD32F2F"),
                BorderColor = SKColor.Parse("#FFD32F2F"),
                BorderThickness = 3,
                DashType = StrokeTypes.Lines,
                FillStyle = FillStyle.Shadow
            }
        };

        // The only line-like tool with IsStraight true and thickness 2. IsInitial is true only
        // when the sport passes the baseball or softball check.
        yield return new OverlayLibraryItemViewModel(
            canvas: canvas,
            menuKind: MenuKind.Angle,
            shapeType: ShapeType.Angle,
            shapeProperties: canvas.GetPropertiesFor(ShapeType.Angle))
        {
            Name = "Angle",
            IsInitial = sport.IsBaseball() || sport.IsSoftball(),
            AppearanceData = new TextOverlayCanvasShapeAppearanceData()
            {
                Fill = transparentFill,
                BorderColor = lineBorderColor,
                BorderThickness = 2,
                BeginArrowShape = LineArrowTypes.None,
                EndArrowShape = LineArrowTypes.None,
                LineElementType = LineElementTypes.NormalLine,
                IsStraight = true,
            }
        };

        // A shape of its own type, distinct from the arrowed line tools, with its direction
        // starting at ArrowDirection.Up. It starts with IsInitial false.
        yield return new OverlayLibraryItemViewModel(
            canvas: canvas,
            menuKind: MenuKind.Arrow,
            shapeType: ShapeType.Arrow,
            shapeProperties: canvas.GetPropertiesFor(ShapeType.Arrow))
        {
            Name = "Arrow",
            IsInitial = false,
            AppearanceData = new TextOverlayCanvasShapeAppearanceData()
            {
                Fill = transparentFill,
                BorderColor = lineBorderColor,
                BorderThickness = 3,
                FillStyle = FillStyle.Solid,
                ArrowDirection = ArrowDirection.Up,
            }
        };

        // The spotlight has no border (thickness 0, transparent colour) and a solid white fill,
        // with its form set to SpotlightTypes.Circle.
        yield return new OverlayLibraryItemViewModel(
            canvas: canvas,
            menuKind: MenuKind.Spotlight,
            shapeType: ShapeType.Spotlight,
            shapeProperties: canvas.GetPropertiesFor(ShapeType.Spotlight))
        {
            Name = "Spotlight",
            IsInitial = true,
            AppearanceData = new TextOverlayCanvasShapeAppearanceData
            {
                Fill = SKColors.White,
                BorderColor = SKColors.Transparent,
                BorderThickness = 0,
                FillStyle = FillStyle.Solid,
                SpotlightType = SpotlightTypes.Circle
            }
        };

        // Unlike the shape tools, the image tool also receives an OnSelectedAction from the canvas
        // for ShapeType.Image, so its selection behaviour comes from the canvas rather than from
        // this file.
        yield return new OverlayLibraryItemViewModel(
            canvas: canvas,
            menuKind: MenuKind.Image,
            shapeType: ShapeType.Image,
            shapeProperties: canvas.GetPropertiesFor(ShapeType.Image))
        {
            Name = "Image",
            IsInitial = true,
            AppearanceData = new TextOverlayCanvasShapeAppearanceData()
            {
                Fill = SKColors.Transparent,
                BorderColor = lineBorderColor,
                BorderThickness = 3,
                FillStyle = FillStyle.Solid
            },
            OnSelectedAction = canvas.GetOnSelectedActionForShapeType(ShapeType.Image)
        };

        // This second basketball check places the sticker after Image and before Scribble instead
        // of with the play lines at the top.
        if (sport.IsBasketball())
        {
            // The only tool with HasFlyout true and CanUndock false. Its CustomCommand is set
            // through TapObject after the object initializer has finished, so
            // GetCustomCommandForShapeType receives the fully configured tool, including its name
            // and flags, as its argument.
            yield return new OverlayLibraryItemViewModel(
                    canvas: canvas,
                    menuKind: MenuKind.Sticker,
                    shapeType: ShapeType.Sticker,
                    shapeProperties: canvas.GetPropertiesFor(ShapeType.Sticker))
                {
                    Name = "Sticker",
                    IsInitial = true,
                    AppearanceData = new TextOverlayCanvasShapeAppearanceData()
                    {
                        Fill = SKColors.Transparent,
                        BorderColor = lineBorderColor,
                        BorderThickness = 0,
                        FillStyle = FillStyle.Solid
                    },
                    HasFlyout = true,
                    CanUndock = false
                }
                .TapObject(tool => tool.CustomCommand = canvas.GetCustomCommandForShapeType(tool));
        }

        // The scribble is yielded last for every valid sport. It uses its own opaque colour at
        // thickness 6 and starts with IsInitial false.
        yield return new OverlayLibraryItemViewModel(
            canvas: canvas,
            menuKind: MenuKind.Scribble,
            shapeType: ShapeType.Scribble,
            shapeProperties: canvas.GetPropertiesFor(ShapeType.Scribble))
        {
            Name = "Scribble",
            IsInitial = false,
            AppearanceData = new TextOverlayCanvasShapeAppearanceData()
            {
                Fill = SKColors.Transparent,
                BorderColor = SKColor.Parse("#FFFFC107"),
                BorderThickness = 6,
                FillStyle = FillStyle.Solid
            }
        };
    }
}
