namespace Pelberia.VideoPlayer.FFME.Decoding.BinaryIOCache
{
    using System;

    /// <summary>
    /// Interface for a binary buffer, that can cache binary data.
    /// Were it to be hooked to a FFmpeg AVIOContext via IOContextPtr).
    /// Is is responsive for read and seek binary access
    /// </summary>
    internal interface IBinaryBuffer : IDisposable
    {

        /// <summary>
        /// Attaches (redirects) the buffer to read and seek based on an existing FFmpeg intput context
        /// (read callback and seek callback will use context's)
        /// IOContext should be .Dipose() before disposing the buffer
        /// </summary>
        /// <param name="inputContext">The input context.</param>
        void Attach(IntPtr inputContext);
    }
}
