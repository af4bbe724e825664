/*
 * Renders text-overlay shapes into a series of PNG snapshots, one for each moment when the set of
 * visible shapes can change. Generate first collects those moments from each shape's timing
 * settings. Then, for each time in ascending order, it filters the shapes visible at that time and
 * builds a time-stamped path. It draws the shapes onto an offscreen Skia surface scaled from
 * canvas size to image size, writes the file, and returns each path paired with its time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Pelberia.Client.Controls.TextOverlay.ViewModels;
using Pelberia.Client.Skia.Shapes;
using Pelberia.Client.Skia.Shapes.Enums;
using Pelberia.Client.Skia.Shapes.Interfaces;
using SkiaSharp;

namespace Pelberia.Editor.ViewModel.Dialogs.TextOverlays
{
    public static class TextOverlayImageGenerator
    {
        public static IEnumerable<(string filename, TimeSpan time)> Generate(
            IEnumerable<IShape> shapes, 
            string name, 
            string folder,
            SKSize canvasSize,
            SKSize imageSize,
            TimeSpan contentDuration,
            SKColor backgroundColor)
        {
            // An empty list comes back, with no files written, when the duration is zero or
            // negative or when no shape yields a changepoint.
            var filePaths = new List<(string filename, TimeSpan time)>();
            if (contentDuration <= TimeSpan.Zero)
            {
                return filePaths;
            }
            // Times arrive sorted ascending, so the returned pairs are ordered by time and each
            // file captures the shapes visible at its own time.
            var timeSpans = GetChangepoints(shapes, contentDuration);
            foreach (var time in timeSpans)
            {
                var newShapes = GetVisibleShapesAt(shapes, time);
                var filename = GetFilename(time, name, folder);
                GenerateImages(newShapes, filename, canvasSize, imageSize, backgroundColor);
                filePaths.Add((filename, time));
            }

            return filePaths;
        }

        /// <summary>
        /// The HashSet merges shapes that share the same time, so only one image is made per
        /// distinct instant.
        /// </summary>
        private static IEnumerable<TimeSpan> GetChangepoints(IEnumerable<IShape> shapes, TimeSpan contentDuration)
        {
            var changepoints = new HashSet<TimeSpan>();

            foreach (var shape in shapes)
            {
                if (shape.Configuration is ITextOverlayShapeConfiguration config)
                {
                    switch (config.TimingMode)
                    {
                        case TimingMode.None:
                            break;
                        case TimingMode.DisplayForXSeconds:
                            changepoints.Add(Min(config.InTime, contentDuration));
                            // The second point is taken one tick after OutTime, and both points
                            // are clamped to contentDuration so no file lies past the content end.
                            // Example: InTime 2s, OutTime 5s and a duration of 4s yield
                            // changepoints 2s and 4s.
                            changepoints.Add(Min(config.OutTime.Add(TimeSpan.FromTicks(1)), contentDuration));
                            break;
                        case TimingMode.DisplayForFullClip:
                            // Full-clip shapes need only a changepoint at zero, because
                            // GetVisibilityAt reports them visible at every time.
                            changepoints.Add(TimeSpan.Zero);
                            break;
                        default:
                            // GetChangepoints materializes its list before any drawing, so an
                            // unknown mode aborts generation before the first file is written.
                            // GetVisibilityAt instead treats an unknown mode as invisible.
                            throw new NotSupportedException($"Unknown TimingMode value: {config.TimingMode}");
                    }
                }
            }

            return changepoints.OrderBy(x => x).ToList();
        }

        private static IEnumerable<IShape> GetVisibleShapesAt(IEnumerable<IShape> shapes, TimeSpan timeSpan)
        {
            return shapes
                .Where(shape => shape.Configuration is ITextOverlayShapeConfiguration)
                .Select(shape => (shape, configuration: (ITextOverlayShapeConfiguration)shape.Configuration))
                .Where(a => a.configuration.GetVisibilityAt(timeSpan))
                .Select(a => a.shape);
        }

        /// <summary>
        /// Shapes with TimingMode None contribute no changepoint and are never drawn.
        /// </summary>
        private static bool GetVisibilityAt(this ITextOverlayShapeConfiguration config, TimeSpan position)
        {
            return config.TimingMode switch
            {
                TimingMode.DisplayForFullClip => true,
                TimingMode.DisplayForXSeconds => config.ShouldBeVisibleAt(position),
                TimingMode.None => false,
                _ => false
            };
        }

        private static string GetFilename(TimeSpan timeSpan, string name, string folder)
        {
            // The format places the hours component, minutes, seconds and seven fraction digits
            // side by side. Example: 2s becomes name-0000020000000.png, so changepoints within a
            // single day get distinct names.
            var filename = name + "-" + timeSpan.ToString("hhmmssfffffff") + ".png";
            return Path.Combine(folder, filename);
        }

        private static void GenerateImages(
            IEnumerable<IShape> newShapes,
            string filename,
            SKSize canvasSize,
            SKSize imageSize,
            SKColor backgroundColor)
        {
            // Width and height are truncated to whole pixels.
            var imgInfo = new SKImageInfo((int) imageSize.Width, (int) imageSize.Height);
            using (var surface = SKSurface.Create(imgInfo))
            {
                var canvas = surface.Canvas;
                canvas.Clear(backgroundColor);
                // Shapes are laid out in canvas coordinates, and this scale maps them onto the
                // image. Example: a 1920x1080 canvas drawn into a 960x540 image is scaled by 0.5
                // on both axes.
                canvas.Scale(imageSize.Width / canvasSize.Width, imageSize.Height / canvasSize.Height);
                foreach (var shape in newShapes)
                {
                    shape.Draw(canvas, imgInfo, false);
                }
                // Saving happens inside the using block because the snapshot needs the surface to
                // still be alive.
                Save(surface, filename);
            }
        }

        private static void Save(SKSurface surface, string path)
        {
            // File.Create overwrites any existing file at the path.
            using (var image = surface.Snapshot())
            using (var data = image.Encode(SKEncodedImageFormat.Png, 80))
            using (var stream = File.Create(path))
            {
                data.SaveTo(stream);
            }
        }
        private static TimeSpan Min(TimeSpan left, TimeSpan right)
        {
            return left < right ? left : right;
        }
    }
}
