/*
 * Builds content reports from metadata and validation constants, sends analytics about each one,
 * and writes reports to disk. The path overload reads the metadata and passes it on. The Metadata
 * overload fetches the validation constants, and the synchronous overload runs the analyzer. The
 * validation constants are static state shared by all callers. They are refreshed at most once per
 * 300 seconds of Time.time, behind a single-slot semaphore, and come from the backend unless the
 * network is in offline mode. Failures are logged and returned as null instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Common.Setup;
using SynergyXR.ContentProcessingModule.Analyzer;
using SynergyXR.ContentProcessingModule.ContentMetadata;
using SynergyXR.ContentProcessingModule.Util;
using SynergyXR.ContentProcessingModule.Validation;
using UnityEngine;
using BelvoTo.InternalBackend;
using BelvoTo.InternalBackend.Analytics;

using ContentType = SynergyXR.ContentProcessingModule.Types.ContentType;
using Photon.Pun;

namespace Pelberia.Common.PerformanceReport
{
    public static class ContentReportUtil
    {
        /// <summary>
        /// Starts as a default-constructed instance and is replaced only when a backend response
        /// parses successfully. GetLoadedValidationConstants returns it without triggering a
        /// refresh.
        /// </summary>
        private static ValidationConstants _validationConstants = new ValidationConstants();
        /// <summary>
        /// Holds the Time.time of the last refresh attempt, and 0 means never. It is set before the
        /// fetch, so a failed fetch still suppresses retries for 300 seconds.
        /// </summary>
        private static float _settingsLastReadTime = 0;
        private static readonly SemaphoreSlim _fetchingSettingsLock = new SemaphoreSlim(1, 1);

        public enum ContentReportGenerationReason
        {
            /// <summary>
            /// A ContentReportGeneratedEvent analytics event will be logged when generating a content
            /// report using this reason.
            /// </summary>
            ContentImported,
            /// <summary>
            /// A ContentReportGeneratedEvent analytics event will be logged when generating a content
            /// report using this reason.
            /// </summary>
            ContentReplaced,
            /// <summary>
            /// A ContentReportGeneratedEvent analytics event will be logged when generating a content
            /// report using this reason.
            /// </summary>
            SpaceReportRequested,
            /// <summary>
            /// Unlike ContentImported, ContentReplaced, and SpaceReportRequested, a 
            /// ContentReportGeneratedEvent analytics event will not be logged when generating a
            /// content report using this reason.
            /// </summary>
            OtherNonAnalyticsEvent,
            /// <summary>
            /// These four values are not OtherNonAnalyticsEvent, so the check in
            /// GenerateContentReport logs a ContentReportGenerated event for them as well.
            /// </summary>
            Import,
            Importing,
            UpdatingPreviousContentReport,
            GenerateSimpleDiagnosis
        }

        public static async Task<ContentReport> GenerateContentReport(string metadataPath, ContentType contentType, ContentReportGenerationReason contentReportGenerationReason)
        {
            try
            {
                // Also catches failures from ReadMetadata and from fetching the constants, and
                // turns them into a null report.
                return await GenerateContentReport(await MetadataUtil.ReadMetadata(metadataPath, contentType), contentReportGenerationReason);
            }
            catch (Exception e)
            {
                Debug.LogError($"[ContentProcessing] Error generating metadata for {contentType}: {metadataPath}");
                Debug.LogException(e);
                return null;
            }
        }
        
        public static async Task<ContentReport> GenerateContentReport(Metadata metadata, ContentReportGenerationReason contentReportGenerationReason)
        {
            var validationConstants = await GetValidationConstants();
            return GenerateContentReport(metadata, validationConstants, contentReportGenerationReason);
        }

        public static ContentReport GenerateContentReport(Metadata metadata, ValidationConstants validationConstants, ContentReportGenerationReason contentReportGenerationReason)
        {
            // Null metadata returns null without creating any analytics event.
            if (metadata == null)
            {
                return null;
            }

            try
            {
                var report = Analyzer.CreateContentReport(metadata, validationConstants);

                if (contentReportGenerationReason != ContentReportGenerationReason.OtherNonAnalyticsEvent)
                {
                    // The event is constructed and not kept; its payload carries the reason name,
                    // the report's runtime type name, its error and warning flags, and an
                    // analytics form of the report.
                    new CustomAnalyticsEvent("ContentReportGenerated", new Dictionary<string, object>
                    {
                        { "Reason", contentReportGenerationReason.ToString() },
                        { "Type", report.GetType().Name },
                        { "HasErrors", report.HasErrors() },
                        { "HasWarnings", report.HasWarnings() },
                        { "Report", AnalyticsUtil.GetAnalyticsObject(report) },
                    });
                }

                return report;
            }
            catch (Exception e)
            {
                new CustomAnalyticsEvent("ContentReportGenerationError", new Dictionary<string, object> {{ "ErrorMessage", e.Message }, { "Exception", global::Pelberia.Logger.SynergyLogger.FormatExceptionAsString(e) }});
                Debug.LogError($"[ContentProcessing] Error generating content report for: {metadata.ContentName}");
                Debug.LogException(e);
            }

            return null;
        }

        public static async Task WriteReport(ContentReport report, string path)
        {
            // Writes the JSON next to the given path, swapping only the extension, so
            // "dir/model.glb" becomes "dir/model.metadata". An existing file there is overwritten.
            var metadataPath = Path.ChangeExtension(path, ".metadata");
            var reportJson = global::BelvoTo.UnityUtil.JsonHelper.ToJson(report);
            await File.WriteAllTextAsync(metadataPath, reportJson);
        }

        public static ValidationConstants GetLoadedValidationConstants()
        {
            return _validationConstants;
        }

        /// <summary>
        /// Example trace: the first call at Time.time 10 refreshes and records 10; a call at 200
        /// returns the cache because 200 &lt; 310; a call at 320 refreshes again. Callers queued on
        /// the semaphore see the new timestamp once it is released and return the cache. If the
        /// lock is not obtained within 30000 ms, the current constants are returned without a
        /// refresh.
        /// </summary>
        public static async Task<ValidationConstants> GetValidationConstants()
        {
            var lockTaken = false;
            try
            {
                lockTaken = await _fetchingSettingsLock.WaitAsync(30000);
                if (!lockTaken)
                    return _validationConstants;

                if (_settingsLastReadTime > 0 && Time.time < _settingsLastReadTime + 300) // Don't fetch settings again, if we already have valid constants (or if another instance of this method invocation already got the loned)
                    return _validationConstants;
                _settingsLastReadTime = Time.time;

                // Runs before the fetch, so the executable paths are set even when offline or when
                // the fetch fails.
                InitializeConstants();
                await FetchSettingsFromServer();
            }
            finally
            {
                // Safe release of the lock
                try
                {
                    // The semaphore is released only if this call acquired it. A timed-out wait
                    // must not increase its count.
                    if (lockTaken)
                        _fetchingSettingsLock.Release();
                }
                catch (Exception)
                {
                    // ignored
                }
            }

            return _validationConstants;
        }

        private static async Task FetchSettingsFromServer()
        {
            // In offline mode the existing constants are kept unchanged.
            if (PhotonNetwork.OfflineMode)
                return;
            try
            {
                Debug.Log($"[ContentProcessing] Fetching validation constants from backend");

                using var httpClient = SXRHTTP.NewHttpClient();

                var response = await httpClient.GetAsync(BackendEnvironmentSetup.GetStorageUrl("/api/v3/settings/validation-constants"));
                // The field is reassigned only if the parse returns; an exception leaves the
                // previous constants in place.
                _validationConstants = ValidationConstantsParser.ParseValidationConstants(await USBackendTools.UnpackResponseString(response));
            }
            catch (Exception e)
            {
                Debug.LogError($"[ContentProcessing] Failed to fetch settings from server: {e.Message}");
                Debug.LogException(e);
            }
        }

        /// Initialize constants that aren't stored in the backend
        private static void InitializeConstants()
        {
            // Sets the static executable paths that MetadataGenerator uses, resolved per platform
            // by PlatformSpecificSetup.
            MetadataGenerator.NodeContentProcessingExecutablePath = PlatformSpecificSetup.GetContentProcessingBinaryPath("milarex-node-content-processing");
            MetadataGenerator.FfprobeExecutablePath = PlatformSpecificSetup.GetContentProcessingBinaryPath("ffprobe");
        }
    }
}
