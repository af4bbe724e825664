/*
 * Reads a package's property-list metadata into a Package with its drawings, sets, events and
 * labels. Import finds the metadata file inside a .pkg directory, or takes a .metadata file
 * directly, reads its bytes and passes them with the package path to ProcessMetadata. Every
 * ProcessMetadata overload ends in the private one that walks the root dictionary. That method
 * resolves the master video path, parses the timeline drawing and each event's instance drawing
 * through DrawingImporter, and builds sets and events in document order. Path suffix checks are
 * case-sensitive, while metadata name matching ignores case.
 */
using Claunia.PropertyList;
using Serilog;
using Pelberia.Client.Import.TelteVel;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;

namespace Pelberia.Client.Import
{
    public class TelteVelImporter
    {
        /// <summary>
        /// A missing metadata file or video, or an unreadable drawing, surfaces as an exception; a
        /// root that is not a dictionary gives null.
        /// </summary>
        public static Package Import(string pkgPath)
        {
            var contents = GetMetadataContents(pkgPath);
            var package = ProcessMetadata(pkgPath, contents);

            return package;
        }

        public static byte[] GetMetadataContents(string pkgPath)
        {
            var metadataFile = GetMedataFile(pkgPath);
            var bytes = File.ReadAllBytes(metadataFile);
            return bytes;
        }

        /// <summary>
        /// The metadata file path also goes to GetMasterVideoFile as fileName, and its package
        /// lookups expect a directory, so here only the stored movie path can resolve the video.
        /// </summary>
        public static Package ProcessMetadata(string fileName)
        {
            if (File.Exists(fileName) == false)
            {
                throw new FileNotFoundException("File not accessible or doesn't exist", fileName);
            }

            NSDictionary? nsDocument = null;
            // FileShare.Read lets other readers keep the file open while it is parsed.
            using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                nsDocument = PropertyListParser.Parse(stream) as NSDictionary;
            }

            var package = ProcessMetadata(fileName, nsDocument);

            return package;
        }

        /// <summary>
        /// With a null fileName the package lookups in GetMasterVideoFile fail inside their catch
        /// blocks, so the video must resolve from the stored movie path or the call throws.
        /// </summary>
        public static Package? ProcessMetadata(string? fileName, byte[] fileContents)
        {
            if (fileContents == null)
            {
                throw new ArgumentNullException(nameof(fileContents));
            }

            var nsDocument = PropertyListParser.Parse(fileContents) as NSDictionary;

            var package = ProcessMetadata(fileName!, nsDocument);

            return package;
        }



        /// <summary>
        /// Returns the full paths of the .mov files directly inside VideoContent as a list; a
        /// missing folder, or a path that is not an existing .pkg directory, throws
        /// DirectoryNotFoundException.
        /// </summary>
        public static IEnumerable<string> GetVideoContentFiles(string pkgPath)
        {
            if (string.IsNullOrEmpty(pkgPath))
            {
                throw new ArgumentNullException(nameof(pkgPath));
            }

            // exact case sensitive comparison
            if (pkgPath.EndsWith(TelteVelConstants.FileExtensions.Package) && Directory.Exists(pkgPath))
            {
                var dirInfo = new DirectoryInfo(Path.Combine(pkgPath, TelteVelConstants.Folders.VideoContent));

                if (dirInfo.Exists == false)
                {
                    throw new DirectoryNotFoundException($"Package doesn't contain video content folder");
                }

                return dirInfo.GetFiles($"*.{TelteVelConstants.FileExtensions.AppleVideo}").Select(f => f.FullName).ToList();
            }
            throw new DirectoryNotFoundException($"Not a package");
        }

        private static Package? ProcessMetadata(string? fileName, NSDictionary? nsDocument)
        {
            if (nsDocument == null)
            {
                return null;
            }

            var document = new Package();
            document.Title = nsDocument.ObjectForKey(TelteVelConstants.Package.Title)?.ToString();
            document.StartTime = nsDocument.GetDoubleForKey(TelteVelConstants.Video.StartTime);
            document.EndTime = nsDocument.GetDoubleForKey(TelteVelConstants.Video.EndTime);
            document.Version = nsDocument.ObjectForKey(TelteVelConstants.Package.Version)?.ToString();
            // Resolved before any drawing is parsed, so a video that cannot be found throws before
            // the drawings are read.
            document.MasterVideoPath = GetMasterVideoFile(fileName!, nsDocument);

            NSData? drawingData = nsDocument.ObjectForKey(TelteVelConstants.Structure.TimelineDrawing) as NSData;

            // A missing timeline drawing gives an empty Drawing rather than null, because
            // ParseDrawing only reads non-null data.
            document.Drawing = DrawingImporter.ParseDrawing(drawingData);

            // The Sets key must hold an array, since OfType throws ArgumentNullException on a
            // missing value; entries that are not dictionaries are skipped.
            foreach (var nsSet in (nsDocument.ObjectForKey(TelteVelConstants.Structure.Sets) as NSArray).OfType<NSDictionary>())
            {
                var set = new Set();
                document.Sets.Add(set);

                set.Title = nsSet.ObjectForKey(TelteVelConstants.Event.Title)?.ToString();

                var color = nsSet.ObjectForKey(TelteVelConstants.Event.Color) as NSDictionary;
                if (color != null)
                {
                    var red = color.GetIntForKey(TelteVelConstants.Color.Red);
                    var green = color.GetIntForKey(TelteVelConstants.Color.Green);
                    var blue = color.GetIntForKey(TelteVelConstants.Color.Blue);
                    // The shift keeps each channel's high byte: red 65535, green 32768, blue 0
                    // give 255, 128, 0, and Name of a colour from FromArgb is its ARGB hex, so the
                    // result is "#ffff8000". A channel above 65535 shifts past 255 and FromArgb
                    // throws ArgumentException.
                    set.Color = "#" + System.Drawing.Color.FromArgb(red >> 8, green >> 8, blue >> 8).Name;
                }

                // Each set's Events value must likewise be an array; entries that are not
                // dictionaries are skipped.
                foreach (var nsEvent in (nsSet.ObjectForKey(TelteVelConstants.Structure.Events) as NSArray).OfType<NSDictionary>())
                {
                    var @event = new Event
                    {
                        StartTime = nsEvent.GetDoubleForKey(TelteVelConstants.Timings.StartTime),
                        EndTime = nsEvent.GetDoubleForKey(TelteVelConstants.Timings.EndTime),
                        Notes = nsEvent.GetStringForKey(TelteVelConstants.Event.Notes),
                        ImageData = nsEvent.GetBase64StringForKey(TelteVelConstants.Event.ImageData)
                    };

                    NSData? instanceDrawingData = nsEvent.ObjectForKey(TelteVelConstants.Structure.InstanceDrawing) as NSData;
                    // Each event parses its own drawing the same way, so an absent entry gives an
                    // empty Drawing.
                    @event.Drawing = DrawingImporter.ParseDrawing(instanceDrawingData);

                    // Plain strings are added first, then strings one level inside nested arrays,
                    // so ["a", ["b","c"], "d"] gives a, d, b, c; other entry types and deeper
                    // nesting are ignored.
                    var labels = nsEvent.ObjectForKey(TelteVelConstants.Structure.Labels) as NSArray;
                    if (labels != null)
                    {
                        foreach (var item in labels.OfType<NSString>())
                        {
                            @event.Labels.Add(item.Content);
                        }
                        foreach (var item in labels.OfType<NSArray>())
                        {
                            foreach (var one in item.OfType<NSString>())
                            {
                                @event.Labels.Add(one.Content);
                            }
                        }
                    }

                    set.Events.Add(@event);
                }
            }
            return document;
        }

        /// <summary>
        /// An existing path ending in "metadata" is used as is; otherwise the path must be an
        /// existing directory ending in "pkg". For "Final.pkg", "Final.metadata" is looked up
        /// ignoring case, and failing that a single .metadata file in the folder is accepted; zero
        /// or several throw FileNotFoundException.
        /// </summary>
        private static string GetMedataFile(string pkgPath)
        {
            if (string.IsNullOrEmpty(pkgPath))
            {
                throw new ArgumentNullException(nameof(pkgPath));
            }

            // exact case sensitive comparison
            var isMetadataFile = pkgPath.EndsWith(TelteVelConstants.FileExtensions.Metadata) ? File.Exists(pkgPath) : false;
            if (isMetadataFile)
            {
                return pkgPath;
            }

            // exact case sensitive comparison
            var isPackage = pkgPath.EndsWith(TelteVelConstants.FileExtensions.Package) ? Directory.Exists(pkgPath) : false;
            if (isPackage == false)
            {
                throw new NotSupportedException("Can't resolve metadata from package");
            }

            var info = new DirectoryInfo(pkgPath);
            // Name minus Extension: "Final.pkg" has the extension ".pkg", leaving "Final".
            var packageName = info.Name.Substring(0, info.Name.Length - info.Extension.Length);

            // package can be renamed, however internal metadata is still the same from the original naming. 
            // as workaround - detect the only one metadata file inside package.
            var pkgMetadataFileInfo = (from f in info.GetFiles()
                                       where String.Compare(f.Name, packageName + "." + TelteVelConstants.FileExtensions.Metadata, StringComparison.InvariantCultureIgnoreCase) == 0
                                       select f).FirstOrDefault();

            if(pkgMetadataFileInfo == null)
            {
                Serilog.Log.Logger.Warning($"Can't find metadata file in package '{packageName}.{TelteVelConstants.FileExtensions.Metadata}'. Package is likely renamed.");

                var availableMetadataFiles = info.GetFiles().Where(f => String.Compare(f.Extension, "." + TelteVelConstants.FileExtensions.Metadata, StringComparison.InvariantCultureIgnoreCase) == 0).ToList();

                if (availableMetadataFiles.Count == 1)
                {
                    pkgMetadataFileInfo = availableMetadataFiles.First();
                    Serilog.Log.Logger.Information("Fallback to metadata file as only one in package '" + pkgMetadataFileInfo.Name + "'");
                }
            }

            if(pkgMetadataFileInfo == null)
                throw new FileNotFoundException($"Can't find metadata file in package");

            return pkgMetadataFileInfo.FullName;
        }

        /// <summary>
        /// Tries three sources in order, each inside a catch-all so an exception moves on to the
        /// next: the stored movie path, then fileName combined with the title plus ".mov", then the
        /// first .mov at the top of fileName whose name does not start with a dot. If all three
        /// fail it throws NotSupportedException.
        /// </summary>
        private static string? GetMasterVideoFile(string fileName, NSDictionary dict)
        {
            var fileValue = dict.ObjectForKey(TelteVelConstants.Package.MoviePath)?.ToString();
            var titleValue = dict.ObjectForKey(TelteVelConstants.Package.Title)?.ToString();
            try
            {
                if (Uri.IsWellFormedUriString(fileValue, UriKind.Absolute))
                {
                    // A well-formed absolute URI, such as a file URI, is turned into a local path
                    // before the existence check.
                    fileValue = new Uri(fileValue).LocalPath;
                }

                if (string.IsNullOrEmpty(fileValue) == false)
                {
                    FileInfo fileInfo = new FileInfo(fileValue);

                    if (fileInfo.Exists)
                    {
                        return fileInfo.FullName;
                    }
                }
            }
            catch { }

            //fallback to search in the package

            //try to find in package based on title
            try
            {
                var packedFileValue = Path.Combine(fileName, titleValue + ".mov");
                if (File.Exists(packedFileValue))
                {
                    return packedFileValue;
                }
            }
            catch { }

            //if not found try to find any media file in package
            try
            {
                // Directory.GetFiles returns names in no guaranteed order, so when several files
                // qualify, which one is picked is not fixed.
                var existFypeFound = from fn in Directory.GetFiles(fileName, "*.mov", SearchOption.TopDirectoryOnly)
                                     let fi = new FileInfo(fn)
                                     where fi.Name.StartsWith(".") == false
                                     select fn;

                string anyMediaFile = existFypeFound.FirstOrDefault();
                // File.Exists returns false for null, which covers a folder with no qualifying
                // file.
                if (File.Exists(anyMediaFile))
                {
                    return anyMediaFile;
                }
            }
            catch { }

            throw new NotSupportedException("Cannot resolve master movie file for package " + fileName);
        }

        /// <summary>
        /// Gives NaN for a missing key, a value that is not a number, or an integer number; only
        /// real numbers are read.
        /// </summary>
        private static double GetDoubleForKey(NSDictionary dict, string key)
        {
            var number = dict.ObjectForKey(key) as NSNumber;
            if (number != null && number.isReal())
            {
                return number.ToDouble();
            }
            return Double.NaN;
        }

        /// <summary>
        /// Gives 0 for a missing key, a value that is not a number, or a real number; only integers
        /// are read.
        /// </summary>
        private static int GetIntForKey(NSDictionary dict, string key)
        {
            var number = dict.ObjectForKey(key) as NSNumber;
            if (number != null && number.isInteger())
            {
                return number.ToInt();
            }
            return 0;
        }

        /// <summary>
        /// Gives null unless the value is a string.
        /// </summary>
        private static string? GetStringForKey(NSDictionary dict, string key)
        {
            var content = dict.ObjectForKey(key) as NSString;
            if (content != null)
            {
                return content.Content;
            }
            return null;
        }

        /// <summary>
        /// Gives the data value as Base64 text, or null when the key is absent or holds another
        /// type.
        /// </summary>
        private static string? GetBase64StringForKey(NSDictionary dict, string key)
        {
            var content = dict.ObjectForKey(key) as NSData;
            if (content != null)
            {
                return content.GetBase64EncodedData();
            }

            return null;
        }
    }
}
