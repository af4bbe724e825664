using FFmpeg.AutoGen;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using Pelberia.VideoPlayer.FFME.Shared;

namespace Pelberia.VideoPlayer.FFME.Core
{
    /// <summary>
    /// Provides macOS native methods.
    /// </summary>
    public class MacNativeMethods : INativeMethods
    {
        /// <summary>
        /// Initializes static members of the <see cref="MacNativeMethods"/> class.
        /// </summary>
        static MacNativeMethods()
        {
            Instance = new MacNativeMethods();
        }

        /// <summary>
        /// Prevents a default instance of the <see cref="MacNativeMethods"/> class from being created.
        /// </summary>
        private MacNativeMethods()
        {
        }

        /// <summary>
        /// Gets the single instance of the <see cref="MacNativeMethods"/> class.
        /// </summary>
        public static MacNativeMethods Instance
        {
            get;
        }

        /// <inheritdoc />
        public unsafe void CopyMemory(IntPtr destination, IntPtr source, uint length)
        {
            // Null pointers or a zero length make this a no-op; length is unsigned, so "<= 0" only
            // ever matches zero.
            if (source == IntPtr.Zero || destination == IntPtr.Zero || length <= 0)
                return;

            // Destination size is passed as length, so the caller must ensure the destination
            // holds at least length bytes.
            Buffer.MemoryCopy(source.ToPointer(), destination.ToPointer(), length, length);
        }

		/// <inheritdoc />
		public void FillMemory(IntPtr destination, uint length, byte fill)
		{
			if (destination == IntPtr.Zero || length <= 0)
				return;
			// A managed buffer is staged and copied out, so lengths above int.MaxValue cannot be
			// cast to a valid array size.
			var buffer = new byte[(int)length];
			// A new byte array is already zeroed, so the loop runs only for a nonzero fill.
			if (fill != 0)
			{
				for (var i = 0; i < buffer.Length; i++)
					buffer[i] = fill;
			}
			Marshal.Copy(buffer, 0, destination, (int)length);
		}

		/// <inheritdoc />
		public bool SetDllDirectory(string path)
        {
            // On this platform the folder is handed to FFmpeg.AutoGen as its library root instead
            // of a loader call, so it always reports success.
            ffmpeg.RootPath = path;
            return true;
        }
    }
}
