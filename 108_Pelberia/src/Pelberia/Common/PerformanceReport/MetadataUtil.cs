/*
 * Generates, reads, writes and checks JSON metadata kept beside a content file, in a sibling file
 * with the same name and a .metadata extension. EnsureMetadata drives the common path: it checks
 * that the file exists, reads it to compare its version, and when the file is missing or stale
 * calls GenerateMetadata with writing enabled. GenerateMetadata runs the generator, writes through
 * WriteMetadata and records an analytics event. ParseMetadata picks the concrete metadata subclass
 * from the content type. Most failures become log entries and null or false results, but the
 * synchronous read and the parse switch throw.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;
using SynergyXR.ContentProcessingModule.ContentMetadata;
using SynergyXR.ContentProcessingModule.Types;
using SynergyXR.ContentProcessingModule.Util;
using UnityEngine;
using BelvoTo.InternalBackend.Analytics;
using BelvoTo.UnityUtil;
using Pelberia.Logger;

namespace Pelberia.Common.PerformanceReport
{
    public static class MetadataUtil
    {
        public static async Task<Metadata> GenerateMetadata(string contentPath, ContentType contentType,
            MetadataGenerationReason metadataGenerationReason, bool writeToDisk = false)
        {
            try
            {
                var metadata = await MetadataGenerator.Generate(contentPath, contentType);

                if (writeToDisk)
                {
                    // WriteMetadata logs its own errors and returns false, and that result is not
                    // checked here, so a failed write still ends in the success event and a
                    // returned object.
                    await WriteMetadata(metadata, contentPath);
                }

                // Log event
                new CustomAnalyticsEvent("MetadataGenerated", new Dictionary<string, object>
                {
                    {"Reason", metadataGenerationReason.ToString()},
                    {"Type", metadata.ContentType.ToString()},
                    {"Metadata", (Dictionary<string, object>)AnalyticsUtil.GetAnalyticsObject(metadata)},
                });

                return metadata;
            }
            catch (Exception ex)
            {
                // Any failure above ends here, including a generator error or a failed cast of the
                // analytics object to a dictionary, so callers get null instead of an exception.
                new CustomAnalyticsEvent("MetadataGenerationError", new Dictionary<string, object>
                {
                    {"ErrorMessage", ex.Message},
                    {"Exception", SynergyLogger.FormatExceptionAsString(ex)},
                });

                Debug.LogError($"[ContentProcessing] Error generating metadata for {contentType}: {contentPath}");
                Debug.LogException(ex);
                return null;
            }
        }

        public static async Task EnsureMetadata(string path, ContentType contentType)
        {
            // Existence alone is not enough: the stored file must also parse and carry version 4
            // or later.
            var metadataExists = HasMetadata(path);

            if (metadataExists)
            {
                metadataExists = await IsMetadataVersionUpToDate(path, contentType);
            }

            // Valid metadata exists, skipping
            if (metadataExists)
            {
                return;
            }

            // Log generation
            Debug.Log($"[ContentProcessing] Generating missing metadata for {contentType}: {path}");
            // Regeneration overwrites the stale file under the MetadataMigrated reason. Its null
            // result on failure is discarded, so this method does not report failure.
            await GenerateMetadata(path, contentType, MetadataGenerationReason.MetadataMigrated, true);
        }

        public static Metadata ReadMetadataSync(string path)
        {
            // Unlike ReadMetadata, this neither checks existence nor catches, so a missing file or
            // bad JSON throws to the caller.
            var metadataJsonString = File.ReadAllText(Path.ChangeExtension(path, ".metadata"));
            // The first pass only reads ContentType from the base type, and the text is then
            // parsed again as the matching subclass.
            var metadataTmp = JsonHelper.FromJson<Metadata>(metadataJsonString);
            return ParseMetadata(metadataJsonString, metadataTmp.ContentType);
        }

        public static async Task<Metadata> ReadMetadata(string path, ContentType contentType)
        {
            if (!HasMetadata(path))
            {
                Debug.LogWarning($"[ContentProcessing] No metadata for {contentType}: {path}");
                return null;
            }

            try
            {
                var metadataJsonString = await File.ReadAllTextAsync(Path.ChangeExtension(path, ".metadata"));
                // An unknown content type makes ParseMetadata throw, and that is caught below like
                // a read error.
                return ParseMetadata(metadataJsonString, contentType);
            }
            catch (Exception)
            {
                Debug.LogWarning($"[ContentProcessing] Could not read metadata for {contentType}: {path}");
                return null;
            }
        }

        public static Metadata ParseMetadata(string jsonString, ContentType contentType)
        {
            // Each known content type maps to its own subclass, so the caller gets the subclass
            // fields filled; for example, Video yields a VideoMetadata.
            switch (contentType)
            {
                case ContentType.Procedure:
                    return JsonHelper.FromJson<ProcedureMetadata>(jsonString);
                case ContentType.Model:
                    return JsonHelper.FromJson<ModelMetadata>(jsonString);
                case ContentType.Image:
                    return JsonHelper.FromJson<ImageMetadata>(jsonString);
                case ContentType.Video:
                    return JsonHelper.FromJson<VideoMetadata>(jsonString);
                case ContentType.Audio:
                    return JsonHelper.FromJson<AudioMetadata>(jsonString);
                case ContentType.Document:
                    return JsonHelper.FromJson<DocumentMetadata>(jsonString);
                case ContentType.Environment:
                    return JsonHelper.FromJson<EnvironmentMetadata>(jsonString);
                default:
                    throw new Exception($"Unknown metadata type: {contentType}");
            }
        }

        public static bool WriteMetadataSync(Metadata metadata, string path)
        {
            try
            {
                var filePath = Path.ChangeExtension(path, ".metadata");
                // Uses the same serializer settings as the async writer, and null values are
                // written out instead of skipped.
                var json = JsonHelper.ToJson(metadata, true, TypeNameHandling.Auto, NullValueHandling.Include);

                File.WriteAllText(filePath, json);
                return true;
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
                return false;
            }
        }

        public static async Task<bool> WriteMetadata(Metadata metadata, string path)
        {
            try
            {
                var filePath = Path.ChangeExtension(path, ".metadata");
                var json = JsonHelper.ToJson(metadata, true, TypeNameHandling.Auto, NullValueHandling.Include);

                await File.WriteAllTextAsync(filePath, json);
                return true;
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
                return false;
            }
        }

        public static bool HasMetadata(string path)
        {
            // Path.ChangeExtension adds the missing dot, so this names the same file the readers
            // and writers use.
            return File.Exists(Path.ChangeExtension(path, "metadata"));
        }

        private static async Task<bool> IsMetadataVersionUpToDate(string path, ContentType contentType)
        {
            var metadata = await ReadMetadata(path, contentType);
            if (metadata == null)
            {
                return false;
            }

            // A Version below 4 counts as outdated; for example, version 3 triggers regeneration
            // in EnsureMetadata.
            return metadata.Version >= 4;
        }

        /// <summary>
        /// Values reach analytics by name through ToString, so renaming one changes the reported
        /// Reason string.
        /// </summary>
        public enum MetadataGenerationReason
        {
            MetadataMigrated,
            ContentImported,
            ContentReplaced,
            Import,
            UpdatingPreviousMetadata,
            UserReplacedContent,
        }
    }
}
