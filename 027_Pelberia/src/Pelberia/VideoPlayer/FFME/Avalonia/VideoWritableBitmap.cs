/*
 * Holds decoded video frames as Skia images and draws the latest one onto an Avalonia canvas
 * through the Skia lease feature. Frames arrive either as ready BGRA pixels, which RawWrite
 * copies, or as planar YUV420, which Yuv420Write converts with FFmpeg swscale into a rotating set
 * of unmanaged buffers that the images wrap without copying. The write lock serializes writers and
 * teardown, and the read lock guards the queue and the displayed image shared with Render. Writers
 * and DisposeBitmaps take the write lock before the read lock, while Render takes only the read
 * lock. A new size or format tears down all images, buffers and the scaler, and the next write
 * rebuilds them lazily.
 */
using Avalonia;
using Avalonia.Media;
using Avalonia.Platform;
using Avalonia.Skia;
using FFmpeg.AutoGen;
using SkiaSharp;
using Pelberia.VideoPlayer.FFME.Avalonia.Platform;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reactive.Disposables;
using System.Runtime.InteropServices;
using System.Threading;
using AvPixelFormat = Avalonia.Platform.PixelFormat;
namespace Pelberia.VideoPlayer.FFME.Avalonia
{
    internal class VideoWritableBitmap : IDisposable
    {
        private unsafe SwsContext* _scaler = null;
        private SKPaint _paint;
        /// <summary>
        /// Staging buffer, allocated only when the width is not a multiple of 16.
        /// </summary>
        private nint _safeBuffer = IntPtr.Zero;
        /// <summary>
        /// Unmanaged BGRA frame buffers: _maxBufferLength + 1 slots of width * height * 4 bytes
        /// each.
        /// </summary>
        private nint[]? _rawBuffers;
        private int _currentRawBufferIndex = 0;
        private int _lastAllocatedSize = 0;

        private readonly object _writeLock = new object();
        private readonly object _readLock = new object();
        /// <summary>
        /// Recent frames, capped by _maxBufferLength; overflow is recycled in RawWrite and disposed
        /// in Yuv420Write.
        /// </summary>
        private readonly Queue<SKImage?> _buffer = [];
        /// <summary>
        /// _readBitmap is what Render draws; _writeBitmap is used only by RawWrite as the image to
        /// discard on its next call.
        /// </summary>
        private SKImage? _readBitmap;
        private SKImage? _writeBitmap;

        private readonly int _maxBufferLength;

        public VideoWritableBitmap(int width, int height, AvPixelFormat format)
        {
            // Read once, so later changes to the option do not affect existing instances.
            _maxBufferLength = AvaloniaPlatformOptions.RendererBitmapBufferLength;
            Update(width, height, format);
        }

        public int PixelWidth { get; private set; }
        public int PixelHeight { get; private set; }
        public AvPixelFormat PixelFormat { get; private set; }

        public void Update(int width, int height, AvPixelFormat format)
        {
            // Unchanged geometry keeps the existing buffers and scaler.
            if (
                width == PixelWidth &&
                height == PixelHeight &&
                format == PixelFormat)
                return;

            PixelWidth = width;
            PixelHeight = height;
            PixelFormat = format;
            // Everything sized for the old geometry is released; the next write recreates it.
            DisposeBitmaps();
        }

        /// <summary>
        /// Expects BGRA pixels with no row padding; a 1920x1080 frame needs 8,294,400 bytes, and a
        /// shorter buffer drops the frame.
        /// </summary>
        public void RawWrite(IntPtr ptr, int size)
        {
            // Any exception during the write is swallowed, so that frame is simply skipped.
            try
            {
                using (BeginWrite())
                {
                    _writeBitmap?.Dispose();
                    var imageInfo = new SKImageInfo(PixelWidth, PixelHeight, SKColorType.Bgra8888, SKAlphaType.Opaque);
                    if (size < imageInfo.BytesSize)
                        return;
                    _writeBitmap = SKImage.FromPixelCopy(imageInfo, ptr);
                    using (BeginRead())
                    {
                        // Swap: the fresh copy becomes the displayed image and the previous one
                        // joins the queue. With a buffer length of 1, the count reaches 1 at once,
                        // so that previous image is dequeued straight back into _writeBitmap and
                        // disposed on the next call.
                        var newBitmap = _readBitmap;
                        _buffer.Enqueue(newBitmap);
                        _readBitmap = _writeBitmap;
                        if (_buffer.Count >= _maxBufferLength)
                        {
                            newBitmap = _buffer.Dequeue();
                        }
                        else
                        {
                            newBitmap = null;
                        }
                        _writeBitmap = newBitmap;
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// yuvPtr must hold contiguous I420 data: the Y plane, then U and V planes of (W/2)*(H/2)
        /// bytes each.
        /// </summary>
        public unsafe void Yuv420Write(IntPtr yuvPtr)
        {
            try
            {
                using (BeginWrite())
                {
                    EnsureScaler();
                    EnsureRawBuffers();

                    // Rotate through the raw buffers
                    _currentRawBufferIndex = (_currentRawBufferIndex + 1) % _rawBuffers.Length;
                    // Each image wraps its raw buffer without copying, so the slot must not be
                    // overwritten while that image is still queued; one slot more than the buffer
                    // length keeps the slot being written out of the queue.
                    var targetBuffer = _rawBuffers[_currentRawBufferIndex];

                    // Run the scaler with safety check
                    ScaleYuv420ToBgr0(yuvPtr, targetBuffer);

                    var info = new SKImageInfo(PixelWidth, PixelHeight, SKColorType.Bgra8888, SKAlphaType.Opaque);
                    // The image borrows targetBuffer with a row stride of W*4, so it stays valid
                    // only while that slot is untouched.
                    var newImage = SKImage.FromPixels(info, targetBuffer, PixelWidth * 4);

                    using (BeginRead())
                    {
                        _buffer.Enqueue(newImage);
                        _readBitmap = newImage;

                        // With a buffer length of 2, the queue keeps the two newest images, in 2
                        // of the 3 slots, and the third write disposes the first.
                        if (_buffer.Count > _maxBufferLength)
                        {
                            _buffer.Dequeue()?.Dispose();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        private unsafe void EnsureScaler()
        {
            if (_scaler != null) return;
            // Same size in and out, so only the colour conversion happens; BGR0 gives 4 bytes per
            // pixel with the fourth unused.
            _scaler = ffmpeg.sws_getCachedContext(
                    _scaler, PixelWidth, PixelHeight, AVPixelFormat.AV_PIX_FMT_YUV420P,
                    PixelWidth, PixelHeight, AVPixelFormat.AV_PIX_FMT_BGR0,
                    4, null, null, null);

            // For example, width 1366 (1366 % 16 = 6) goes through the staging buffer with 64
            // spare bytes, while 1920 writes directly.
            if (PixelWidth % 16 != 0 && _safeBuffer == IntPtr.Zero)
            {
                // Add extra padding for any potential overflow
                _safeBuffer = Marshal.AllocHGlobal(PixelWidth * PixelHeight * 4 + 64);
            }
        }

        /// <summary>
        /// Reallocates only when the byte size differs from the last allocation.
        /// </summary>
        private void EnsureRawBuffers()
        {
            int requiredSize = PixelWidth * PixelHeight * 4;
            if (_rawBuffers != null && requiredSize == _lastAllocatedSize) return;

            if (_rawBuffers != null)
            {
                foreach (var rawBuffer in _rawBuffers)
                {
                    if (rawBuffer != IntPtr.Zero)
                        Marshal.FreeHGlobal(rawBuffer);
                }
            }

            // One slot more than the buffer length, as explained in Yuv420Write.
            _rawBuffers = new nint[_maxBufferLength + 1];
            for (int i = 0; i < _rawBuffers.Length; i++)
            {
                _rawBuffers[i] = Marshal.AllocHGlobal(requiredSize);
            }
            _lastAllocatedSize = requiredSize;
            // The next write advances before use, so slot 1 is filled first.
            _currentRawBufferIndex = 0;
        }

        private unsafe void ScaleYuv420ToBgr0(IntPtr yuvPtr, IntPtr targetBuffer)
        {
            // -- Calculate Pointers
            var yPtr = (byte*)yuvPtr;
            // For 1920x1080, U starts at 2,073,600 and V at 2,592,000; odd dimensions are
            // truncated by the integer division.
            var uPtr = yPtr + (PixelWidth * PixelHeight);
            var vPtr = uPtr + ((PixelWidth / 2) * (PixelHeight / 2));

            var srcSlice = new byte*[4] { yPtr, uPtr, vPtr, null };
            var srcStride = new int[4] { PixelWidth, PixelWidth / 2, PixelWidth / 2, 0 };

            // Destination stride
            var dstStride = new int[4] { PixelWidth * 4, 0, 0, 0 };

            if (_safeBuffer != IntPtr.Zero)
            {
                var safeDest = new byte*[4] { (byte*)_safeBuffer, null, null, null };
                ffmpeg.sws_scale(_scaler, srcSlice, srcStride, 0, PixelHeight, safeDest, dstStride);

                // Copies only H * W * 4 image bytes; the padding slack stays behind.
                long copyLen = (long)PixelHeight * dstStride[0];
                Buffer.MemoryCopy((void*)_safeBuffer, (void*)targetBuffer, copyLen, copyLen);
            }
            else
            {
                var dstSlice = new byte*[4] { (byte*)targetBuffer, null, null, null };
                ffmpeg.sws_scale(_scaler, srcSlice, srcStride, 0, PixelHeight, dstSlice, dstStride);
            }
        }

        public void Render(DrawingContext drawingContext, Rect destRect)
        {
            // Only the ImmediateDrawingContext overload draws.
            throw new NotImplementedException("Use CustomDrawOperationRendering");
        }

        public void Render(ImmediateDrawingContext drawingContext, Rect destRect)
        {
            // Without a Skia lease feature, nothing is drawn.
            if (drawingContext.TryGetFeature<ISkiaSharpApiLeaseFeature>() is not { } leaseFeature)
                return;

            using (var lease = leaseFeature.Lease())
            {
                if (lease.SkCanvas is not { } canvas)
                    return;
                // Clamps the opacity to 0..1 and scales it to a byte; 0.5 gives 127.5, which
                // Math.Round takes to 128.
                var opacity = (byte)Math.Round(255 * Math.Max(0, Math.Min(1, lease.CurrentOpacity)));
                if (opacity == 0)
                    return;
                // Holding the read lock keeps a writer from swapping or disposing the image
                // mid-draw.
                using (BeginRead())
                {
                    if (_readBitmap != null)
                    {
                        // The paint is created once and reused; its white colour with alpha
                        // applies the lease opacity to the image.
                        if (_paint == null)
                        {
                            _paint = new()
                            {
                                FilterQuality = SKFilterQuality.High
                            };
                        }

                        _paint.Color = SKColors.White.WithAlpha(opacity);

                        canvas.DrawImage(
                            _readBitmap,
                            destRect.ToSKRect(),
                            _paint);
                    }
                }
            }
        }

        private IDisposable BeginWrite()
        {
            // Monitor is thread-bound, so the returned disposable must be disposed on the same
            // thread.
            Monitor.Enter(_writeLock);

            return Disposable.Create(_writeLock, Monitor.Exit);
        }

        private IDisposable BeginRead()
        {
            Monitor.Enter(_readLock);

            return Disposable.Create(_readLock, Monitor.Exit);
        }

        public void Dispose()
        {
            DisposeBitmaps();
        }

        private unsafe void DisposeBitmaps()
        {
            using (BeginWrite())
            {
                using (BeginRead())
                {
                    // The set deduplicates because Yuv420Write puts the same image in the queue
                    // and in _readBitmap, so each image is disposed once.
                    var disposables = new HashSet<SKImage?>(_buffer);
                    _buffer.Clear();
                    disposables.Add(_writeBitmap);
                    disposables.Add(_readBitmap);
                    foreach (var item in disposables)
                    {
                        item?.Dispose();
                    }

                    _writeBitmap = null;
                    _readBitmap = null;

                    // The raw buffers are freed only after the images wrapping them have been
                    // disposed above.
                    if (_rawBuffers != null)
                    {
                        foreach (var rawBuffer in _rawBuffers)
                        {
                            if (rawBuffer != IntPtr.Zero)
                                Marshal.FreeHGlobal(rawBuffer);
                        }
                        _rawBuffers = null;
                        _lastAllocatedSize = 0;
                        _currentRawBufferIndex = 0;
                    }

                    if (_safeBuffer != IntPtr.Zero)
                    {
                        Marshal.FreeHGlobal(_safeBuffer);
                        _safeBuffer = IntPtr.Zero;
                    }

                    if (_scaler != null)
                    {
                        ffmpeg.sws_freeContext(_scaler);
                        _scaler = null;
                    }

                    if (_paint != null)
                    {
                        _paint.Dispose();
                        _paint = null;
                    }
                }
            }
        }
    }
}
