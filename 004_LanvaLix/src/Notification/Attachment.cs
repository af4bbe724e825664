/*
 * Converts a list of file attachments to and from one binary stream. The layout is a 32-bit count,
 * then for each attachment its FileName and Type as length-prefixed UTF-8 strings, a 32-bit
 * content length and the raw bytes. ReadFromStream only works on data laid out in the order
 * WriteToStream writes it.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace LanvaLix.Notification
{
    public class Attachment
    {
        public byte[] Content { get; set; }

        public string FileName { get; set; }

        public string Type { get; set; }
    }

    public static class AttachmentEx
    {
        public static List<Attachment> ReadFromStream(Stream stream)
        {
            var reader = new BinaryReader(stream, Encoding.UTF8);

            var count = reader.ReadInt32();

            var attachments = new List<Attachment>();

            for (var i = 0; i < count; i++)
            {
                var attachment = new Attachment();

                attachment.FileName = reader.ReadString();
                attachment.Type = reader.ReadString();
                // The stored length tells ReadBytes exactly how many bytes belong to this
                // attachment before the next FileName starts.
                var contentLength = reader.ReadInt32();
                attachment.Content = reader.ReadBytes(contentLength);

                attachments.Add(attachment);
            }

            return attachments;
        }

        public static Stream WriteToStream(List<Attachment> attachments)
        {
            var stream = new MemoryStream();

            var writer = new BinaryWriter(stream, Encoding.UTF8);

            writer.Write(attachments.Count);

            foreach (var attachment in attachments)
            {
                // FileName, Type and Content must all be non-null, because BinaryWriter cannot
                // write a null string and Content.Length is read below.
                writer.Write(attachment.FileName);
                writer.Write(attachment.Type);

                writer.Write(attachment.Content.Length);
                writer.Write(attachment.Content);
            }

            // The stream is rewound so the caller can read it from the start, for example by
            // passing it straight to ReadFromStream.
            stream.Position = 0;

            return stream;
        }
    }
}
