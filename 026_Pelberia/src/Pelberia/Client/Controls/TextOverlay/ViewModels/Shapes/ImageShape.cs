/*
 * Rotatable rectangle that shows an image file cropped to fill its bounds. The bitmap is decoded
 * upright from the runtime path when one is set, otherwise from the image path. It is rebuilt when
 * either path changes or when the configuration object is replaced, and the old bitmap is disposed
 * first. Drawing takes the centred part of the bitmap whose aspect ratio matches Bounds and scales
 * it into Bounds with bilinear sampling.
 */
using Pelberia.Client.Skia.Helpers;
using Pelberia.Client.Skia.Layout;
using Pelberia.Client.Skia.Shapes;
using Pelberia.Client.Skia.Shapes.Interfaces;
using Pelberia.Client.Skia.Utilities;
using SkiaSharp;
using System;
using System.ComponentModel;
using System.IO;

namespace Pelberia.Client.Controls.TextOverlay.ViewModels.Shapes
{
   public class ImageShape : RotatableRectangleShape<IImageConfiguration>
   {
      /// <summary>
      /// Null when no file exists at the chosen path; GetBitmapSize then reports an empty size and
      /// nothing is drawn.
      /// </summary>
      private SKBitmap? _bitmap;

      public ImageShape(IImageConfiguration config, Guid id, SKRect? bounds = null) : base(config, id)
      {
         Bounds = bounds ?? Bounds;
         RegenerateBitmap();

         // This subscription is moved in OnConfigurationChanged when the configuration object is
         // replaced.
         Configuration.PropertyChanged += Configuration_PropertyChanged;
      }

      public SKSize GetBitmapSize()
      {
         if (_bitmap == null)
         {
            return SKSize.Empty;
         }

         return new SKSize(_bitmap.Width, _bitmap.Height);
      }

      protected override void OnConfigurationChanged(IImageConfiguration? oldConfiguration, IImageConfiguration? newConfiguration)
      {
         base.OnConfigurationChanged(oldConfiguration, newConfiguration);

         // Unbind
         if (oldConfiguration != null)
         {
            // Unsubscribing stops the old configuration's path changes from rebuilding this
            // shape's bitmap.
            oldConfiguration.PropertyChanged -= Configuration_PropertyChanged;
         }

         // Bind
         if (newConfiguration != null)
         {
            newConfiguration.PropertyChanged += Configuration_PropertyChanged;
            // The bitmap is rebuilt only for a non-null configuration; with null, the previous
            // bitmap stays.
            RegenerateBitmap();
         }
      }

      private void Configuration_PropertyChanged(object? sender, PropertyChangedEventArgs e)
      {
         if (e.PropertyName is nameof(Configuration.ImagePath)
            or nameof(Configuration.ImageRuntimePath))
         {
            RegenerateBitmap();
         }
      }

      private void RegenerateBitmap()
      {
         // Disposing first means a missing file leaves no stale image behind.
         _bitmap?.Dispose();
         _bitmap = null;

         var pathToDecode = GetPathToDecode(Configuration);

         if (File.Exists(pathToDecode))
         {
            _bitmap = ImageOrientationHelper.DecodeUpright(File.ReadAllBytes(pathToDecode));
         }
      }

      /// <summary>
      /// Path to read the image from: the runtime path when set, otherwise <see cref="IImageConfiguration.ImagePath"/>.
      /// </summary>
      private static string GetPathToDecode(IImageConfiguration configuration)
      {
         return string.IsNullOrWhiteSpace(configuration.ImageRuntimePath)
            ? configuration.ImagePath
            : configuration.ImageRuntimePath;
      }

      protected override void DrawFillSecondLayer(SKCanvas canvas)
      {
         base.DrawFillSecondLayer(canvas);
         if (_bitmap != null)
         {
            var boundsAspect = (float)Bounds.Width / Bounds.Height;
            var imageAspect = (float)_bitmap.Width / _bitmap.Height;

            var sourceRatio = new SKSize(_bitmap.Width, _bitmap.Height);
            SKPoint sourcePoint;
            var sourceRect = Bounds;

            // A 400×200 bitmap (aspect 2) in 100×100 bounds keeps height 200, narrows the width to
            // 200, and offsets x by (400 − 200)/2 = 100, giving the centre square.
            if (imageAspect > boundsAspect)
            {
               sourceRatio.Width = sourceRatio.Height * boundsAspect;
               sourcePoint = new SKPoint((_bitmap.Width - sourceRatio.Width) * 0.5f, 0);
            }
            else
            {
               // The reverse case: a 200×400 bitmap in 100×100 bounds keeps width 200, sets height
               // to 200 and offsets y by 100.
               sourceRatio.Height = sourceRatio.Width / boundsAspect;
               sourcePoint = new SKPoint(0, (_bitmap.Height - sourceRatio.Height) * 0.5f);
            }

            // The cropped source rectangle is stretched into sourceRect, which is Bounds and so
            // acts as the destination.
            SKCanvasCompatibility.DrawBitmap(canvas,
               _bitmap,
               SKRect.Create(sourcePoint, sourceRatio),
               sourceRect,
               SKPaintHelper.BilinearBitmapSampling,
               SKPaintHelper.BilinearBitmapPaint);
         }
      }
   }
}
