/*
 * Turns shape appearance data into a tiled Avalonia brush that paints a solid, hatched or
 * cross-hatched fill. It also maps arrow direction values to vector geometries that are parsed
 * once. Both converters work one way only, and ConvertBack throws.
 */
using System;
using System.Globalization;
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Controls.Shapes;
using Avalonia.Data.Converters;
using Avalonia.Media;
using Avalonia.Platform;
using Pelberia.Client.Controls.Skia.ViewModels;
using Pelberia.Client.Controls.TextOverlay.Avalonia.Controls;
using Pelberia.Client.Controls.TextOverlay.ViewModels;
using Pelberia.Client.Skia.Layout;
using Pelberia.Client.Skia.Shapes.Enums;
using Pelberia.Editor.ViewModel.Dialogs.TextOverlays;
using SkiaSharp;

namespace Pelberia.Client.Controls.TextOverlay.Avalonia.Converters
{
    public class AppearanceDataToBrushConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Both Fill and FillStyle must be set. If either is null, or the value is not
            // appearance data, the method returns null.
            if (value is TextOverlayCanvasShapeAppearanceData { Fill: not null, FillStyle: not null } data)
            {
                // The tile background takes the fill color only for Solid. For every other style
                // it is transparent, so only the stroked lines show.
                IBrush background = new SolidColorBrush(data.FillStyle is FillStyle.Solid ? Color.FromArgb(data.Fill.Value.Alpha, data.Fill.Value.Red, data.Fill.Value.Green, data.Fill.Value.Blue) : Colors.Transparent);
                // The line along the tile's top edge is colored only for CrossHatched.
                IBrush line1Background = new SolidColorBrush((data.FillStyle is FillStyle.CrossHatched) ? Color.FromArgb(data.Fill.Value.Alpha, data.Fill.Value.Red, data.Fill.Value.Green, data.Fill.Value.Blue) : Colors.Transparent);
                // The line along the tile's left edge is colored for both Hatched and
                // CrossHatched. Hatched therefore gets one set of lines and CrossHatched gets two.
                IBrush line2Background = new SolidColorBrush((data.FillStyle is FillStyle.Hatched or FillStyle.CrossHatched) ? Color.FromArgb(data.Fill.Value.Alpha, data.Fill.Value.Red, data.Fill.Value.Green, data.Fill.Value.Blue) : Colors.Transparent);

                // The tile is drawn at 100 units with 20-unit strokes. The 0.05 scale below
                // shrinks this to a 5-unit tile with 1-unit lines.
                const int space = 100;
                const int stroke = 20;

                // The source and destination rects use the same absolute 100x100 area with no
                // stretch, so the canvas is tiled unchanged before the transform. The transform
                // then scales it and rotates it 45 degrees, which turns the edge lines into
                // diagonal hatching.
                var fillBrush = new VisualBrush
                {
                    DestinationRect = new RelativeRect(0, 0, space, space, RelativeUnit.Absolute),
                    SourceRect = new RelativeRect(0, 0, space, space, RelativeUnit.Absolute),
                    Stretch = Stretch.None,
                    TileMode = TileMode.Tile,
                    Transform = new TransformGroup
                    {
                        Children =
                        {
                            new ScaleTransform(0.05, 0.05),
                            new RotateTransform(45),
                        }
                    }
                };

                // Each line starts at the tile origin and runs along one edge, so tiling repeats
                // it once per tile.
                fillBrush.Visual = new Canvas
                {
                    Width = space,
                    Height = space,
                    Background = background,
                    Children =
                    {
                        new Line{ StrokeThickness = stroke, StartPoint = new Point(0, 0), EndPoint = new Point(0.1, space), Stroke = line2Background },
                        new Line{ StrokeThickness = stroke, StartPoint = new Point(0, 0), EndPoint = new Point(space, 0.1), Stroke = line1Background },
                    },
                };
                return fillBrush;
            }
            return null;
        }

        /// <summary>
        /// The brush cannot be mapped back to appearance data.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class ArrowDirectionToGeometryConverter : IValueConverter
    {
        /// <summary>
        /// The geometries are static and shared by every conversion, so no path is parsed again on
        /// each binding update.
        /// </summary>
        private static readonly StreamGeometry Right = StreamGeometry.Parse("M 0,0 M 15,10 V 6 l 9,6 -9,6 V 14 H 0 v -4 z m 9,14");
        private static readonly StreamGeometry Left = StreamGeometry.Parse("M 0,0 M 9,10 V 6 l -9,6 9,6 v -4 h 15 v -4 z m 15,14");
        private static readonly StreamGeometry Up = StreamGeometry.Parse("m 0,0 m 14,9 h 4 L 12,0 6,9 h 4 v 15 h 4 z m 10,15");
        private static readonly StreamGeometry Down = StreamGeometry.Parse("M 0,0 m 14,15 h 4 l -6,9 -6,-9 h 4 V 0 h 4 z M 24,24");
        private static readonly StreamGeometry LeftRight = StreamGeometry.Parse("M 0,0 M 15,10 V 6 l 9,6 -9,6 V 14 H 9 v 4 L 0,12 9,6 v 4 z m 9,14");
        private static readonly StreamGeometry UpDown = StreamGeometry.Parse("m 0,0 m 14,9 h 4 L 12,0 6,9 h 4 v 6 H 6 l 6,9 6,-9 h -4 z m 10,15");

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value, or any value that is not an ArrowDirection, yields null rather than an
            // exception.
            if (value is not ArrowDirection arrowType)
            {
                return null;
            }

            // Any enum value other than these six throws NotSupportedException.
            return arrowType switch
            {
                ArrowDirection.Right => Right,
                ArrowDirection.Left => Left,
                ArrowDirection.Up => Up,
                ArrowDirection.Down => Down,
                ArrowDirection.LeftRight => LeftRight,
                ArrowDirection.UpDown => UpDown,
                _ => throw new NotSupportedException($"Unsupported arrow type: {arrowType}")
            };
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
