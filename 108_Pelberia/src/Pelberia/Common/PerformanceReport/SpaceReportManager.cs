/*
 * Generates a report for a whole content space from a singleton MonoBehaviour. GenerateReport lets
 * only one run happen at a time through a semaphore and loads the validation constants first. It
 * then gathers metadata for procedures, models, images, videos and documents from the space's
 * permanent viewers, sorted by title and de-duplicated by file id, and finally for the first
 * environment viewer. Each file's metadata is requested from the storage manager through a
 * callback that is bridged to a Task. Missing, failed or unparseable metadata is replaced by a
 * fallback built from the setup's title and file info. The lists go to SpaceAnalyzer, and the
 * result is reported through analytics events; any failure returns null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using BelvoTo.ContentSystem;
using BelvoTo.ContentSystem.Viewers;
using SynergyXR.ContentProcessingModule.Analyzer;
using SynergyXR.ContentProcessingModule.ContentMetadata;
using UnityEngine;
using BelvoTo.InternalBackend;
using BelvoTo.InternalBackend.Analytics;
using BelvoTo.Utilities;
using SynergyXR.ContentProcessingModule.Util;

namespace Pelberia.Common.PerformanceReport
{
    using ContentType = SynergyXR.ContentProcessingModule.Types.ContentType;

    public class SpaceReportManager : MonoSingleton<SpaceReportManager>
    {
        /// <summary>
        /// True only while a run holds the lock; it is cleared in the finally block before the lock
        /// is released.
        /// </summary>
        public bool IsGeneratingReport { get; private set; }

        private readonly SemaphoreSlim _generateReportLock = new SemaphoreSlim(1, 1);

        public async Task<SpaceReport> GenerateReport(ContentSpace contentSpace)
        {
            // On timeout this returns before the try block, so the flag is not set and the
            // unacquired semaphore is not released.
            if (!await _generateReportLock.WaitAsync(30000))
            {
                Debug.LogWarning("Timed out waiting for another report to finish");
                return null;
            }
            IsGeneratingReport = true;

            try
            {
                var validationConstants = await ContentReportUtil.GetValidationConstants();

                // The types are awaited one after another, and within each type the files are
                // fetched one at a time.
                var procedureMetadata = await GetMetadataFromContent(contentSpace, () => new ProcedureMetadata { ContentType = ContentType.ProcedureFile });
                var modelMetadata = await GetMetadataFromContent(contentSpace, () => new ModelMetadata { ContentType = ContentType.ModelFile });
                var imageMetadata = await GetMetadataFromContent(contentSpace, () => new ImageMetadata { ContentType = ContentType.ImageFile });
                var videoMetadata = await GetMetadataFromContent(contentSpace, () => new VideoMetadata { ContentType = ContentType.VideoFile });
                var documentMetadata = await GetMetadataFromContent(contentSpace, () => new DocumentMetadata { ContentType = ContentType.DocumentFile });
                // Null when the space has no environment viewer or no file info; it is still
                // passed to the analyzer.
                var environmentMetadata = await GetEnvironmentMetadata(contentSpace);

                var report = SpaceAnalyzer.CreateReport(procedureMetadata, modelMetadata, imageMetadata, videoMetadata, documentMetadata, environmentMetadata, validationConstants);

                // A null report is turned into an exception so that the catch block logs it and
                // sends the SpaceReportGenerationError event.
                if (report == null)
                {
                    throw new Exception("Generating report failed");
                }

                new CustomAnalyticsEvent("SpaceReportGenerated", new Dictionary<string, object>
                {
                    { "Reason", ContentReportUtil.ContentReportGenerationReason.SpaceReportRequested.ToString() },
                    { "Type", report.GetType().Name },
                    { "HasErrors", report.HasErrors() },
                    { "HasWarnings", report.HasWarnings() },
                    { "Report", AnalyticsUtil.GetAnalyticsObject(report) },
                });

                return report;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                new CustomAnalyticsEvent("SpaceReportGenerationError", new Dictionary<string, object> {{ "ErrorMessage", e.Message }, { "Exception", global::Pelberia.Logger.SynergyLogger.FormatExceptionAsString(e) }});
                return null;
            }
            finally
            {
                // This point is reached only after the lock was acquired, since the timeout path
                // returned earlier.
                IsGeneratingReport = false;
                _generateReportLock.Release();
            }
        }

        /// <summary>
        /// The factory is called once to find the content type and again for each viewer, so every
        /// file gets its own fallback object. The content type is then mapped to the content
        /// system's enum, for example ProcedureFile to Procedure.
        /// </summary>
        private async Task<List<T>> GetMetadataFromContent<T>(ContentSpace contentSpace, Func<T> getFallbackMetadata) where T : Metadata
        {
            var metadataList = new List<T>();

            foreach (var viewer in GetSortedViewersOfType(GetContentSystemContentType(getFallbackMetadata().ContentType), contentSpace, true))
            {
                var setups = viewer.GetContentSetups();
                if (setups == null || setups.Count == 0)
                {
                    Debug.LogWarning("No content setups for viewer");
                    continue;
                }

                var fallbackMetadata = getFallbackMetadata();
                // Only the first setup's file is used for each viewer.
                var backendFileInfo = viewer.GetContentSetups().First().File;
                FillFallbackMetadataFromBackendFileInfo(viewer, fallbackMetadata);
                metadataList.Add(await FetchMetadata(backendFileInfo, fallbackMetadata.ContentType, fallbackMetadata));
            }

            return metadataList;
        }

        private async Task<EnvironmentMetadata> GetEnvironmentMetadata(ContentSpace contentSpace)
        {
            // Only the first environment viewer is considered. Its file info comes from the child
            // setup's file when present, otherwise from the setup's own file.
            var environmentViewer = contentSpace.GetEnvironmentViewers()?.FirstOrDefault();
            if (environmentViewer == null)
            {
                return null;
            }

            var environmentSetup = environmentViewer.GetContentSetups().FirstOrDefault();
            var backendFileInfo = environmentSetup?.ChildSetup?.File ?? environmentSetup?.File;
            if (backendFileInfo == null)
            {
                return null;
            }

            var defaultMetadata = new EnvironmentMetadata { ContentType = ContentType.Environment };
            FillFallbackMetadataFromBackendFileInfo(environmentSetup, backendFileInfo, defaultMetadata);
            var environmentMetadata = await FetchMetadata(environmentSetup.File, defaultMetadata.ContentType, defaultMetadata);
            // After the fetch, DownloadSize and ContentName are overwritten from that file info
            // and the setup title, whatever the fetched metadata contained.
            environmentMetadata.DownloadSize = backendFileInfo.fileSize;
            environmentMetadata.ContentName = environmentSetup.GetDisplayTitle();

            return environmentMetadata;
        }

        private void FillFallbackMetadataFromBackendFileInfo(IContentViewer viewer, Metadata shallowMetadata)
        {
            var setup = viewer.GetContentSetups().First();
            FillFallbackMetadataFromBackendFileInfo(setup, setup.File, shallowMetadata);
        }

        private void FillFallbackMetadataFromBackendFileInfo(ContentSetup contentSetup, BackendFileInfo backendFileInfo, Metadata shallowMetadata)
        {
            // Every fallback gets Version -1. Download size and memory usage become 0 when the
            // file info or its metadata is null.
            shallowMetadata.Version = -1;
            shallowMetadata.ContentName = contentSetup.GetDisplayTitle();
            shallowMetadata.DownloadSize = backendFileInfo?.fileSize ?? 0;
            shallowMetadata.MemoryUsage = backendFileInfo?.MetaData?.MemoryUsage ?? 0;
        }

        /// Tries to fetch metadata from the backend using the given backendFileInfo. If unable to
        /// find or parse the metadata, falls back on fallbackMetadata.
        private async Task<T> FetchMetadata<T>(BackendFileInfo backendFileInfo, ContentType contentType, T fallbackMetadata) where T : Metadata
        {
            // The TaskCompletionSource turns the success and error callbacks into an awaitable
            // result. The error callback yields null, and the `??` below also covers a parse that
            // produced a different type than T.
            try
            {
                var tcs = new TaskCompletionSource<T>();
                ContentSpaceManager.Instance.StorageManager.GetContentMetadata(backendFileInfo, bytes =>
                {
                    T metadata = ParseMetadata(bytes, contentType, fallbackMetadata);
                    tcs.SetResult(metadata);
                }, error =>
                {
                    Debug.LogWarning(error);
                    tcs.SetResult(null);
                });

                await tcs.Task;

                return tcs.Task.Result ?? fallbackMetadata;
            }
            catch (Exception e)
            {
                Debug.LogWarning(e);
                return fallbackMetadata;
            }
        }

        /// Tries to parse the given bytes into the based on the content type. If unable to
        /// parse the data, falls back on fallbackMetadata.
        private T ParseMetadata<T>(byte[] bytes, ContentType contentType, T fallbackMetadata) where T : Metadata
        {
            try
            {
                // The bytes are decoded with Encoding.Default. The `as T` cast returns null rather
                // than throwing when the parsed type is not T.
                return MetadataUtil.ParseMetadata(Encoding.Default.GetString(bytes), contentType) as T;
            }
            catch (Exception e)
            {
                Debug.LogWarning(e);
                return fallbackMetadata;
            }
        }

        /// <summary>
        /// With unique set, only the first viewer per file id is kept in sorted order, so viewers
        /// with ids A, B, A in that order keep A and B.
        /// </summary>
        private List<IContentViewer> GetSortedViewersOfType(BelvoTo.ContentSystem.ContentType contentType, ContentSpace contentSpace, bool unique)
        {
            var viewers = GetSortedViewersOfType(contentType, contentSpace);
            if (!unique) 
                return viewers;

            var result = new List<IContentViewer>();
            var seen = new HashSet<string>();
            foreach (var viewer in viewers)
            {

                var setups = viewer.GetContentSetups();
                if (setups == null || setups.Count == 0)
                {
                    Debug.LogWarning("No content setups for viewer");
                    continue;
                }
                string id = setups.First().File.id;
                if (seen.Contains(id))
                    continue;

                result.Add(viewer);
                seen.Add(id);
            }
            return result;
        }

        private List<IContentViewer> GetSortedViewersOfType(BelvoTo.ContentSystem.ContentType contentType, ContentSpace contentSpace)
        {
            // Keeps viewers of the requested type that have setups and orders them by the first
            // setup file's display title. OrderBy is stable, so equal titles keep their original
            // order.
            return contentSpace.GetPermanentViewers()
                .Where(e => e.GetContentType() == contentType)
                .Where(e => e.GetContentSetups() != null && e.GetContentSetups().Count > 0)
                .OrderBy(e => e.GetContentSetups().First().File.GetDisplayTitle())
                .ToList();
        }

        private BelvoTo.ContentSystem.ContentType GetContentSystemContentType(ContentType contentType)
        {
            switch (contentType)
            {
                case ContentType.ModelFile:
                    return BelvoTo.ContentSystem.ContentType.Model3D;
                case ContentType.ImageFile:
                    return BelvoTo.ContentSystem.ContentType.Image;
                case ContentType.DocumentFile:
                    return BelvoTo.ContentSystem.ContentType.Document;
                case ContentType.VideoFile:
                    return BelvoTo.ContentSystem.ContentType.Video;
                case ContentType.Environment:
                    return BelvoTo.ContentSystem.ContentType.Environment;
                case ContentType.ProcedureFile:
                    return BelvoTo.ContentSystem.ContentType.Procedure;
                // Any other processing type maps to None, which then selects viewers whose type is
                // None.
                default:
                    return BelvoTo.ContentSystem.ContentType.None;
            }
        }
    }
}
