using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Synergy.Modules.PopupSystem;
using SynergyXR.ContentProcessingModule;
using SynergyXR.ContentProcessingModule.Types;
using SynergyXR.ContentProcessingModule.Validation;
using ContentMetadata = SynergyXR.ContentProcessingModule.ContentMetadata;
using UnityEngine;
using BelvoTo.InternalBackend.Analytics;
using BelvoTo.Utilities;
using Pelberia.Logger;

namespace Pelberia.Common.PerformanceReport
{
    /// <summary>
    /// Provides centralized content validation for the platform, checking files and metadata
    /// against the validation constants.
    /// </summary>
    public static class ContentGatekeeper
    {
        /// <summary>
        /// Validates a file at the specified <paramref name="filePath"/> and <paramref name="contentType"/>.<br/>
        /// </summary>
        /// <param name="filePath">Where the file should be imported from.</param>
        /// <param name="contentType">What type of content this file should represent.</param>
        /// <returns></returns>
        public static async Task<bool> ValidateFile(string filePath, ContentType contentType)
        {
            // Any exception rejects the file. Validation failing is treated the same as invalid
            // content.
            try
            {
                var validationConstants = await ContentReportUtil.GetValidationConstants();
                // Content types without a validator yield null. A null result is treated below as
                // a rejection with an unknown error.
                ValidationResult validationResult = contentType switch
                {
                    ContentType.Model => new ModelValidation(validationConstants.ModelValidation).ImportValidateFile(
                        filePath),
                    ContentType.Image => new ImageValidation(validationConstants.ImageValidation).ImportValidateFile(
                        filePath),
                    ContentType.Video => new VideoValidation(validationConstants.VideoValidation).ImportValidateFile(
                        filePath),
                    ContentType.Audio => new AudioValidation(validationConstants.AudioValidation).ImportValidateFile(
                        filePath),
                    ContentType.Document => new DocumentValidation(validationConstants.DocumentValidation)
                        .ImportValidateFile(filePath),
                    _ => null
                };

                if (validationResult is not { Valid: true })
                {
                    // Constructing the event is what records it. The instance is not kept.
                    new CustomAnalyticsEvent("ContentGatekeeper", new Dictionary<string, object>
                    {
                        { "Reason", "Rejected" },
                        { "ContentType", contentType.ToString() },
                        { "FileExtension", Path.GetExtension(filePath) },
                        { "Errors", string.Join("\n", validationResult?.Errors ?? new List<string>()) }
                    });
                    // A null error list becomes "Unknown error" in ShowValidationError.
                    ShowValidationError(validationResult?.Errors);

                    return false;
                }

                return true;
            }
            catch (Exception e)
            {
                // If validation crashes, we stop the import to be safe
                new CustomAnalyticsEvent("ContentGatekeeperFile", new Dictionary<string, object>
                {
                    { "Reason", "Error" },
                    { "Error", e.Message },
                    { "Exception", SynergyLogger.FormatExceptionAsString(e) }
                });
                Debug.LogError($"$[ContentProcessing] Error validating {contentType}: {filePath}");
                Debug.LogException(e);
                return false;
            }
        }

        /// <summary>
        /// Validates the <paramref name="metadata"/> of a file of the given <paramref name="contentType"/>.<br/>
        /// Currently only models are validated.
        /// </summary>
        /// <param name="metadata">Metadata of the file that was exported.</param>
        /// <param name="contentType">Which type of content the file was classified as.</param>
        /// <returns></returns>
        public static async Task<bool> ValidateMetadata(ContentMetadata.Metadata metadata, ContentType contentType)
        {
            try
            {
                var validationConstants = await ContentReportUtil.GetValidationConstants();
                ValidationResult validationResult;
                // Only models have metadata rules. The cast throws for other metadata types, and
                // the catch turns that into a rejection.
                if (contentType == ContentType.Model)
                {
                    // Checked against DefaultLimits from the same constants.
                    validationResult = new ModelValidation(validationConstants.ModelValidation)
                        .ImportValidateMetadata((ContentMetadata.ModelMetadata)metadata,
                            validationConstants.ModelValidation.DefaultLimits);
                }
                else
                {
                    // Currently we only validate models
                    return true;
                }

                if (validationResult is not { Valid: true })
                {
                    new CustomAnalyticsEvent("ContentGatekeeperMetadata", new Dictionary<string, object>
                    {
                        { "Reason", "Rejected" },
                        { "ContentType", contentType.ToString() },
                        { "FileExtension", metadata.ContentName},
                        { "Errors", string.Join("\n", validationResult?.Errors ?? new List<string>()) }
                    });
                    ShowValidationError(validationResult?.Errors);

                    return false;
                }

                return true;
            }
            catch (Exception e)
            {
                // If validation crashes, we stop the import to be safe
                new CustomAnalyticsEvent("ContentGatekeeper", new Dictionary<string, object>
                {
                    { "Reason", "Error" },
                    { "Error", e.Message },
                    { "Exception", SynergyLogger.FormatExceptionAsString(e) }
                });
                Debug.LogError($"$[ContentProcessing] Error validating {contentType}: {metadata.ContentName}");
                Debug.LogException(e);
                return false;
            }
        }

        /// <summary>
        /// Show a popup for the errors, modify the error text so that it's easier to read.
        /// </summary>
        /// <param name="errors">A list of errors that should be shown.</param>
        public static void ShowValidationError(List<string> errors)
        {
            // A single error is shown as is. Several errors get a header line, one error per line,
            // with the trailing newline trimmed.
            if (errors == null)
                errors = new List<string> { "Unknown error" };

            string errorText = errors.Count == 1 ? errors[0] : $"The following issues were encountered while validating the file:\n{errors.Aggregate("", (current, error) => current + error + "\n").TrimEnd()}";

            // Needs a PopupManager instance in the scene to show the warning.
            PopupManager popupManager = MonoSingleton<PopupManager>.Instance;

            RequestPopupSettings popupSettings = new RequestPopupSettings
            {
                Header = "Import issues",
                Message = errorText,
                MessageType = PopupManager.MessageType.Warning,
                OverridePosition = CanvasPosition.Forward,
                Buttons = new List<PopupButton>()
                {
                    new PopupButton("Ok")
                }
            };

            popupManager.CallRequestPopup(popupSettings);
        }
    }
}
