/*
 * Shows raw frame bytes in an Avalonia Image through an attached property of type ImageRawData.
 * Setting the property on an Image fires the change handler, which copies the bytes into a
 * WriteableBitmap held as the image's Source. The bitmap is reused while the frame size stays the
 * same, so repeated frames avoid new allocations.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using System;
using System.Runtime.InteropServices;
using Pelberia.Baseball.Video;

namespace Pelberia.Baseball.App.Game
{
    public class ImageExtensions : AvaloniaObject
    {
        public static readonly AttachedProperty<ImageRawData> UpdateImageSourceProperty;

        static ImageExtensions()
        {
            // Delegate contravariance lets a handler that takes the non-generic args subscribe to
            // the typed change stream.
            Action<AvaloniaPropertyChangedEventArgs<ImageRawData>> obs = UpdateImageSource;

            UpdateImageSourceProperty =
                AvaloniaProperty.RegisterAttached<ImageExtensions, Image, ImageRawData>("UpdateImageSource");

            UpdateImageSourceProperty.Changed.Subscribe(obs);
        }

        /// <summary>
        ///     Helper for getting <see cref="UpdateImageSourceProperty" /> from <paramref name="obj" />.
        /// </summary>
        /// <param name="obj">Object from which to get the property value.</param>
        /// <returns>The <see cref="UpdateImageSourceProperty" /> property value.</returns>
        public static ImageRawData GetUpdateImageSource(AvaloniaObject obj)
        {
            return obj.GetValue(UpdateImageSourceProperty);
        }

        /// <summary>
        ///     Helper for setting <see cref="UpdateImageSourceProperty" /> on <paramref name="obj" />.
        /// </summary>
        /// <param name="obj">Object to which to set the property value.</param>
        /// <param name="value">Property value to set.</param>
        public static void SetUpdateImageSource(AvaloniaObject obj, ImageRawData value)
        {
            obj.SetValue(UpdateImageSourceProperty, value);
        }

        private static void UpdateImageSource(AvaloniaPropertyChangedEventArgs args)
        {
            Image image = (Image)args.Sender;

            ImageRawData value = (ImageRawData)args.NewValue;

            // Frames with a non-positive dimension or one byte or less clear the image instead of
            // drawing.
            if (value.Width <= 0 || value.Height <= 0 || value.Data.Length <= 1)
            {
                image.Source = null;

                return;
            }

            WriteableBitmap bitmap = image.Source as WriteableBitmap;

            PixelSize pixelSize = new PixelSize(value.Width, value.Height);

            // For example, a 640x480 frame reuses a 640x480 bitmap, while switching to 1280x720
            // allocates a new bitmap.
            if (bitmap == null || bitmap.PixelSize != pixelSize)
            {
                WriteableBitmap previous = bitmap;

                image.Source = bitmap = new WriteableBitmap(pixelSize, new Vector(96, 96));

                // The old bitmap is disposed only after the new one is the source, so the image
                // never shows a disposed bitmap.
                previous?.Dispose();
            }

            using (var bitmapLock = bitmap.Lock())
            {
                Marshal.Copy(value.Data, 0, bitmapLock.Address, value.Data.Length);
            }

            // The Source reference is unchanged after an in-place copy, so a redraw has to be
            // requested explicitly.
            image.InvalidateVisual();
        }
    }
}
