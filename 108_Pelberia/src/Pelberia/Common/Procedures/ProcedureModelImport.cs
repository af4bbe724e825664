/*
 * Imports, replaces and edits 3D model content for the procedure editor, using a photo booth
 * preview and a content configuration window. Backend downloads, local file picks, the static
 * ProcessFileForImport entry and NewEmptyElement all lead into OnModelImported; every path except
 * NewEmptyElement and EditConfiguration first goes through ImportFile/DoImportFile, which
 * validate, process, describe and load the model. OnModelImported records the new or replaced
 * configuration on the window manager's undo stack and opens the configuration window, while
 * EditConfiguration opens the same window for an existing entry. Saving or closing that window
 * runs End, which either collapses or rolls back every undo level above _baseUndoLevel, then
 * restores the editor windows and sets Mode back to None. Init must run first, and InitFromTracker
 * must run before an import or edit because it supplies the trackers, player and content cache.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Common.CVI;
using SynergyXR.ContentProcessingModule;
using SynergyXR.ContentProcessingModule.Analyzer;
using SynergyXR.ContentProcessingModule.ContentMetadata;
using SynergyXR.ContentProcessingModule.Types;
using Pelberia.Common.JsonEditor;
using Pelberia.Common.PerformanceReport;
using Pelberia.Common.Setup;
using Pelberia.Common.Undo;
using Synergy.Modules.PopupSystem;
using Synergy.StateManager;
using UnityEngine;
using BelvoTo.ContentSystem;
using BelvoTo.ContentSystem.Viewers;
using BelvoTo.InternalBackend;
using BelvoTo.InternalBackend.Analytics;
using BelvoTo.ModelImportExport;
using BelvoTo.UnityUtil;
using BelvoTo.Utilities;
using AbstractModelImportExport = BelvoTo.ModelImportExport.AbstractModelImportExport;
using ContentType = BelvoTo.ContentSystem.ContentType;
using ProcessingContentType = SynergyXR.ContentProcessingModule.Types.ContentType;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

namespace Pelberia.Common.Procedures
{
    public class ProcedureModelImport : MonoBehaviour
    {
        /// <summary>
        /// Observable holder for the import mode; Init publishes it so other code can react while
        /// an import or edit is in progress.
        /// </summary>
        public class ModelImportState : StateHolder<ModelImportState>
        {
            /// <summary>
            /// Starts at None. InitFromTracker sets it, and it goes back to None when a flow
            /// finishes or is abandoned.
            /// </summary>
            public StateField<ImportMode> Mode = new StateField<ImportMode>(ImportMode.None, "ImportMode ");
        }

        /// <summary>
        /// Within this class only ImportVariant, ReplaceVariant and None are set directly (in
        /// ProcessFileGeneral and on exits); the other values come from callers of InitFromTracker
        /// or the state's observers.
        /// </summary>
        public enum ImportMode
        {
            None,
            Edit,
            ImportCommon,
            ReplaceCommon,
            ImportVariant,
            ReplaceVariant
        }

        [SerializeField]
        private ProcedureContentConfigurationWindow _contentConfigurationWindow = null;

        [SerializeField]
        private ModelProcessingSettingsPopup _modelProcessingSettingsPopupPrefab = null;

        [SerializeField]
        private SynergyPopup _openManagerPopupPrefab = null;

        private ProcedureEditor _procedureEditor;

        private ModelImportState _importState = new ModelImportState();
        public ModelImportState State => _importState;

        /// <summary>
        /// Window manager that also owns the undo stack every record in this class is pushed to.
        /// </summary>
        private JsonEditorManager _manager;
        private ModelPhotoBoothController _photoBoothController;
        private ProcedureContentUtility _procedureContentUtility = null;

        /// <summary>
        /// Looked up by configuration UID to get an instantiated model; assigned only in
        /// InitFromTracker, so edits and imports depend on that call.
        /// </summary>
        private ContentCache _contentCache = null;

        /// <summary>
        /// When adding, the new configuration's index is read from this tracker's nested tracker
        /// count; ProcessFileGeneral leaves it null when replacing.
        /// </summary>
        private TypeInstanceTracker _listTracker = null;
        /// <summary>
        /// Tracker of the single entry being replaced or edited; its last undo-id segment is parsed
        /// as that entry's list index.
        /// </summary>
        private TypeInstanceTracker _entryTracker = null;


        /// <summary>
        /// Undo level captured before this session's records. End undoes down to it on discard or
        /// collapses everything above it on save.
        /// </summary>
        private int _baseUndoLevel;

        private ProcedureContentConfigurationWindow _configurationWindowObject;

        /// <summary>
        /// Record returned by SaveFileAsConfiguration; ModifyInstanceNameRecord acts only when it
        /// is an InsertActionRecord, i.e. new content was added.
        /// </summary>
        private ActionRecord _newContentRecord;

        private ProcedureViewer _viewer;
        /// <summary>
        /// Used by CreateContentConfiguration for unique names and ID registration.
        /// </summary>
        private ProcedurePlayer _player;


        /// <summary>
        /// Must be called before anything else, since every flow dereferences the editor, window
        /// manager and photo booth stored here. The booth starts hidden.
        /// </summary>
        public void Init(ProcedureEditor procedureEditor)
        {
            _procedureEditor = procedureEditor;
            _manager = procedureEditor.WindowManager;
            _photoBoothController = _procedureEditor.ContentPhotoBooth;
            _importState.Publish();
            _photoBoothController.Hide();
        }

        /// <summary>
        /// Re-reads the viewer, player and cache from the state singletons on each call, so they
        /// follow the procedure that is current at import time.
        /// </summary>
        public void InitFromTracker(TypeInstanceTracker listTracker, TypeInstanceTracker entryTracker,
            ImportMode mode)
        {
            _importState.Mode.Set(mode);
            _listTracker = listTracker;
            _entryTracker = entryTracker;

            _viewer = SynergyStateManager.GetSingleton<ProcedureManagerState>().CurrentProcedureViewer;
            _player = (_viewer.GetProcedurePlayer());

            _contentCache = SynergyStateManager.GetSingleton<InternalProcedureManagerState>().ContentCache.Value;
        }

        /// <summary>
        /// With the backend, a picked file goes to ReplaceFromBackend and closing the browser
        /// resets Mode to None. Locally, the configuration is passed as the old one, so
        /// DoImportFile treats the import as a replace.
        /// </summary>
        public async void PromptToOverwriteConfiguration(ContentConfiguration configurationObject, bool useBackend,
            string locale)
        {
            if (useBackend)
            {
                CommonWristMenuSetup.ContentThumbnailBrowserInstance.OpenBrowser(ContentType.SynergyModel3d, true,
                    file => { ReplaceFromBackend(file, configurationObject, locale); }, false,
                    () =>
                    {
                        //Closed
                        _importState.Mode.Set(ImportMode.None);
                    });
            }
            else
            {
                TriggerFileImport("Select a replacement 3D model", locale, configurationObject);
            }
        }

        /// <summary>
        /// No old configuration is passed on either path, so the result is added as a new
        /// configuration.
        /// </summary>
        public async void PromptToImportNewConfiguration(bool useBackend, string locale)
        {
            if (useBackend)
            {
                TriggerBackendImport(locale);
            }
            else
            {
                TriggerFileImport("Select a new 3D model", locale);
            }
        }

        /// <summary>
        /// The selected file goes to AddContentFromBackend. Unlike the replace browser, no close
        /// callback is passed here.
        /// </summary>
        private void TriggerBackendImport(string locale)
        {
            CommonWristMenuSetup.ContentThumbnailBrowserInstance.OpenBrowser(ContentType.SynergyModel3d, true,
                f => { AddContentFromBackend(f, locale); }, false);
        }

        /// <summary>
        /// A null download result ends the call quietly. The sanitised display title, minus its
        /// extension, becomes the base name for the processed output.
        /// </summary>
        public async void ReplaceFromBackend(BackendFileInfo file, ContentConfiguration configurationObject,
            string locale)
        {
            (var contentFile, _) = await ProcedureFileUtils.DownloadContentFileToTemp(file);
            if (contentFile == null)
            {
                return;
            }

            string safeEditedName = FileUtil.GetSafeFilename(file.GetDisplayTitle());

            var variantInfo = VariantInfo.FromWorkspace(locale, file);
            await ImportFile(contentFile,
                Path.GetFileNameWithoutExtension(safeEditedName), locale, configurationObject, variantInfo);
        }

        /// <summary>
        /// The picker offers .glb and .fbx. A cancelled pick leaves modelFile empty, and
        /// DoImportFile then resets Mode and returns. A null name lets processing choose the output
        /// name.
        /// </summary>
        private async void TriggerFileImport(string selectTitle, string locale,
            ContentConfiguration oldConfiguration = null)
        {
            var modelFile = await ProcedureContentUtility.PromptForContent(selectTitle,
                "Models", ".glb", ".fbx");
            VariantInfo variantInfo = null;
            if (!string.IsNullOrEmpty(modelFile))
            {
                variantInfo = VariantInfo.FromLocal(locale, Path.GetFileName(modelFile));
            }

            await ImportFile(modelFile, null, locale, oldConfiguration, variantInfo);
        }

        /// <summary>
        /// If oldContentName is non-null and the tracker holds a ContentConfiguration, this is a
        /// replace: the tracker becomes the entry tracker and the mode is ReplaceVariant. Otherwise
        /// the tracker becomes the list tracker and the mode is ImportVariant. For example, a
        /// non-null name on a tracker whose value is not a configuration still imports as new.
        /// </summary>
        private async Task ProcessFileGeneral(TypeInstanceTracker tracker, string oldContentName, string contentFile,
            string contentName, string locale, VariantInfo variantInfo)
        {
            var oldConfiguration = oldContentName != null ? tracker.Value as ContentConfiguration : null;
            var isReplace = oldConfiguration != null;

            InitFromTracker(isReplace ? null : tracker, isReplace ? tracker : null,
                isReplace ? ImportMode.ReplaceVariant : ImportMode.ImportVariant);

            // Callers may omit variant info for local files; it is then built from the file's
            // short name.
            if (variantInfo == null && !string.IsNullOrEmpty(contentFile))
            {
                var shortFileName = Path.GetFileName(contentFile);
                variantInfo = VariantInfo.FromLocal(locale, shortFileName);
            }

            await ImportFile(contentFile, contentName, locale, oldConfiguration,
                variantInfo);
        }


        /// <summary>
        /// Builds a model from a bare GameObject by exporting it to a temporary .glb. It skips
        /// validation and processing and calls OnModelImported with locale "common" and no old
        /// configuration, so the result is always added. The list tracker must already be set
        /// through InitFromTracker.
        /// </summary>
        public async Task NewEmptyElement()
        {
            var fileNameOptions = new List<PopupButton>
            {
                new PopupButton("Cancel"),
                new PopupButton("Create")
            };

            var name = await MonoSingleton<PopupManager>.Instance.CallInputPopupAsync("Name the empty element",
                "Empty", PopupManager.MessageType.Input,
                fileNameOptions, SynergyPopup.ColorTheme.Lavender, "ProcedureModelImport_NewEmptyElement");
            // A null result means the popup was dismissed without creating.
            if (name == null)
            {
                return;
            }

            // Full validation (sanitization and uniqueness) will occur when creating the configuration.
            // Just pre-sanitize.

            name = FileUtil.GetSafeFilename(name);
            // The spinner is captured by the local ClearEmptyImport rather than stored in
            // _progressPopup, so ClearPhotoboothAndPopup does not close it.
            var emptyImportProgressPopup = MonoSingleton<PopupManager>.Instance.CallProgressSpinner("Creating empty");
            _photoBoothController.Show();
            _photoBoothController.SetModelObject(_photoBoothController.ContentLocation.gameObject);
            var modelObject = new GameObject("Empty");

            var tmpDir = ProcedureContentUtility.GetEmptyTempPath();
            Directory.CreateDirectory(tmpDir);
            var tmpFilePath = Path.Combine(tmpDir, name + ".glb");
            // On export failure the temporary object is destroyed and the booth is cleared, but
            // Mode is left unchanged.
            if (!await MonoSingleton<ModelImportExportSingleton>.Instance.Importer.ExportModelAsync(modelObject,
                    tmpFilePath, (_, _) => { }))
            {
                Debug.LogError("Failed to export empty model");
                Object.Destroy(modelObject);
                ClearEmptyImport();
                return;
            }

            var metadata = (await MetadataUtil.GenerateMetadata(tmpFilePath, ProcessingContentType.SynergyModel3d,
                MetadataUtil.MetadataGenerationReason.ContentImported)) as ModelMetadata;
            // Only the type and metadata are filled, so this report is built without running the
            // analyzer.
            var modelContentReport = new ModelContentReport()
            {
                ContentType = ProcessingContentType.SynergyModel3d,
                Metadata = metadata
            };

            // The booth is cleared before the handoff because OnModelImported shows it again and
            // sets its own model object.
            ClearEmptyImport();

            await OnModelImported(tmpFilePath, modelObject, null, metadata, modelContentReport, "common", null);

            #region local method

            void ClearEmptyImport()
            {
                _photoBoothController.SetModelObject(null);
                _photoBoothController.Hide();
                emptyImportProgressPopup.ClosePopup();
            }

            #endregion
        }


        /// <summary>
        /// Opens the configuration window on an existing entry, using a clone of its cached model
        /// in the photo booth. It relies on InitFromTracker having set _entryTracker and
        /// _contentCache.
        /// </summary>
        public async Task EditConfiguration(ContentConfiguration configurationObject)
        {
            // Edit the model:
            Debug.Log("EditConfiguration " + configurationObject.FileName);

            GameObject original = _contentCache.GetInstantiatedGameObject(configurationObject.UID);
            // Without a cached instance there is nothing to preview, so the edit is abandoned and
            // Mode is reset.
            if (null == original)
            {
                Debug.LogError("DisplayContentConfigurationSimple: Could not get configuration gameobject from cache",
                    this);
                State.Mode.Set(ImportMode.None);
                return;
            }

            Debug.Log("EditConfiguration got go " + original.name);

            _photoBoothController.Show();
            Debug.Log("EditConfiguration showed photoboothcontroller");
            // Get content from the cache
            var temporaryContentObject = ModelCleaner.RegisteredInstantiate(original, null, true);
            Debug.Log("EditConfiguration before hierarchy search ");
            Debug.Log("TemporaryContentObject for edit " + temporaryContentObject.ToStringHierarchy());
            Debug.Log("EditConfiguration after hierarchy search ");
            temporaryContentObject.name = configurationObject.FileName;
            temporaryContentObject.SetActive(true);
            // GetContentPath returns a found flag and a path for the current locale; the content
            // report is generated only when a file exists, otherwise the window receives null.
            var gotPath = _procedureEditor.CurrentLivePlayer.LocalizedLoader.GetContentPath(configurationObject.FileName, configurationObject.ContentType);
            var hasVariantFile = gotPath.Item1;
            var variantModelFile = gotPath.Item2;
            var contentReport = !hasVariantFile
                ? null
                : await ContentReportUtil.GenerateContentReport(variantModelFile,
                    ProcessingContentType.SynergyModel3d,
                    ContentReportUtil.ContentReportGenerationReason.OtherNonAnalyticsEvent) as ModelContentReport;

            _photoBoothController.SetModelObject(temporaryContentObject);

            // The menu stays blocked until CloseWindows unblocks it.
            _procedureEditor.ManagerState.BlockMenuUI.Set(true);

            _manager.HideAllWindows();
            // Spawn window at root of content configuration and register callback
            var proc = _procedureEditor.CurrentLivePlayer.State.Procedure;
            var window = await _manager.SpawnNewWindow(_procedureEditor.WindowTop,
                _procedureEditor.MainWindowBottom, _contentConfigurationWindow,
                ContentSaveCallback, proc);
            _configurationWindowObject = window as ProcedureContentConfigurationWindow;

            // The baseline is taken before the dummy record. End therefore prompts only when the
            // level exceeds baseline + 1, meaning the user changed something beyond that record.
            _baseUndoLevel = _manager.Undo.CurrentLevel;
            var dummyAction = new DummyRecord(_entryTracker);
            // An invalid dummy record is skipped, leaving the level at the baseline.
            if (dummyAction.Valid)
            {
                _manager.Undo.RecordAndPerformAction(dummyAction);
            }

            var currentChain = _entryTracker.GetUndoIdChain();
            // The last undo-id segment is the entry's list index. int.Parse throws if it is not
            // numeric.
            var index = int.Parse(currentChain[currentChain.Count - 1]);

            _configurationWindowObject.SetEditContentObject(index, configurationObject, contentReport,
                _baseUndoLevel);

            // The close button routes to End(false), which prompts if there are unsaved changes.
            _configurationWindowObject.OnCloseButtonClicked += OnContentWindowCloseClicked;
        }


        /// <summary>
        /// Catches any exception from the import pipeline so an async void caller does not lose it.
        /// It logs the exception, resets Mode and clears the booth and the current progress popup.
        /// </summary>
        private async Task ImportFile(string modelFile, string nameWithoutExt, string locale,
            ContentConfiguration oldConfiguration, VariantInfo variantInfo)
        {
            try
            {
                await DoImportFile(modelFile, nameWithoutExt, locale, oldConfiguration, variantInfo);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                State.Mode.Set(ImportMode.None);
                ClearPhotoboothAndPopup();
            }
        }

        /// <summary>
        /// Stages run in order: reject empty or FBX paths, validate the file, ask for processing
        /// settings, process into a temp folder, generate metadata and a content report, validate
        /// them, let the user accept errors, then load the model. Each rejection resets Mode to
        /// None and returns.
        /// </summary>
        private async Task DoImportFile(string modelFile, string nameWithoutExt, string locale,
            ContentConfiguration oldConfiguration, VariantInfo variantInfo)
        {
            if (String.IsNullOrEmpty(modelFile))
            {
                _importState.Mode.Set(ImportMode.None);
                return;
            }

            // Created lazily and reused across imports.
            if (null == _procedureContentUtility)
            {
                _procedureContentUtility = new ProcedureContentUtility();
            }

            // The check ignores case, so "Pump.FBX" is also rejected; the user is offered the
            // Manager instead and the import ends.
            if (string.Equals(Path.GetExtension(modelFile), ".fbx", StringComparison.OrdinalIgnoreCase))
            {
                await ShowFBXPromptAsync();
                _importState.Mode.Set(ImportMode.None);
                return;
            }

            // Stored in the field so ClearPhotoboothAndPopup and the progress callbacks can reach
            // whichever spinner is current.
            _progressPopup = MonoSingleton<PopupManager>.Instance.CallProgressSpinner("Validating");
            if (!await ContentGatekeeper.ValidateFile(modelFile, ProcessingContentType.SynergyModel3d))
            {
                _progressPopup.ClosePopup();
                _importState.Mode.Set(ImportMode.None);
                return;
            }

            _progressPopup.ClosePopup();
            // Button index 0 is Cancel and 1 is Import; the custom prefab supplies the settings
            // UI.
            var selection = await MonoSingleton<PopupManager>.Instance.CallRequestPopupAsync(
                new RequestPopupSettings
                {
                    Header = "Model import",
                    MessageType = PopupManager.MessageType.Input,
                    BlockingBackgroundSettings = new BlockingBackgroundSettings
                        { DisplayBlockingBackground = true },
                    OverridePosition = CanvasPosition.Center,
                    Buttons = new List<PopupButton>
                    {
                        new PopupButton("Cancel"), new PopupButton("Import", null, StylableButton.ColorTheme.PrimaryBlue)
                    },
                    PrefabOverride = _modelProcessingSettingsPopupPrefab
                });
            // The chosen settings are read from a static on the popup type after it closes.
            SynergyXR.ContentProcessingModule.Types.ModelProcessingSettings modelProcessingSettings =
                ModelProcessingSettingsPopup.Settings;
            if (selection == 0)
            {
                _importState.Mode.Set(ImportMode.None);
                return;
            }

            // Variant info carries the processing settings so they are stored with the
            // configuration.
            if (variantInfo != null)
            {
                variantInfo.ModelProcessingSettings = modelProcessingSettings;
            }

            var popupMessage = "Processing model:\n";
            _progressPopup =
                MonoSingleton<PopupManager>.Instance.CallProgressSpinner(popupMessage);
            var tmpDir = ProcedureContentUtility.GetEmptyTempPath();
            // CreateDirectory does nothing if the folder already exists.
            Directory.CreateDirectory(tmpDir);

            _photoBoothController.Show();

            // Progress text is wrapped in noparse so rich-text tags inside processing messages
            // show literally, at 70% size under the header line.
            _photoBoothController.SetModelObject(_photoBoothController.ContentLocation.gameObject);
            (var outputPath, var pathError) = await _procedureContentUtility.ProcessSingleContentFileAsync(
                modelFile, tmpDir, nameWithoutExt, modelProcessingSettings,
                (s, v) => _progressPopup.ThreadSafeSetText(popupMessage + "<size=70%><noparse>" + s + "</noparse></size>"));
            // An empty output path means processing failed. pathError is shown when present;
            // otherwise ShowValidationError gets null.
            if (string.IsNullOrEmpty(outputPath))
            {
                ClearPhotoboothAndPopup();
                ContentGatekeeper.ShowValidationError(string.IsNullOrEmpty(pathError)
                    ? null
                    : new List<string>() { pathError });
                _importState.Mode.Set(ImportMode.None);
                return;
            }

            // Replacement changes the reasons passed to metadata and report generation, e.g.
            // UserReplacedContent and GenerateSimpleDiagnosis instead of ContentImported and
            // Importing.
            bool replace = oldConfiguration != null;

            _progressPopup.SetText("Validating");
            var metadata =
                await MetadataUtil.GenerateMetadata(outputPath, ProcessingContentType.SynergyModel3d,
                    replace
                        ? MetadataUtil.MetadataGenerationReason.UserReplacedContent
                        : MetadataUtil.MetadataGenerationReason.ContentImported);
            var modelMetadata = metadata as ModelMetadata;
            var contentReport = (await ContentReportUtil.GenerateContentReport(modelMetadata,
                replace ? ContentReportUtil.ContentReportGenerationReason.GenerateSimpleDiagnosis : ContentReportUtil.ContentReportGenerationReason.Importing)) as ModelContentReport;

            // Null here covers both a failed report and one that is not a ModelContentReport,
            // because of the "as" cast.
            if (contentReport == null)
            {
                ContentGatekeeper.ShowValidationError(new List<string> { "Failed to generate content report for the model." });
                ClearPhotoboothAndPopup();
                State.Mode.Set(ImportMode.None);
                return;
            }

            if (!await ContentGatekeeper.ValidateMetadata(modelMetadata,
                    ProcessingContentType.SynergyModel3d))
            {
                ClearPhotoboothAndPopup();
                State.Mode.Set(ImportMode.None);
                return;
            }


            // Errors do not stop the import by themselves; the user can choose to continue in the
            // error dialog.
            if (contentReport.HasErrors())
            {
                if (!await _procedureEditor.ShowContentImportErrorAsync(contentReport))
                {
                    ClearPhotoboothAndPopup();
                    State.Mode.Set(ImportMode.None);
                    return;
                }
            }


            var (succeeded, go, exportException) =
                await MonoSingleton<ModelImportExportSingleton>.Instance.Importer.LoadModelAsync(outputPath,
                    (s, _) => { _progressPopup.SetText("Opening\n" + s); });
            // The booth and popup are cleared before the success check, so they close on both
            // outcomes.
            ClearPhotoboothAndPopup();
            if (!succeeded)
            {
                var error = exportException != null
                    ? $"Failed to load model: {exportException.Message}"
                    : $"Failed to load model: Unknown error";
                ContentGatekeeper.ShowValidationError(new List<string>() { error });
                State.Mode.Set(ImportMode.None);
                return;
            }

            // From here the loaded object and report are handled the same way for new and replaced
            // content.
            await OnModelImported(outputPath, go, oldConfiguration, modelMetadata, contentReport, locale,
                variantInfo);
        }

        /// <summary>
        /// Assumes _progressPopup has been assigned by an earlier stage.
        /// </summary>
        void ClearPhotoboothAndPopup()
        {
            _progressPopup.ClosePopup();
            _photoBoothController.SetModelObject(null);
            _photoBoothController.Hide();
        }


        /// <summary>
        /// The most recent spinner; each stage replaces it.
        /// </summary>
        SynergyPopup _progressPopup;

        /// <summary>
        /// Index 0 is Cancel. Any other choice creates an analytics event and opens the portal URL
        /// for the current backend environment.
        /// </summary>
        async Task ShowFBXPromptAsync()
        {
            var selection = await MonoSingleton<PopupManager>.Instance.CallRequestPopupAsync(
                new RequestPopupSettings
                {
                    Header = "FBX not supported",
                    Message = "You can upload and convert FBX models to GLB through the Manager. Open the Manager now?",
                    MessageType = PopupManager.MessageType.Input,
                    BlockingBackgroundSettings = new BlockingBackgroundSettings
                        { DisplayBlockingBackground = true },
                    Buttons = new List<PopupButton>()
                    {
                        new PopupButton("Cancel"),
                        new PopupButton("Open", null, StylableButton.ColorTheme.PrimaryBlue)
                    },
                    PrefabOverride = _openManagerPopupPrefab
                });

            if (selection == 0)
            {
                // Cancel
                return;
            }

            _ = new CustomAnalyticsEvent("WebManagerFromPB", new Dictionary<string, object>()
            {
                { "Opened", true }
            });
            OpenUrlHelper.OpenUrl(BackendEnvironmentSetup.GetPortalUrl());
        }


        /// <summary>
        /// Turns a loaded model into a saved configuration via undo records, prepares an optional
        /// comparison object for replacements, and opens the configuration window. The list tracker
        /// is needed when adding, and the entry tracker when replacing.
        /// </summary>
        private async Task OnModelImported(string filePath, GameObject go, ContentConfiguration oldConfiguration,
            ModelMetadata modelMetadata, ModelContentReport modelContentReport, string locale, VariantInfo variantInfo)
        {
            _photoBoothController.Show();

            // New content is appended, so its index is the current count (three entries give index
            // 3). A replace reuses the existing entry's index from its undo-id chain.
            int tracker = oldConfiguration == null
                ? _listTracker.NestedTrackers.Count
                : int.Parse(_entryTracker.GetUndoIdChain().Last());

            var currentProcedure = _procedureEditor.CurrentLivePlayer.State.Procedure.Value;

            // this component will destroy clones after the window manager
            // cleanes it up on exit prevnting cleared cache clones being destroyed
            go.AddComponent<ModelCleaner>().SetCleanMode(ModelCleaner.CleanupMode.PhotoBooth);
            // The PhotoBooth cleanup mode and cleaned names keep the loaded object's teardown and
            // naming consistent with cached clones.
            ModelCleaner.CleanNameRecursively(go.transform);


            // Baseline for this session. End compares against it, and the save record below is the
            // first level above it.
            _baseUndoLevel = _manager.Undo.CurrentLevel;
            ContentConfiguration newConfiguration = null;

            // Save new model file object meta data.
            _photoBoothController.CacheCurrentCamera();


            // Metadata is written next to the processed file before it is saved into the
            // configuration.
            await MetadataUtil.WriteMetadata(modelMetadata, filePath);

            GameObject comparisonObject = null;
            // Replacement builds a comparison object showing the existing common-locale model, so
            // the window can show the old model beside the new one.
            if (null != oldConfiguration)
            {
                Debug.Log("OnModelImported replace mode");
                //Replacing model
                LocalizedLoader loader = _procedureEditor.CurrentLivePlayer.LocalizedLoader;
                var gotCurrentPpath = loader.GetContentPath(oldConfiguration.FileName, oldConfiguration.ContentType);
                var hasCurrentFile = gotCurrentPpath.Item1;
                var currentFile = gotCurrentPpath.Item2;

                var gotCommonPath =
                    loader.GetContentPath(oldConfiguration.FileName, oldConfiguration.ContentType, "common");
                var hasCommonFile = gotCommonPath.Item1;
                var commonFile = gotCommonPath.Item2;

                // If the current locale already resolves to the common file (compared ignoring
                // case), the cached instance is the common model and is cloned. Its cleaner
                // switches to Regular mode because this clone is not owned by the photo booth.
                if (hasCurrentFile && hasCommonFile && string.Equals(currentFile, commonFile, StringComparison.OrdinalIgnoreCase))
                {
                    comparisonObject =
                        Object.Instantiate(_contentCache.GetInstantiatedGameObject(oldConfiguration.UID));
                    var modelCleaner = comparisonObject.GetComponent<ModelCleaner>();
                    modelCleaner?.SetCleanMode(ModelCleaner.CleanupMode.Regular);
                }
                else if (hasCommonFile)
                {
                    
                    // Import and clean comparison obj:
                    var (succeeded, goComparisonObject, _) = await MonoSingleton<ModelImportExportSingleton>
                        .Instance.Importer
                        .LoadModelAsync(commonFile, (_, _) => { });
                    // A failed load leaves comparisonObject null, and the window gets no
                    // comparison. The same happens when no common file exists.
                    if (succeeded)
                    {
                        comparisonObject = goComparisonObject;
                        comparisonObject.AddComponent<ModelCleaner>()
                            .SetCleanMode(ModelCleaner.CleanupMode.PhotoBooth);
                        ModelCleaner.CleanNameRecursively(comparisonObject.transform);
                    }
                }

                Debug.Log($"Created comparison obj {comparisonObject?.name}{comparisonObject?.transform.GetInstanceID()}");

                // The old file name is kept, so the replaced configuration stays under its
                // existing name.
                go.name = oldConfiguration.FileName;
                _newContentRecord = ProcedureContentConfigurationWindow.SaveFileAsConfiguration(oldConfiguration,
                    filePath, _listTracker, tracker.ToString(), _entryTracker, true, ref go, locale);
            }
            else
            {
                // Creating new model
                newConfiguration = CreateContentConfiguration(filePath, go, currentProcedure, modelMetadata);
                // The object takes the configuration's name, which GetUnusedObjectName may have
                // changed to avoid a clash.
                go.name = newConfiguration.FileName;
                // Auto colliders are computed on a throwaway clone, so the object being saved gets
                // no collider components; only the descriptions are kept.
                GameObject worldSpaceModelClone = Object.Instantiate(go);
                ProcedureColliderUtility.AddAutoColliders(worldSpaceModelClone.transform);
                newConfiguration.ColliderDescriptions =
                    ProcedureColliderUtility.GetColliderDescriptions(worldSpaceModelClone.transform, true);
                Object.Destroy(worldSpaceModelClone);
                // For new content, variant info goes straight onto the configuration. For
                // replacements it is applied afterwards through an undoable record.
                if (variantInfo != null)
                {
                    newConfiguration.SetVariantInfo(variantInfo);
                }

                _newContentRecord = ProcedureContentConfigurationWindow.SaveFileAsConfiguration(newConfiguration,
                    filePath, _listTracker, tracker.ToString(), _entryTracker, false, ref go, locale);
            }

            // A valid record is performed, then any variant record, then pending async post
            // actions. Only after that is the configuration re-read by index, so newConfiguration
            // refers to the stored entry. For example, replacing index 2 reads
            // ContentConfigurations[2].
            if (_newContentRecord.Valid)
            {
                _manager.Undo.RecordAndPerformAction(_newContentRecord);


                if (variantInfo != null && oldConfiguration != null)
                {
                    // When no entry tracker is set, the list tracker's child is found by the index
                    // string.
                    var alias = _entryTracker ?? _listTracker.FindChildNamed(tracker.ToString());
                    var actionRecord = new SetVariantInfoActionRecord(alias, locale, variantInfo);
                    _manager.Undo.RecordAndPerformAction(actionRecord, true);
                }

                await _manager.Undo.ApplyAccumulatedAsyncPostActions();
                newConfiguration = currentProcedure.ContentConfigurations[tracker];
            }
            else
            {
                // The save failed. Running the close path rolls back anything above the baseline
                // and restores the windows.
                Debug.LogError("Failed to add new content");
                OnContentWindowCloseClicked();
                State.Mode.Set(ImportMode.None);
                return;
            }

            GameObject objectToSetAsModel = null;
            // A common-locale replacement previews the freshly loaded object directly. Otherwise
            // the preview is a clone of what the cache now holds for this UID, which reflects the
            // active locale's resolution.
            if (locale == "common" && oldConfiguration != null)
            {
                objectToSetAsModel = go;
            }
            else
            {
                go = _contentCache.GetInstantiatedGameObject(newConfiguration.UID);
                objectToSetAsModel = ModelCleaner.RegisteredInstantiate(go, null, true);
            }

            objectToSetAsModel.name = newConfiguration.FileName;
            _photoBoothController.SetModelObject(objectToSetAsModel);

            _procedureEditor.ManagerState.BlockMenuUI.Set(true);

            _manager.HideAllWindows();
            // Spawn window at root of content configuration and register callback
            var window = await _manager.SpawnNewWindow(_procedureEditor.WindowTop,
                _procedureEditor.MainWindowBottom, _contentConfigurationWindow,
                ContentSaveCallback, currentProcedure);

            _configurationWindowObject = window as ProcedureContentConfigurationWindow;

            _configurationWindowObject.SetOldComparisonObject(comparisonObject);
            // The window receives the undo baseline, so its own undo handling stays within this
            // session, and a flag telling it whether this is a replace.
            _configurationWindowObject.SetNewContentObject(tracker, newConfiguration, _baseUndoLevel,
                modelContentReport, oldConfiguration != null, locale);

            _configurationWindowObject.OnCloseButtonClicked += OnContentWindowCloseClicked;
        }

        /// <summary>
        /// Builds a temporary configuration with one instance. The name is the file name without
        /// extension, made unique among model names. The configuration and the instance each get
        /// fresh IDs from the player's ID set, and the instance is placed using the loaded object.
        /// </summary>
        private ContentConfiguration CreateContentConfiguration(string filePath, GameObject go,
            Procedure procedure, ModelMetadata modelMetadata)
        {
            var instance = new ContentInstance();
            var name = Path.GetFileNameWithoutExtension(filePath);
            name = _player.LocalizedLoader.GetUnusedObjectName(name, "model", LocalizedBundle.ContentGroupId.Model);
            var configuration = new ContentConfiguration()
            {
                FileName = name,
                MemoryUsage = modelMetadata.MemoryUsage,
                ContentType = ContentType.SynergyModel3d,
                RightGrabPoints = new List<GrabPointData>(),
                LeftGrabPoints = new List<GrabPointData>(),
                IsTemporary = true,
                Instances = new List<ContentInstance> { instance }
            };

            configuration.SetUID(_player.IDSet.RegisterNextIDFor(configuration, IDClass.F_File,
                nameof(ContentConfiguration.UID)));

            instance.UID = _player.IDSet.RegisterNextIDFor(instance, IDClass.I_Instance,
                nameof(ContentInstance.UID));

            ProcedureContentConfigurationWindow.PlaceNewContentInstance(null, configuration, go);
            Debug.Log("Created new contentConfiguration " + configuration);
            return configuration;
        }

        /// <summary>
        /// Called by the window when it saves; ends the session while keeping changes.
        /// </summary>
        async Task ContentSaveCallback()
        {
            Debug.Log("Content Save Callback called");
            await End(true);
        }


        /// <summary>
        /// async void because it is an event handler; it ends the session without saving, but may
        /// prompt first.
        /// </summary>
        async void OnContentWindowCloseClicked()
        {
            await End(false);
        }

        /// <summary>
        /// Asks before discarding only when more than one level sits above the baseline. With a
        /// baseline of 10, the import or dummy record brings the level to 11 and closes silently;
        /// one more edit reaches 12 and prompts. Choice 0 returns with the window still open, 1
        /// switches to saving, and 2 goes on to discard.
        /// </summary>
        async Task End(bool saveChanges, bool promptIfChanges = true)
        {
            Debug.Log($"End {saveChanges}  promptIfChanges {promptIfChanges}");
            var undoStack = _manager.Undo;

            if (!saveChanges && promptIfChanges &&
                undoStack.CurrentLevel > _baseUndoLevel + 1)
            {
                var selection = await PromptBeforeClosing();
                if (0 == selection)
                {
                    // Cancel
                    return;
                }

                if (1 == selection)
                {
                    // Save and exit
                    saveChanges = true;
                }
            }

            _procedureEditor.CurrentLivePlayer.DebugContentCache("ContentCache start close");
            // The close handler is only unsubscribed when a window is open.
            if (_configurationWindowObject != null)
            {
                _configurationWindowObject.OnCloseButtonClicked -= OnContentWindowCloseClicked;
            }
            // Read before the window is closed; null when no window is open.
            var editedTracker = _configurationWindowObject?.ActiveFrame?.Tracker;
            var editedObject = editedTracker?.Value as ContentConfiguration;
            // Discarding undoes back to the baseline, clears the undo mode and any redo levels
            // above it, then waits for pending async post actions.
            if (!saveChanges)
            {
                // Canceled
                while (undoStack.CurrentLevel > _baseUndoLevel)
                {
                    undoStack.Undo(true);
                }

                undoStack.ClearMode();
                undoStack.ClearAllAfterCurrent();
                await undoStack.ApplyAccumulatedAsyncPostActions();
            }
            else if (_baseUndoLevel != undoStack.CurrentLevel)
            {
                // Runs before the collapse so the alias change becomes part of the single
                // collapsed record.
                ModifyInstanceNameRecord(editedTracker);

                // Collapsing makes the whole session one undo step. The extra callback reruns the
                // instance refresh when that record's post actions run, and the same refresh is
                // also applied immediately below.
                undoStack.CollapseAllAbove(_baseUndoLevel);
                undoStack.Peek().ExtraPostCallback += () =>
                {
                    _procedureEditor.CurrentLivePlayer.ApplyModelChangesToInstances(editedObject);
                    _procedureEditor.InstanceChange();
                    _procedureEditor.WindowManager.RequestLayout(JsonWindow.LayoutLevel.Structure);
                };

                _procedureEditor.CurrentLivePlayer.ApplyModelChangesToInstances(editedObject);
                _procedureEditor.InstanceChange();
                _procedureEditor.WindowManager.RequestLayout(JsonWindow.LayoutLevel.Structure);
            }


            // Clearing _newContentRecord means a later session cannot reuse this record's
            // InsertActionRecord check.
            ClearContentEditingState();

            _procedureEditor.CurrentLivePlayer.DebugContentCache("ContentCache end close");
            await CloseWindows();
            // Reset last, after the windows are restored.
            State.Mode.Set(ImportMode.None);
        }

        /// <summary>
        /// Sets the first instance's alias to the configuration's file name, but only when this
        /// session added new content. Its path is the edited tracker's undo-id chain plus
        /// "Instances", "0", "Alias"; for example a chain ending in "3" becomes [..., "3",
        /// "Instances", "0", "Alias"].
        /// </summary>
        private void ModifyInstanceNameRecord(TypeInstanceTracker editedTracker)
        {
            //only needed on new but set put in to fix the broken name change undo.
            var config = (editedTracker.Value as ContentConfiguration);

            if (_newContentRecord is not InsertActionRecord || config == null)
            {
                return;
            }

            var name = config.FileName;
            var path = editedTracker.GetUndoIdChain();
            path.AddRange(new[] { "Instances", "0", nameof(ContentInstance.Alias) });
            var alias = new SetActionRecord(editedTracker.Window.UndoStack, path, name, typeof(string));
            _manager.Undo.RecordAndPerformAction(alias);
        }

        /// <summary>
        /// Returns the button index: 0 Cancel, 1 Save and exit, 2 Discard and exit.
        /// </summary>
        async Task<int> PromptBeforeClosing()
        {
            var tedSelection = await MonoSingleton<PopupManager>.Instance.CallRequestPopupAsync(
                new RequestPopupSettings
                {
                    Header = "Exit model edit",
                    MessageType = PopupManager.MessageType.Input,
                    BlockingBackgroundSettings = new BlockingBackgroundSettings
                        { DisplayBlockingBackground = true },
                    OverridePosition = CanvasPosition.Center,
                    Message = "Do you want to discard all changes to the current model?",
                    Buttons = new List<PopupButton>
                    {
                        new PopupButton("Cancel"),
                        new PopupButton("Save and exit"),
                        new PopupButton("Discard and exit", null,
                            StylableButton.ColorTheme.PrimaryBlue)
                    }
                });
            return tedSelection;
        }

        /// <summary>
        /// Also empties the booth and hides it, releasing the preview object.
        /// </summary>
        private void ClearContentEditingState()
        {
            _newContentRecord = null;
            _photoBoothController.SetModelObject(null);
            _photoBoothController.Hide();
        }


        /// <summary>
        /// Removes the configuration window, unblocks the menu, switches back to the content list
        /// and shows the other windows again. Exceptions during the restore are only logged, so End
        /// still resets Mode afterwards.
        /// </summary>
        private async Task CloseWindows()
        {
            if (_configurationWindowObject != null)
            {
                _manager.DeRegisterAndDestroyWindow(_configurationWindowObject);
                Debug.Log("ConfigurationWindowObject cleared");
                _configurationWindowObject = null;
            }

            try
            {
                _procedureEditor.ManagerState.BlockMenuUI.Set(false);
                await _procedureEditor.SetWindowMode(WindowSetupMode.ContentList);

                _manager.ShowAllWindows();
                _procedureEditor.InstanceChange();
            }
            catch (Exception e)
            {
                // Manager state changed. Stop.
                Debug.LogException(e);
            }
        }

        /// <summary>
        /// Always adds as new (no old configuration). The import runs through the editor's
        /// ModelImport instance rather than this one.
        /// </summary>
        private async void AddContentFromBackend(BackendFileInfo file, string locale)
        {
            (var contentFile, _) = await ProcedureFileUtils.DownloadContentFileToTemp(file);
            if (contentFile == null)
            {
                return;
            }

            string safeEditedName = FileUtil.GetSafeFilename(file.GetDisplayTitle());

            var variantInfo = VariantInfo.FromWorkspace(locale, file);
            await _procedureEditor.ModelImport.ImportFile(contentFile,
                Path.GetFileNameWithoutExtension(safeEditedName), locale, null, variantInfo);
        }

        /// <summary>
        /// Static entry that resolves the editor's ModelImport instance through the setup script's
        /// static reference. That instance must have had Init called.
        /// </summary>
        public static async Task ProcessFileForImport(TypeInstanceTracker tracker, string oldContentName,
            string contentFile, string contentName, string locale, VariantInfo variantInfo)
        {
            await CommonSetupScript.StaticReference.ProcedureEditor.ModelImport.ProcessFileGeneral(tracker,
                oldContentName, contentFile, contentName, locale, variantInfo);
        }
    }
}
