/*
 * Generate checks that the file exists and takes its size. It then picks a measurement by content
 * type and finally fills the fields every type shares: type, file name, MIME type and download
 * size. Models are parsed from their GLB bytes, images from their file header, and videos by
 * running ffprobe. Audio, documents and procedures simply take the file size as their memory
 * estimate. FfprobeExecutablePath is static state that must be set before videos are measured; if
 * it is not, videos are measured as 0×0 with no memory.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using SynergyXR.ContentProcessingModule.Types;
using SynergyXR.ContentProcessingModule.Util;

namespace SynergyXR.ContentProcessingModule.ContentMetadata
{
    /// <summary>
    /// Measures a content file: its size, and what loading it will take (a model's triangles,
    /// drawcalls, instances, morph targets, textures and animations from its glTF; an image's
    /// resolution from its header; a video's resolution and length from ffprobe where the app
    /// ships it). Memory is estimated from those: textures and frames as RGBA with mipmaps,
    /// geometry from its vertex buffers.
    /// </summary>
    public static class MetadataGenerator
    {
        public static string NodeContentProcessingExecutablePath;
        /// <summary>
        /// If this is empty or names a missing file, MeasureVideo skips probing entirely.
        /// </summary>
        public static string FfprobeExecutablePath;

        public static async Task<Metadata> Generate(string contentPath, ContentType contentType)
        {
            if (!File.Exists(contentPath))
            {
                throw new FileNotFoundException("No content to measure", contentPath);
            }
            // This size becomes DownloadSize for every type. Audio, documents and procedures also
            // use it as their memory estimate.
            var size = new FileInfo(contentPath).Length;
            Metadata metadata;
            switch (contentType)
            {
                case ContentType.Model:
                    metadata = MeasureModel(await File.ReadAllBytesAsync(contentPath));
                    break;
                case ContentType.Environment:
                    // MeasureModel returns a plain ModelMetadata, so its numbers are copied into
                    // an EnvironmentMetadata. CopyModel does not copy MimeType, so an
                    // environment's MIME type comes from its file extension below.
                    var environment = new EnvironmentMetadata();
                    CopyModel(MeasureModel(await File.ReadAllBytesAsync(contentPath)), environment);
                    metadata = environment;
                    break;
                case ContentType.Image:
                    var (width, height) = ReadImageSize(contentPath);
                    metadata = new ImageMetadata { Width = width, Height = height, MemoryUsage = TextureMemory(width, height) };
                    break;
                case ContentType.Video:
                    metadata = await MeasureVideo(contentPath);
                    break;
                case ContentType.Audio:
                    metadata = new AudioMetadata { MemoryUsage = size };
                    break;
                case ContentType.Document:
                    metadata = new DocumentMetadata { MemoryUsage = size };
                    break;
                case ContentType.Procedure:
                    metadata = new ProcedureMetadata { MemoryUsage = size };
                    break;
                default:
                    // Any other content type throws, so a caller never receives a null result.
                    throw new ArgumentOutOfRangeException(nameof(contentType), contentType, "No metadata for this content type");
            }
            metadata.ContentType = contentType;
            metadata.ContentName = Path.GetFileName(contentPath);
            // A MIME type already set by a measurement is kept (models as gltf-binary, videos as
            // mp4); only otherwise is it looked up from the extension.
            metadata.MimeType ??= MimeTypeOf(Path.GetExtension(contentPath));
            metadata.DownloadSize = size;
            return metadata;
        }

        /// <summary>
        /// Four bytes per RGBA pixel, plus a third more for the mipmap chain, using integer
        /// arithmetic: 1024×1024 gives 1,048,576 × 16 / 3 = 5,592,405 bytes. The long cast keeps
        /// large images from overflowing int.
        /// </summary>
        private static long TextureMemory(int width, int height) => (long)width * height * 4 * 4 / 3;

        private static void CopyModel(ModelMetadata from, ModelMetadata to)
        {
            to.TriangleCount = from.TriangleCount;
            to.DrawCallCount = from.DrawCallCount;
            to.InstanceCount = from.InstanceCount;
            to.MorphTargetCount = from.MorphTargetCount;
            to.Textures = from.Textures;
            to.Animations = from.Animations;
            to.MemoryUsage = from.MemoryUsage;
        }

        /// <summary>A binary glTF (.glb): a JSON chunk describing the scene and a binary chunk with its buffers.</summary>
        private static ModelMetadata MeasureModel(byte[] glb)
        {
            var metadata = new ModelMetadata { MimeType = "model/gltf-binary" };
            // A GLB starts with a 12-byte header (the magic "glTF", a version and a total length).
            // The first chunk header follows, holding the chunk's length at offset 12 and its type
            // at 16, so the JSON text begins at byte 20.
            if (glb.Length < 20 || Encoding.ASCII.GetString(glb, 0, 4) != "glTF")
            {
                throw new InvalidDataException("Not a binary glTF file");
            }
            var jsonLength = BitConverter.ToInt32(glb, 12);
            var json = JObject.Parse(Encoding.UTF8.GetString(glb, 20, jsonLength));
            // The binary chunk's data starts after the JSON and that chunk's own 8-byte header
            // (length and type). Buffer view offsets are relative to this point.
            var binStart = 20 + jsonLength + 8;
            var accessors = json["accessors"] as JArray ?? new JArray();
            var meshes = json["meshes"] as JArray ?? new JArray();
            var nodes = json["nodes"] as JArray ?? new JArray();
            var bufferViews = json["bufferViews"] as JArray ?? new JArray();

            // Returns an accessor's element count, or 0 when the index is absent or the accessor
            // has no count.
            int Count(JToken accessorIndex) => accessorIndex == null ? 0 : (int?)accessors[(int)accessorIndex]?["count"] ?? 0;

            long geometryBytes = 0;
            // Only nodes that reference a mesh are counted, and each one counts in full. A mesh
            // with 2 primitives used by 3 nodes gives 3 instances, 6 drawcalls and three times its
            // triangles.
            foreach (var node in nodes.Where(n => n["mesh"] != null))
            {
                var mesh = meshes[(int)node["mesh"]];
                metadata.InstanceCount++;
                foreach (var primitive in mesh["primitives"] as JArray ?? new JArray())
                {
                    metadata.DrawCallCount++;
                    var vertices = Count(primitive["attributes"]?["POSITION"]);
                    var position = primitive["attributes"]?["POSITION"] != null ? accessors[(int)primitive["attributes"]["POSITION"]] : null;
                    // The bounds come from the POSITION accessor's min and max, taken as stored. A
                    // primitive without both 3-component arrays leaves the bounds unchanged.
                    if (position?["min"] is JArray min && position["max"] is JArray max && min.Count == 3 && max.Count == 3)
                    {
                        var box = new UnityEngine.Bounds();
                        box.SetMinMax(new UnityEngine.Vector3((float)min[0], (float)min[1], (float)min[2]), new UnityEngine.Vector3((float)max[0], (float)max[1], (float)max[2]));
                        // Bounds is a struct, so the stored value is copied out, grown with
                        // Encapsulate, and then written back.
                        if (metadata.Bounds.HasValue)
                        {
                            var all = metadata.Bounds.Value;
                            all.Encapsulate(box);
                            box = all;
                        }
                        metadata.Bounds = box;
                    }
                    // A primitive without indices draws its vertices in order, so the vertex count
                    // stands in for the index count.
                    var indices = primitive["indices"] != null ? Count(primitive["indices"]) : vertices;
                    var mode = (int?)primitive["mode"] ?? 4;
                    // Mode 4, the glTF default, is a triangle list: 36 indices give 12 triangles.
                    // Any other mode is counted as a strip or fan, so 6 indices give 4 triangles;
                    // Math.Max keeps fewer than 2 indices from going negative.
                    metadata.TriangleCount += mode == 4 ? indices / 3 : Math.Max(0, indices - 2);
                    // The model's morph target count is the largest count on any single primitive,
                    // not a sum.
                    metadata.MorphTargetCount = Math.Max(metadata.MorphTargetCount, (primitive["targets"] as JArray)?.Count ?? 0);
                    // Estimates 32 bytes per vertex and 4 per index: 1,000 vertices and 3,000
                    // indices give 32,000 + 12,000 = 44,000 bytes.
                    geometryBytes += (long)vertices * 32 + (long)indices * 4;
                }
            }

            long textureBytes = 0;
            foreach (var image in json["images"] as JArray ?? new JArray())
            {
                var texture = new ImageMetadata { ContentType = ContentType.Image, ContentName = (string)image["name"] ?? (string)image["uri"] ?? "texture", MimeType = (string)image["mimeType"] };
                // Only images embedded in the binary chunk are measured; at most the first 64 KiB
                // of the view is read for the header. Images referenced by uri keep a size of 0×0,
                // so their memory and download size stay 0.
                if (image["bufferView"] != null)
                {
                    var view = bufferViews[(int)image["bufferView"]];
                    var offset = binStart + ((int?)view["byteOffset"] ?? 0);
                    var length = (int)view["byteLength"];
                    (texture.Width, texture.Height) = ReadImageSize(glb.Skip(offset).Take(Math.Min(length, 64 * 1024)).ToArray());
                    texture.DownloadSize = length;
                }
                texture.MemoryUsage = TextureMemory(texture.Width, texture.Height);
                textureBytes += texture.MemoryUsage;
                metadata.Textures.Add(texture);
            }

            foreach (var animation in json["animations"] as JArray ?? new JArray())
            {
                // An unnamed animation is named by its position: the third animation in the list
                // becomes "Animation 3" if it has no name.
                metadata.Animations.Add((string)animation["name"] ?? $"Animation {metadata.Animations.Count + 1}");
            }
            // The model's memory is geometry plus textures. Animations add nothing to the
            // estimate.
            metadata.MemoryUsage = geometryBytes + textureBytes;
            return metadata;
        }

        private static (int, int) ReadImageSize(string path)
        {
            using var stream = File.OpenRead(path);
            // Reads at most 64 KiB, which is the same window used for embedded textures. A shorter
            // file is read whole.
            var header = new byte[Math.Min(stream.Length, 64 * 1024)];
            stream.ReadExactly(header, 0, header.Length);
            return ReadImageSize(header);
        }

        /// <summary>The width and height from a PNG's IHDR or a JPEG's frame header; (0, 0) for anything else.</summary>
        private static (int, int) ReadImageSize(byte[] data)
        {
            // A PNG file starts with an 8-byte signature, followed by the IHDR chunk's 4-byte
            // length and 4-byte type. The chunk data therefore begins at offset 16, with the width
            // there and the height at 20, both big-endian.
            if (data.Length > 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                return (BigEndian(data, 16), BigEndian(data, 20));
            }
            // FF D8 marks the start of a JPEG. The loop walks the segments after it; each starts
            // with FF, a marker byte and a 2-byte big-endian length that counts itself but not the
            // marker.
            if (data.Length > 4 && data[0] == 0xFF && data[1] == 0xD8)
            {
                var i = 2;
                while (i + 9 < data.Length && data[i] == 0xFF)
                {
                    var marker = data[i + 1];
                    var length = (data[i + 2] << 8) | data[i + 3];
                    // The markers C0 to CF are frame headers, except C4, C8 and CC, which are not.
                    // A frame header's data holds a length, a precision byte, then the height at
                    // i+5 and the width at i+7, so the result is returned as (width, height).
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    {
                        return ((data[i + 7] << 8) | data[i + 8], (data[i + 5] << 8) | data[i + 6]);
                    }
                    // Moves to the next segment. The walk stops with (0, 0) if it hits a byte
                    // other than FF or runs past the data read.
                    i += 2 + length;
                }
            }
            return (0, 0);
        }

        private static int BigEndian(byte[] data, int offset) =>
            (data[offset] << 24) | (data[offset + 1] << 16) | (data[offset + 2] << 8) | data[offset + 3];

        private static async Task<VideoMetadata> MeasureVideo(string path)
        {
            var metadata = new VideoMetadata { MimeType = "video/mp4" };
            if (!string.IsNullOrEmpty(FfprobeExecutablePath) && File.Exists(FfprobeExecutablePath))
            {
                // Asks ffprobe for the first video stream's width and height and the container's
                // duration, as JSON. 60000 is the limit passed to ProcessUtil.Execute.
                var (successful, stdOut, _) = await ProcessUtil.Execute(FfprobeExecutablePath,
                    $"-v error -select_streams v:0 -show_entries stream=width,height:format=duration -of json \"{path}\"", 60000);
                if (successful)
                {
                    var probe = JObject.Parse(stdOut);
                    var stream = probe["streams"]?.FirstOrDefault();
                    metadata.Width = (int?)stream?["width"] ?? 0;
                    metadata.Height = (int?)stream?["height"] ?? 0;
                    // The duration is parsed with the invariant culture, so "12.5" reads the same
                    // in every locale. If parsing fails, TryParse leaves Duration at 0.
                    double.TryParse((string)probe["format"]?["duration"], NumberStyles.Float, CultureInfo.InvariantCulture, out metadata.Duration);
                }
            }
            // A playing video holds a few decoded frames.
            metadata.MemoryUsage = (long)metadata.Width * metadata.Height * 4 * 3;
            // A 1920×1080 video is estimated at 1920 × 1080 × 4 × 3 = 24,883,200 bytes. An
            // unprobed video, at 0×0, is estimated at 0.
            return metadata;
        }

        private static string MimeTypeOf(string extension)
        {
            var types = new Dictionary<string, string>
            {
                { ".png", "image/png" }, { ".jpg", "image/jpeg" }, { ".jpeg", "image/jpeg" }, { ".mp4", "video/mp4" },
                { ".ogg", "audio/ogg" }, { ".wav", "audio/wav" }, { ".mp3", "audio/mpeg" }, { ".pdf", "application/pdf" },
                { ".glb", "model/gltf-binary" },
            };
            // The lookup lowercases the extension, so ".PNG" matches ".png". An unknown extension,
            // or none at all (which gives an empty string), maps to application/octet-stream.
            return types.TryGetValue(extension.ToLowerInvariant(), out var type) ? type : "application/octet-stream";
        }
    }
}
