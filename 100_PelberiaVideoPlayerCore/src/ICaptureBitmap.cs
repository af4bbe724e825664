/*
 * Read-only contract for a captured image: its dimensions, raw bytes and buffer size, render time,
 * and its Bmp, Jpeg or Png format.
 */
using System;

namespace Pelberia.VideoPlayer.Core
{
    public enum CaptureBitmapFormat {
        Bmp,
        Jpeg,
        Png    
    }

    public interface ICaptureBitmap
    {
        uint BufferSize { get;  }
        int PixelWidth { get; }
        int PixelHeight { get; }
        byte[] RawImage { get; }
        TimeSpan RenderTime { get; }
        CaptureBitmapFormat Format { get; }
    }
}
