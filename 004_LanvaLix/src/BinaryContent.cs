/*
 * Pairs a stream with a content type and an optional length. Dispose releases only the object
 * passed to the constructor, not the Data stream, and does nothing when built without one.
 */
namespace LanvaLix
{
    using System;
    using System.IO;

    public class BinaryContent : IDisposable
    {
        private readonly IDisposable inner;
        public BinaryContent()
        {
        }

        public BinaryContent(IDisposable inner)
        {
            this.inner = inner;
        }

        public Stream Data { get; set; }

        public string Type { get; set; }

        public long? Length { get; set; }

        public void Dispose()
        {
            inner?.Dispose();
        }
    }
}
