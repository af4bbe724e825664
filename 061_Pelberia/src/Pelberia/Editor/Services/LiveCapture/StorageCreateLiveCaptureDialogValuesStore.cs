/*
 * Remembers the last values used in the Create Live Capture and Create Import Edit dialogs as JSON
 * in one named storage entry. Both Save overloads write that same entry, so whichever dialog saved
 * last decides its content. Each Load method reads only the properties it knows by name and gives
 * fixed fallbacks to any it cannot find. Loads return null when the entry is absent or unreadable,
 * and Save and Load do their work through Task.Run.
 */
using Newtonsoft.Json;
using Serilog;
using Pelberia.Data.Storage;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Model;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Services.LiveCapture.DialogValues;
using Pelberia.Editor.Model.Events;
using System;
using System.Threading.Tasks;

namespace Pelberia.Editor.Services.LiveCapture
{
    internal class StorageCreateLiveCaptureDialogValuesStore : ICreateLiveCaptureDialogValuesStore
    {
        /// <summary>
        /// Assigned on first use by the Logger property.
        /// </summary>
        private ILogger _logger;
        private readonly IStorageManager _storageManager;
        private readonly string _appIdentity;

        /// <summary>
        /// The context comes from GetType(), so a derived class logs under its own type name.
        /// </summary>
        protected ILogger Logger => _logger ?? (_logger = Log.ForContext(GetType()));

        /// <summary>
        /// The one storage key used by every Save, Load and Clear here; for example, appIdentity
        /// "Editor" gives "Editor.LastCreateLiveCaptureValues".
        /// </summary>
        protected string FileName => _appIdentity + ".LastCreateLiveCaptureValues";

        public StorageCreateLiveCaptureDialogValuesStore(string appIdentity,
            IStorageManager storageManager)
        {
            _appIdentity = appIdentity ?? throw new ArgumentNullException(nameof(appIdentity));
            _storageManager = storageManager ?? throw new ArgumentNullException(nameof(storageManager));
        }

        /// <summary>
        /// Deletes the entry synchronously, which drops the saved values of both dialogs at once.
        /// </summary>
        public void Clear()
        {
            _storageManager.Delete(FileName);
        }

        public Task Save(CreateLiveCaptureDialogValues values)
        {
            // The lambda returns a Task, so Task.Run picks its Func<Task> overload and unwraps it:
            // the returned task completes when SaveData returns and faults if SaveData throws.
            return Task.Run(() =>
            {
                // The anonymous object fixes the JSON property names to these member names.
                // LoadLiveCaptureValues must use identical names, or a renamed property silently
                // loads as its fallback.
                var content = JsonConvert.SerializeObject(
                    new
                    {
                        values.GameType,
                        values.DoUploadToCloud,
                        values.Source,
                        values.AudioSource,
                        values.IsLivePreviewEnabled,
                        values.IsCreateEditEnabled,
                        values.CapturePerformanceEnabled,
                        values.RemoteRtmpServerUrl,
                        values.RemoteRtspServerUrl,
                        values.CaptureAction,
                        values.PanelPlacement
                    }
                );

                _storageManager.SaveData(FileName, content);

                return Task.CompletedTask;
            });
        }

        public Task Save(CreateImportEditDialogValues values)
        {
            return Task.Run(() =>
            {
                // This writes to the same FileName as the live capture overload. A later live
                // capture load then finds only GameType, DoUploadToCloud and IsCreateEditEnabled
                // and falls back for the rest.
                var content = JsonConvert.SerializeObject(
                    new
                    {
                        values.GameType,
                        values.DoUploadToCloud,
                        values.IsCreateEditEnabled,
                        values.IsPreviewMuted,
                        values.IsIncludeAudio,
                        values.IsTransmux,
                        values.ConvertToHls
                    }
                );

                _storageManager.SaveData(FileName, content);

                return Task.CompletedTask;
            });
        }

        public Task<CreateLiveCaptureDialogValues> LoadLiveCaptureValues()
        {
            return Task.Run(() =>
            {
                // A missing entry yields null, not a defaulted object. This check sits outside the
                // try, so a failure in Exists faults the task instead of being logged.
                if (!_storageManager.Exists(FileName))
                    return Task.FromResult<CreateLiveCaptureDialogValues>(null);

                try
                {
                    var content = _storageManager.LoadData(FileName);
                    // Template for DeserializeAnonymousType: nullable members stay null when the
                    // JSON lacks a property, which lets the mapping below tell missing values from
                    // stored ones.
                    var values = new
                    {
                        GameType = (GameType?)null,
                        DoUploadToCloud = (bool?)null,
                        Source = (string)null,
                        AudioSource = (string)null,
                        IsLivePreviewEnabled = (bool?)null,
                        IsCreateEditEnabled = (bool?)null,
                        CapturePerformanceEnabled = (bool?)null,
                        RemoteRtmpServerUrl = (string)null,
                        RemoteRtspServerUrl = (string)null,
                        CaptureAction = (CaptureAction?)null,
                        PanelPlacement = (PanelPlacement?)null
                    };

                    // If this returns null, every field below takes its fallback.
                    var deserialized = JsonConvert.DeserializeAnonymousType(content, values);

                    // Not every fallback is a zero value: IsCreateEditEnabled becomes true,
                    // CaptureAction CreateTimeline, PanelPlacement ShowOnlyLivePanel, and the
                    // strings empty. GameType and the other flags take their default values.
                    var result = new CreateLiveCaptureDialogValues
                    {
                        GameType = deserialized?.GameType ?? default,
                        DoUploadToCloud = deserialized?.DoUploadToCloud ?? default,
                        Source = deserialized?.Source ?? string.Empty,
                        AudioSource = deserialized?.AudioSource ?? string.Empty,
                        IsLivePreviewEnabled = deserialized?.IsLivePreviewEnabled ?? default,
                        IsCreateEditEnabled = deserialized?.IsCreateEditEnabled ?? true,
                        CapturePerformanceEnabled = deserialized?.CapturePerformanceEnabled ?? default,
                        RemoteRtmpServerUrl = deserialized?.RemoteRtmpServerUrl ?? string.Empty,
                        RemoteRtspServerUrl = deserialized?.RemoteRtspServerUrl ?? string.Empty,
                        CaptureAction = deserialized?.CaptureAction ?? CaptureAction.CreateTimeline,
                        PanelPlacement = deserialized?.PanelPlacement ?? PanelPlacement.ShowOnlyLivePanel
                    };

                    return Task.FromResult(result);
                }
                catch (Exception)
                {
                    Logger.Warning("Cannot load Create Live Capture dialog values from Storage. Failed to read contents.");
                }

                return Task.FromResult<CreateLiveCaptureDialogValues>(null);
            });
        }

        public Task<CreateImportEditDialogValues> LoadImportEditValues()
        {
            return Task.Run(() =>
            {
                // Same rule as LoadLiveCaptureValues for a missing entry: null rather than
                // defaults.
                if (!_storageManager.Exists(FileName))
                    return Task.FromResult<CreateImportEditDialogValues>(null);

                try
                {
                    var content = _storageManager.LoadData(FileName);

                    // IsTransmux is a plain bool here, so a missing property reads as false, and
                    // its ?? below acts only when deserialized itself is null.
                    var values = new
                    {
                        GameType = (GameType?)null,
                        DoUploadToCloud = (bool?)null,
                        IsCreateEditEnabled = (bool?)null,
                        IsPreviewMuted = (bool?)null,
                        IsIncludeAudio = (bool?)null,
                        IsTransmux = false,
                        ConvertToHls = (bool?)null
                    };

                    var deserialized = JsonConvert.DeserializeAnonymousType(content, values);

                    // Worked case: after a live capture Save, only GameType, DoUploadToCloud and
                    // IsCreateEditEnabled are found. IsPreviewMuted and IsTransmux come out false,
                    // while IsIncludeAudio and ConvertToHls come out true.
                    var result = new CreateImportEditDialogValues
                    {
                        GameType = deserialized?.GameType ?? default,
                        DoUploadToCloud = deserialized?.DoUploadToCloud ?? default,
                        IsCreateEditEnabled = deserialized?.IsCreateEditEnabled ?? true,
                        IsPreviewMuted = deserialized?.IsPreviewMuted ?? default,
                        IsIncludeAudio = deserialized?.IsIncludeAudio ?? true,
                        IsTransmux = deserialized?.IsTransmux ?? false,
                        ConvertToHls = deserialized?.ConvertToHls ?? true,
                    };

                    return Task.FromResult(result);
                }
                catch (Exception)
                {
                    Logger.Warning("Cannot load Create Import Edit dialog values from Storage. Failed to read contents.");
                }

                return Task.FromResult<CreateImportEditDialogValues>(null);
            });
        }
    }
}
