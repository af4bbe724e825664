/*
 * Packs a JSON object and a binary stream into one multipart form body. The base class fixes the
 * two part names and marks both payloads required. The client subclass holds a stream as the file
 * payload and, on request, builds the body: the object goes first, serialized by a caller-supplied
 * function into a UTF-8 JSON part, followed by the stream part.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Net.Http;
using System.Text;

namespace Pelberia.Asset.UploadService.Models
{
    public abstract class MultipartFormContainerBase<T, K>
        where T : class
        where K : class
    {
        internal const string _json = "application/json";
        /// <summary>
        /// Part names equal the payload property names, so a receiver that binds form parts by name
        /// can map them back.
        /// </summary>
        internal const string _objectPayload = "ObjectPayload";
        internal const string _filePayload = "FilePayload";

        [Required]
        public abstract T ObjectPayload { get; set; }

        [Required]
        public abstract K FilePayload { get; set; }
    }

    public class MultipartFormContainerClient<T> : MultipartFormContainerBase<T, Stream>
        where T : class
    {
        public override T ObjectPayload { get; set; }

        public override Stream FilePayload { get; set; }

        public MultipartFormDataContent GetMultipartRequest(Func<T, string> serializeToJson)
        {
            // The stream part gets a fixed file name, which marks it as a file part in the form;
            // the stream is read only when the content is sent, so it must stay open until then.
            return new MultipartFormDataContent
            {
                { new StringContent(serializeToJson(ObjectPayload), Encoding.UTF8, _json), _objectPayload },
                { new StreamContent(FilePayload), _filePayload, "placeholder" }
            };
        }
    }
}
