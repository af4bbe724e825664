/*
 * Sends objects over a pipe as UTF-8 JSON messages, and ReadObject gathers 5-byte reads until the
 * pipe reports the message complete, then deserializes the whole text.
 */
using System.IO.Pipes;
using System.Linq;
using System.Text;
using Newtonsoft.Json;

namespace Pelberia.Editor
{
    public static class PipeStreamExtensions
    {
        public static void WriteObject<T>(this PipeStream pipe, T value)
        {
            string payload = JsonConvert.SerializeObject(value);
            var messageBytes = Encoding.UTF8.GetBytes(payload);
            pipe.Write(messageBytes, 0, messageBytes.Length);
        }

        public static T ReadObject<T>(this PipeStream pipe)
        {
            var data = new StringBuilder();

            byte[] readBytes = new byte[5];
            var decoder = Encoding.UTF8.GetDecoder();
            // The decoder keeps state, so it holds the bytes of a character split between two
            // 5-byte reads and multi-byte characters survive chunking.
            char[] chars = new char[Encoding.UTF8.GetMaxCharCount(readBytes.Length)];

            do
            {
                // Read the pipe
                int count = pipe.Read(readBytes, 0, readBytes.Length);
                int charCount = decoder.GetChars(readBytes, 0, count, chars, 0);
                data.Append(chars, 0, charCount);
                readBytes = new byte[readBytes.Length];

            } while (!pipe.IsMessageComplete);

            // The JSON is parsed only after the whole message has been buffered.
            return JsonConvert.DeserializeObject<T>(data.ToString());
        }
    }
}
