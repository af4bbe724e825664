/*
 * Converts an Avalonia Bitmap into an AppKit NSImage. GetPixelData copies the pixels into a
 * managed byte array, which ToNsImage pins and hands to a CGDataProvider and a CGImage, then wraps
 * as a template NSImage of the requested size.
 */
using System.Runtime.InteropServices;
using AppKit;
using Avalonia;
using Avalonia.Media.Imaging;
using CoreGraphics;

namespace Pelberia.Editor.Avalonia.Mac.Utils;

internal static class NSImageExtensions
{
    public static NSImage ToNsImage(this Bitmap bitmap, Size? targetSize = null)
    {
        if (bitmap == null)
        {
            return null;
        }

        var pixelBytes = GetPixelData(bitmap);
        var originalPixelWidth = bitmap.PixelSize.Width;
        var originalPixelHeight = bitmap.PixelSize.Height;
        // Without a target size the image is sized in points equal to its pixel dimensions, e.g. a
        // 32×32 bitmap gives a 32×32 image.
        targetSize = targetSize ?? new Size(originalPixelWidth, originalPixelHeight);

        
        // Pinning stops the GC from moving the array while CoreGraphics reads its address. The
        // provider's release callback frees the handle, and the catch frees it if setup throws
        // first.
        var gcHandle = GCHandle.Alloc(pixelBytes, GCHandleType.Pinned); 
        try
        {
            using var dataProvider = new CGDataProvider(
                gcHandle.AddrOfPinnedObject(),
                pixelBytes.Length,
                _ =>
                {
                    if (gcHandle.IsAllocated) gcHandle.Free();
                }
            );
            var colorSpace = CGColorSpace.CreateDeviceRGB();
            var cgImage = new CGImage(originalPixelWidth, originalPixelHeight, 8, 32, originalPixelWidth * 4, colorSpace,
                CGBitmapFlags.ByteOrder32Big | CGBitmapFlags.PremultipliedLast, dataProvider, null, false,
                CGColorRenderingIntent.Default);

            // NOTE: Marking Template to get it to be colorized with the system theme
            return new NSImage(cgImage, new CGSize(targetSize.Value.Width, targetSize.Value.Height)){ Template = true };
        }
        catch
        {
            if (gcHandle.IsAllocated) gcHandle.Free();
            throw;
        }
    }

    private static byte[] GetPixelData(Bitmap bitmap)
    {
        var pixelSize = bitmap.PixelSize;
        // Four bytes per pixel, so a 16-pixel-wide bitmap has 64-byte rows, and 16×16 needs 1024
        // bytes.
        var stride = pixelSize.Width * 4; // Assuming BGRA32 format
        var pixelData = new byte[stride * pixelSize.Height];

        var handle = GCHandle.Alloc(pixelData, GCHandleType.Pinned);
        try
        {
            bitmap.CopyPixels(
                new PixelRect(bitmap.PixelSize),
                handle.AddrOfPinnedObject(),
                pixelData.Length,
                stride);
        }
        finally
        {
            handle.Free();
        }

        return pixelData;
    }
}
