/*
 * Converts a list of text chunks to and from one binary stream. The layout is a 32-bit count
 * followed by each chunk's Content as a length-prefixed UTF-8 string, and ReadFromStream expects
 * exactly that layout.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace LanvaLix.Notification
{
    public class EmailChunk
    {
        public string Content { get; set; }
    }

    public static class EmailChunkEx
    {
        public static List<EmailChunk> ReadFromStream(Stream stream)
        {
            var reader = new BinaryReader(stream, Encoding.UTF8);

            var count = reader.ReadInt32();

            var chunks = new List<EmailChunk>();

            for (var i = 0; i < count; i++)
            {
                var chunk = new EmailChunk();

                chunk.Content = reader.ReadString();

                chunks.Add(chunk);
            }

            return chunks;
        }

        public static Stream WriteToStream(List<EmailChunk> chunks)
        {
            var stream = new MemoryStream();

            var writer = new BinaryWriter(stream, Encoding.UTF8);

            writer.Write(chunks.Count);

            foreach (var chunk in chunks)
            {
                // A null Content makes BinaryWriter throw, so every chunk needs text, even if it
                // is empty.
                writer.Write(chunk.Content);
            }

            // The stream is rewound so the returned stream can be read from the start without
            // seeking first.
            stream.Position = 0;

            return stream;
        }
    }
}
