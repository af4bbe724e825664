/*
 * Builds a ProcedureMetadata summary for a procedure. It reads the stored metadata of each model,
 * image, video and audio file the procedure references and adds up memory, download size and
 * render counts. Paths come from the player's LocalizedLoader and metadata comes from
 * MetadataUtil, so files must be resolvable through that loader. UpdateContentMemoryEstimates
 * writes per-file memory figures back onto model and video configurations. CreateMissingMetadata
 * asks MetadataUtil to ensure a metadata file exists for each file the loader finds. Every method
 * awaits one file at a time, in sequence.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Pelberia.Common.PerformanceReport;
using SynergyXR.ContentProcessingModule.ContentMetadata;
using SynergyXR.ContentProcessingModule.Types;
using UnityEngine;
using BelvoTo.ContentSystem;
using ContentType = SynergyXR.ContentProcessingModule.Types.ContentType;

namespace Pelberia.Common.Procedures.Analyzer
{
    public static class ProcedureMetadataGenerator
    {
        /// <summary>
        /// A flat 50 MiB (52,428,800 bytes) is added once to every procedure estimate, on top of
        /// the per-file figures.
        /// </summary>
        private const long ProcedureMemoryOverhead = 50 * 1024 * 1024; // Possible overhead of around 50MB needs to be considered

        /// <summary>
        /// Totals start at zero and grow per file. A file whose metadata can't be read as the
        /// expected type is skipped and adds nothing. Example: one model using 10 MiB and one image
        /// using 2 MiB give a MemoryUsage of 50 + 10 + 2 = 62 MiB.
        /// </summary>
        public static async Task<ProcedureMetadata> CreateMetadata(Procedure procedure, ProcedurePlayer procedurePlayer)
        {
            ProcedureMetadata metadata = new ProcedureMetadata
            {
                ContentType = ContentType.Procedure,
                ContentName = procedure.Title,
                DownloadSize = 0,
                MemoryUsage = 0,
                MimeType = "procedure/sxrp",
                ProcedureVersion = procedure.Version,
                TotalSteps = procedure.StepGroups.Sum(sg => sg.Steps.Count),
                UniqueFiles = procedure.ContentConfigurations.Count + procedure.Sounds.Count + procedure.Images.Count + procedure.Videos.Count,
                TotalTriangles = 0,
                TotalDrawCalls = 0,
            };
            metadata.MemoryUsage += ProcedureMemoryOverhead;

            // Each loop walks a copy of the procedure's list, so changes made to that list while
            // an await is pending don't break the enumeration.
            foreach (var contentConfig in new List<ContentConfiguration>(procedure.ContentConfigurations))
            {
                // Only models are summed from ContentConfigurations; images, videos and audio come
                // from their own lists below.
                if (contentConfig.ContentType != BelvoTo.ContentSystem.ContentType.Model)
                {
                    Debug.LogWarning("[ProcedureAnalyzer] Content in the list of content configurations is not of type 'Model' and will be ignored.");
                    continue;
                }

                // The `is` pattern drops both a null result and metadata of another type.
                if (await MetadataUtil.ReadMetadata(procedurePlayer.LocalizedLoader.GetContentPath(contentConfig.FileName, BelvoTo.ContentSystem.ContentType.Model).path, ContentType.Model) is ModelMetadata modelMetadata)
                {
                    metadata.Models.Add(modelMetadata);
                    metadata.TotalTriangles += modelMetadata.TriangleCount;
                    metadata.TotalDrawCalls += modelMetadata.DrawCallCount;
                    metadata.TotalInstances += modelMetadata.InstanceCount;
                    metadata.MemoryUsage += modelMetadata.MemoryUsage;
                    metadata.DownloadSize += modelMetadata.DownloadSize;
                }
            }

            foreach (ImageContentConfiguration image in new List<ImageContentConfiguration>(procedure.Images))
            {
                if (await MetadataUtil.ReadMetadata(procedurePlayer.LocalizedLoader.GetImagePath(image.FileName).path, ContentType.Image) is ImageMetadata imageMetadata)
                {
                    metadata.Images.Add(imageMetadata);
                    metadata.MemoryUsage += imageMetadata.MemoryUsage;
                    metadata.DownloadSize += imageMetadata.DownloadSize;
                }
            }

            foreach (VideoContentConfiguration video in new List<VideoContentConfiguration>(procedure.Videos))
            {
                if (await MetadataUtil.ReadMetadata(procedurePlayer.LocalizedLoader.GetContentPath(video.FileName, BelvoTo.ContentSystem.ContentType.Video).path, ContentType.Video) is VideoMetadata videoMetadata)
                {
                    metadata.Videos.Add(videoMetadata);
                    metadata.MemoryUsage += videoMetadata.MemoryUsage;
                    metadata.DownloadSize += videoMetadata.DownloadSize;
                }
            }

            foreach (AudioContentConfiguration audio in new List<AudioContentConfiguration>(procedure.Sounds))
            {
                bool pathRetrieved;
                string audioPath;
                // Text-generated audio is looked up as a voice file by its UID with the prefix
                // removed; other audio is looked up by file name. Either way the file is only read
                // when the loader reports that the path was found.
                if (!audio.GenerateFromText)
                {
                    (pathRetrieved, audioPath) = procedurePlayer.LocalizedLoader.GetAudioPath(audio.FileName);
                }
                else
                {
                    (pathRetrieved, audioPath) = procedurePlayer.LocalizedLoader.GetVoicePath(ProcedureIDSet.RemovePrefix(audio.UID));
                }

                if (pathRetrieved)
                {
                    if (await MetadataUtil.ReadMetadata(audioPath, ContentType.Audio) is AudioMetadata audioMetadata)
                    {
                        metadata.Audio.Add(audioMetadata);
                        metadata.MemoryUsage += audioMetadata.MemoryUsage;
                        metadata.DownloadSize += audioMetadata.DownloadSize;
                    }
                }
            }

            return metadata;
        }

        /// <summary>
        /// Models are processed first, then videos, one at a time; image and audio configurations
        /// are left unchanged.
        /// </summary>
        public static async Task UpdateContentMemoryEstimates(Procedure procedure, ProcedurePlayer procedurePlayer)
        {
            await UpdateConfigMemoryEstimates(procedure, procedurePlayer, procedure.ContentConfigurations, ContentType.Model);
            await UpdateConfigMemoryEstimates(procedure, procedurePlayer, procedure.Videos, ContentType.Video);
        }

        /// <summary>
        /// Each configuration's MemoryUsage is overwritten with the value from its metadata, or
        /// with 0 when none can be read. A configuration whose path can't be found keeps its old
        /// value and only logs a warning. The path is looked up with the configuration's own
        /// ContentType, while the metadata is read as contentType.
        /// </summary>
        private static async Task UpdateConfigMemoryEstimates<T>(Procedure procedure, ProcedurePlayer procedurePlayer, System.Collections.Generic.List<T> configs, ContentType contentType) where T : ContentConfiguration
        {
            foreach (T configuration in configs)
            {
                var (pathRetrieved, path) = procedurePlayer.LocalizedLoader.GetContentPath(configuration.FileName, configuration.ContentType);
                if (!pathRetrieved)
                {
                    Debug.LogWarning($"[ProcedureAnalyzer] Could not find {contentType} content configuration file: {configuration.FileName}");
                    continue;
                }

                Metadata metadata = await MetadataUtil.ReadMetadata(path, contentType);

                configuration.MemoryUsage = metadata?.MemoryUsage ?? 0;
            }
        }

        /// <summary>
        /// The Select queries are lazy, so each path is resolved only when its loop below
        /// enumerates it, between the awaited EnsureMetadata calls. Files the loader doesn't find
        /// are skipped silently. The rest are processed in order: models, images, videos, then
        /// audio.
        /// </summary>
        public static async Task CreateMissingMetadata(Procedure procedure, ProcedurePlayer procedurePlayer)
        {
            // Get available content, image, video and audio paths
            var contentPaths = procedure.ContentConfigurations.Select(configuration => procedurePlayer.LocalizedLoader.GetContentPath(configuration.FileName, configuration.ContentType));
            var imagePaths = procedure.Images.Select(image => procedurePlayer.LocalizedLoader.GetImagePath(image.FileName));
            var videoPaths = procedure.Videos.Select(video => procedurePlayer.LocalizedLoader.GetContentPath(video.FileName, video.ContentType));
            var audioPaths = procedure.Sounds.Select(sound => {
                if (sound.GenerateFromText)
                {
                    return procedurePlayer.LocalizedLoader.GetVoicePath(ProcedureIDSet.RemovePrefix(sound.UID));
                }
                else
                {
                    return procedurePlayer.LocalizedLoader.GetAudioPath(sound.FileName);
                }
            });

            // Create metadata files for items, that don't have metadata
            foreach (var (exists, path) in contentPaths)
            {
                if (exists)
                {
                    await MetadataUtil.EnsureMetadata(path, ContentType.Model);
                }
            }

            foreach (var (exists, path) in imagePaths)
            {
                if (exists)
                {
                    await MetadataUtil.EnsureMetadata(path, ContentType.Image);
                }
            }

            foreach (var (exists, path) in videoPaths)
            {
                if (exists)
                {
                    await MetadataUtil.EnsureMetadata(path, ContentType.Video);
                }
            }

            foreach (var (exists, path) in audioPaths)
            {
                if (exists)
                {
                    await MetadataUtil.EnsureMetadata(path, ContentType.Audio);
                }
            }
        }
    }
}
