/*
 * Maps saved file kinds to extensions, extensions and tagged workspace files to content kinds, and
 * byte counts to short size texts. GetContentTypeFromFileInfo builds on
 * GetContentTypeFromFileExtension: a file's tags are tried first and its extension is the
 * fallback. The class keeps no state, so its methods can be called in any order.
 */
using System.Globalization;
using System.Linq;
using BelvoTo.InternalBackend;

namespace BelvoTo.ContentSystem.DataManagement
{
    public static class FileUtilities
    {
        /// <summary>The extension (without its period) files of the kind are saved with.</summary>
        public static string GetExtension(FileType fileType)
        {
            switch (fileType)
            {
                case FileType.SynergyProcedure:
                    return "sxrp";
                case FileType.ContentSpace:
                    return "space";
                case FileType.Metadata:
                    return "metadata";
                case FileType.WebBrowser:
                    return "sxrweb";
                case FileType.Text:
                    return "sxrtext";
                case FileType.Empty:
                    return "sxrempty";
                case FileType.Measurement:
                    return "sxrmeasure";
                // Any FileType not listed above gets this extension.
                // GetContentTypeFromFileExtension reads it back as None, as it does "metadata", so
                // those two kinds do not round-trip.
                default:
                    return "thumbnail";
            }
        }

        /// <summary>The content kind of a file by its extension (with or without the period); None when unknown.</summary>
        public static ContentType GetContentTypeFromFileExtension(string extension)
        {
            // Null becomes empty, and every leading period is removed before the lower-cased
            // match. So ".PNG", "png" and "..png" all give Image, and empty text falls through to
            // None.
            switch ((extension ?? "").TrimStart('.').ToLowerInvariant())
            {
                case "glb":
                case "gltf":
                    return ContentType.Model;
                case "fbx":
                case "obj":
                    return ContentType.ModelExternal;
                case "png":
                case "jpg":
                case "jpeg":
                case "ktx2":
                    return ContentType.Image;
                case "mp4":
                case "mov":
                    return ContentType.Video;
                case "ogg":
                case "wav":
                case "mp3":
                    return ContentType.Audio;
                case "pdf":
                    return ContentType.Pdf;
                case "sxrp":
                    return ContentType.Procedure;
                case "space":
                    return ContentType.Room;
                case "json":
                    return ContentType.Document;
                case "sxrweb":
                    return ContentType.WebBrowser;
                case "sxrtext":
                    return ContentType.Note;
                case "sxrempty":
                    return ContentType.EmptyViewer;
                case "sxrmeasure":
                    return ContentType.Measurement;
                default:
                    return ContentType.None;
            }
        }

        /// <summary>The content kind of a workspace file: named by its tags where they name one (an
        /// environment, a procedure, ...), else by its extension.</summary>
        public static ContentType GetContentTypeFromFileInfo(BackendFileInfo fileInfo)
        {
            if (fileInfo == null)
            {
                return ContentType.None;
            }
            // A null tag list counts as empty. Tags are tried in order, and the first one that
            // parses as a ContentType name (case ignored) wins. None and Null are skipped, so such
            // a tag does not hide the extension.
            foreach (var tag in fileInfo.tags ?? Enumerable.Empty<string>())
            {
                if (System.Enum.TryParse(tag, true, out ContentType tagged) && tagged != ContentType.None && tagged != ContentType.Null)
                {
                    return tagged;
                }
            }
            // When no tag names a kind, the extension decides: fileExtension "glb" gives Model.
            return GetContentTypeFromFileExtension(fileInfo.fileExtension);
        }

        /// <summary>Bytes as the largest unit that fits, one decimal, e.g. 1536 gives "1.5 KB".</summary>
        public static string GetFormattedFileSize(long bytes)
        {
            string[] units = { "B", "KB", "MB", "GB", "TB" };
            double size = bytes;
            var unit = 0;
            // Abs lets negative counts scale as well, so -2048 gives "-2.0 KB". The index stops at
            // TB, so 2^50 bytes shows as "1024.0 TB".
            while (System.Math.Abs(size) >= 1024 && unit < units.Length - 1)
            {
                size /= 1024;
                unit++;
            }
            // Plain bytes have no fraction, so 512 gives "512 B". Larger units keep one decimal.
            // The invariant culture writes a period whatever the device's locale.
            return size.ToString(unit == 0 ? "0" : "0.0", CultureInfo.InvariantCulture) + " " + units[unit];
        }
    }
}
