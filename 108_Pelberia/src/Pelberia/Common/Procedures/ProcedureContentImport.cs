/*
 * Imports audio, image, video and 3D model files into the procedure being edited and records each
 * import as an undoable insert or replace. Each of the four static presets sets a data subfolder,
 * a file filter, dialog titles, a processor that copies or converts the source into a temp path,
 * and a factory for new configurations. The public entry points get a source path from a backend
 * download or a local file prompt, then all pass it to ProcessFile. Unless an early processor
 * takes over, ProcessFile processes, validates and reports on the file, writes its metadata and
 * hands the temp file to an action record on the window's undo manager. DoDeleteElement removes a
 * non-common locale variant through the same replace record.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

using UnityEngine;

using Synergy.Modules.PopupSystem;
using Synergy.StateManager;
using BelvoTo.Utilities;
using BelvoTo.InternalBackend;
using SynergyXR.ContentProcessingModule.Types;
using ContentType = SynergyXR.ContentProcessingModule.Types.ContentType;
using Common.CVI;
using SynergyXR.ContentProcessingModule.ContentMetadata;
using SynergyXR.ContentProcessingModule.Analyzer;
using Pelberia.Common.PerformanceReport;
using Pelberia.Common.JsonEditor;
using Pelberia.Common.Undo;
using Pelberia.Common.Localization;
using Pelberia.Common.Setup;
using BelvoTo.ContentSystem;

namespace Pelberia.Common.Procedures
{
    /// <summary>
    /// Used through its static presets; ProcessFile and DoDeleteElement read the preset's fields,
    /// so each preset fixes where files go and how they are converted.
    /// </summary>
    public class ProcedureContentImport
    {
        /// <summary>
        /// Passed to ContentGatekeeper validation and to metadata generation, so it must match what
        /// the processor produces.
        /// </summary>
        ContentType ProcessContentType;
        /// <summary>
        /// Used by the local file prompt and by the unique-name prompt when inserting.
        /// </summary>
        LocalizedBundle.ContentGroupId ContentGroupId;
        /// <summary>
        /// Last part of the output path; ProcessFile and DoDeleteElement write to &lt;procedure
        /// folder&gt;/data/&lt;locale&gt;/&lt;SubFolder&gt;.
        /// </summary>
        public string SubFolder;
        /// <summary>
        /// Only filters the file dialog; the stored extension comes from the processor, so audio
        /// picked as .wav is stored as .ogg.
        /// </summary>
        public string[] Extensions;
        public string FilterTitle;
        public string NewTitle;
        public string ReplaceTitle;
        /// <summary>
        /// Called with the source path and an empty temp path, and returns (extension to apply,
        /// failure message); a non-null message stops the import with an error popup.
        /// </summary>
        public CopyAndProcessDelegate Processor;
        /// <summary>
        /// When set, ProcessFile passes all its arguments here and skips its own pipeline entirely.
        /// </summary>
        public EarlyProcessDelegate EarlyProcessor;
        /// <summary>
        /// Called only when inserting, after the user has confirmed a unique content name.
        /// </summary>
        public Func<ProcedurePlayer, ProcedureEditor, string, BaseContentConfiguration> NewContent;
        /// <summary>
        /// Given to ReplaceFileActionRecord on replace and delete; AudioImport leaves it null.
        /// </summary>
        public ReplaceFileActionRecord.PostTaskDelegate ReplaceRefreshFunction;


        /// <summary>
        /// Every listed format, .ogg included, ends up stored as .ogg by CopyAndProcessSound.
        /// </summary>
        public static ProcedureContentImport AudioImport = new ProcedureContentImport {
            ProcessContentType = ContentType.AUDIO,
            ContentGroupId = LocalizedBundle.ContentGroupId.Audio,
            SubFolder = "Sounds",
            Extensions = new string[] { ".ogg", ".oga", ".wav", ".mp3", ".aif", ".aiff", ".flac", ".aac" },
            FilterTitle = "Audio",
            NewTitle = "Select a sound file to import",
            ReplaceTitle = "Select a replacement sound file",
            Processor = CopyAndProcessSound,
            NewContent = NewSound,
        };
        /// <summary>
        /// Images are copied unchanged and keep the source file's extension.
        /// </summary>
        public static ProcedureContentImport ImageImport = new ProcedureContentImport {
            ProcessContentType = ContentType.IMAGE,
            ContentGroupId = LocalizedBundle.ContentGroupId.Image,
            SubFolder = "Images",
            Extensions = new string[] { ".jpg", ".png", ".jpeg" },
            FilterTitle = "Images",
            NewTitle = "Select an image to import",
            ReplaceTitle = "Select a replacement image file",
            Processor = CopyAndProcessImage,
            NewContent = NewImage,
            ReplaceRefreshFunction = RefreshContentInstances,
        };
        /// <summary>
        /// Videos are re-encoded to .mp4, and a .thumbnail file is written beside the processed
        /// temp file.
        /// </summary>
        public static ProcedureContentImport VideoImport = new ProcedureContentImport {
            ProcessContentType = ContentType.VIDEO,
            ContentGroupId = LocalizedBundle.ContentGroupId.Video,
            SubFolder = "Videos",
            Extensions = new string[] { ".mp4", ".mov", ".m4a", ".3gp", ".wmv", ".flv", ".avi", ".mkv" },
            FilterTitle = "Video",
            NewTitle = "Select an video to import",
            ReplaceTitle = "Select a replacement video file",
            Processor = CopyAndProcessVideo,
            NewContent = NewVideo,
            ReplaceRefreshFunction = RefreshContentInstances,
        };
        /// <summary>
        /// Because EarlyProcessor is set, ProcessFile hands off before Processor or NewContent are
        /// reached through it.
        /// </summary>
        public static ProcedureContentImport ModelImport = new ProcedureContentImport {
            ProcessContentType = ContentType.MODEL,
            ContentGroupId = LocalizedBundle.ContentGroupId.Model,
            SubFolder = "Models",
            Extensions = new string[] { ".glb" },
            FilterTitle = "Models",
            NewTitle = "Select a 3D model to import",
            ReplaceTitle = "Select a replacement 3D model",
            Processor = CopyAndProcessModel,
            EarlyProcessor = ProcedureModelImport.ProcessFileForImport,
            NewContent = NewModel,
            ReplaceRefreshFunction = RefreshContentInstances,
        };

        public async Task DoNewBackendElement(TypeInstanceTracker tracker, BackendFileInfo file, string locale)
        {
            // A null result means the download produced no file, and the import stops without any
            // message here.
            var dret = await ProcedureFileUtils.DownloadContentFileToTemp(file);
            var contentFile = dret.result;
            if (contentFile == null)
                return;

            // Builds the name from the display title made filename-safe, with the extension
            // stripped, so a title "Intro.wav" gives "Intro" if the safe-filename step leaves it
            // unchanged.
            var contentName = Path.GetFileNameWithoutExtension(FileUtil.GetSafeFilename(file.GetDisplayTitle()));
            var variantInfo = VariantInfo.FromWorkspace(locale, file);

            await ProcessFile(tracker, null, contentFile, contentName, locale, variantInfo);
        }

        public async Task DoNewElementClicked(TypeInstanceTracker tracker) 
        {
            // New local imports always target the "common" locale; a null old name makes
            // ProcessFile insert.
            await PromptAndProcessLocalFile( tracker, null, NewTitle, ContentGroupId, "common"); 
        }

        public async Task DoReplaceBackendElement(TypeInstanceTracker tracker, BackendFileInfo file, string locale)
        {
            // tracker.Value must be a BaseContentConfiguration; its FileName is the name of the
            // file being replaced.
            Debug.Log($"DoReplaceBackendElement {locale}:  " + (tracker.Value as BaseContentConfiguration).FileName);

            var dret = await ProcedureFileUtils.DownloadContentFileToTemp(file);
            var contentFile = dret.result;
            if (contentFile == null)
                return;

            var contentName = Path.GetFileNameWithoutExtension(FileUtil.GetSafeFilename(file.GetDisplayTitle()));
            // A non-null old name is what switches ProcessFile into replace mode.
            var oldContentName = (tracker.Value as BaseContentConfiguration).FileName;
            var variantInfo = VariantInfo.FromWorkspace(locale, file);

            await ProcessFile(tracker, oldContentName, contentFile, contentName, locale, variantInfo);
        }

        public async Task DoReplaceFromLocalFile(TypeInstanceTracker tracker, string locale)
        {
            // Same replace path as the backend version, but the name comes from the picked file
            // later, since contentName is passed as null.
            var oldContentName = (tracker.Value as BaseContentConfiguration).FileName;
            var replaceTitle = AppendLanguage(ReplaceTitle, locale);
            await PromptAndProcessLocalFile( tracker, oldContentName, replaceTitle, ContentGroupId, locale); 
        }

        /// <summary>
        /// For locale "de" the title becomes the message plus " for ", the language name from
        /// ProcedureLanguageData, and " (de)"; "common" leaves it unchanged.
        /// </summary>
        static string AppendLanguage(string message, string locale) {
            if (locale == "common")
                return message;
            else
                return message + " for " + ProcedureLanguageData.GetNameFromLocale(locale, true) + " (" + locale + ")";
        }
        
        protected async Task PromptAndProcessLocalFile(TypeInstanceTracker tracker, string oldContentName, string title, 
            LocalizedBundle.ContentGroupId contentGroupId, string locale) 
        {
            var contentFile = await ProcedureContentUtility.PromptForContent(title, FilterTitle, Extensions);
            // A cancelled prompt gives a null or empty path and no variant info; ProcessFile is
            // still called and stops once it sees the empty path.
            var variantInfo = string.IsNullOrEmpty(contentFile) ?  null : VariantInfo.FromLocal(locale, Path.GetFileName(contentFile));
            
            await ProcessFile(tracker, oldContentName, contentFile, null, locale, variantInfo);
        }
        
        /// <summary>
        /// Shared pipeline for every import; a null oldContentName means insert a new
        /// configuration, otherwise replace the file of the tracked one.
        /// </summary>
        async Task ProcessFile(TypeInstanceTracker tracker, string oldContentName, string contentFile, string contentName, string locale,
            VariantInfo variantInfo)
        {
            // The early processor returns the import result itself, so none of the steps below run
            // for presets that set it.
            if (EarlyProcessor != null) {
                await EarlyProcessor(tracker, oldContentName, contentFile, contentName, locale, variantInfo);
                return;
            }
            
            var processContentType = this.ProcessContentType;
            Debug.Log($"ProcessFile {locale}: " + oldContentName);
            var replace = oldContentName != null;
            // The locale is part of the output path, so an import without one is refused.
            if (string.IsNullOrEmpty(locale)) {
                Debug.LogError("[ProcedureContentImport] Missing locale in ProcessFile for '" + contentFile + "'");
                return;
            }
            var isNotCommon = locale != "common";
            var managerState = SynergyStateManager.GetSingleton<ProcedureManagerState>();
            var viewer = managerState.CurrentProcedureViewer;
            var outputFolder = viewer.State.EditorProcedureFolder.Value;
            var player = viewer.GetProcedurePlayer();
            // Without an open procedure folder there is nowhere to write.
            if (string.IsNullOrEmpty(outputFolder))
            {
                Debug.LogError("ProcessElement Couldn't find the procedure path");
                return;
            }

            outputFolder = Path.Combine(outputFolder, "data", locale, this.SubFolder);

            // A cancelled local prompt ends here, after the folder checks but before any directory
            // is created.
            if (string.IsNullOrEmpty(contentFile))
                return;

            Directory.CreateDirectory(outputFolder);

            var oldExtension = "";
            // Looks for the existing file to learn its extension. Files with extensions in
            // LocalizedBundle.IgnoredExtensions (compared lowercase) are skipped, and the first
            // remaining match wins. A missing file is tolerated only in a non-common locale; a
            // common-locale replace stops here.
            if (replace || isNotCommon)
            {
                var oldFiles = Directory.GetFiles(outputFolder, oldContentName + ".*").Where(f => !LocalizedBundle.IgnoredExtensions.Contains(Path.GetExtension(f).ToLower())).ToList();
                if (oldFiles.Any())
                    oldExtension = Path.GetExtension(oldFiles[0]);
                else if (!isNotCommon) {
                    Debug.LogError($" Could not find old file {oldContentName} in {outputFolder}");
                    return;
                }
            }

            // The processor writes into this path, which gets its extension only afterwards, in
            // RenameToExtension.
            var processedTempPath = ProcedureContentUtility.GetEmptyTempPath();

            var progressPopup = MonoSingleton<PopupManager>.Instance
                .CallProgressSpinner("Importing", true, SynergyPopup.ColorTheme.Primary);
            // The spinner covers only the processor run; the validation and prompts below happen
            // after it is closed.
            var (newExtension, failureMessage) = await this.Processor(contentFile, processedTempPath);
            progressPopup.ClosePopup();

            // Local imports name the content after the picked file, e.g. "C:/in/Door Open.wav"
            // gives "Door Open".
            if (contentName == null)
                contentName = Path.GetFileNameWithoutExtension(contentFile);
            
            if (failureMessage != null) {
                MonoSingleton<PopupManager>.Instance.CallRequestPopup(new RequestPopupSettings {
                    Buttons = new List<PopupButton>() { new PopupButton("Ok") },
                    Header = $"Failed to import {contentName}",
                    Message = failureMessage,
                    MessageType = PopupManager.MessageType.Error
                });
                return;
            }

            // Applies the processor's extension, e.g. a temp path "tmp123" with ".ogg" becomes
            // "tmp123.ogg"; later steps use this renamed path.
            processedTempPath = RenameToExtension(processedTempPath, newExtension);

            if (!await ContentGatekeeper.ValidateFile(processedTempPath, processContentType))
                return;

            // The reason tells the metadata step whether it is updating an existing file or
            // importing a new one.
            Metadata metadata = await MetadataUtil.GenerateMetadata(processedTempPath,
                processContentType, replace
                    ? MetadataUtil.MetadataGenerationReason.UpdatingPreviousMetadata
                    : MetadataUtil.MetadataGenerationReason.Import);

            // Metadata may be null; the content report is still requested, and a null report ends
            // the import with a generic validation error.
            if (metadata != null)
                metadata.ContentName = contentName;

            ContentReport contentReport = await ContentReportUtil.GenerateContentReport(metadata, replace
                ? ContentReportUtil.ContentReportGenerationReason.UpdatingPreviousContentReport
                : ContentReportUtil.ContentReportGenerationReason.Import);

            if (contentReport == null)
            {
                ContentGatekeeper.ShowValidationError(null);
                return;
            }

            var editor = tracker.Window.Manager.GetComponent<ProcedureEditor>();

            if (!await ContentGatekeeper.ValidateMetadata(metadata, processContentType))
                return;

            // A report with errors asks the user through the editor; a false answer cancels the
            // import, while true continues with the errors accepted.
            if (contentReport.HasErrors())
            {
                if (!await editor.ShowContentImportErrorAsync(contentReport))
                    return;
            }

            // Metadata is written for the processed temp file before the file is handed to an
            // action record.
            await MetadataUtil.WriteMetadata(metadata, processedTempPath);

            // Variant info from the backend or local prompt is stamped with the target locale
            // here.
            if (variantInfo != null)
                variantInfo.LanguageCode = locale;

            ActionRecord action;
            // A replace keeps the old name and the old file's extension, so replacing "Logo.jpg"
            // with a .png import writes "Logo.jpg". The new extension is used only when no old
            // file was found, which happens in a non-common locale.
            if (replace)
            {
                contentName = oldContentName;
                var outputFile = Path.Combine(outputFolder, contentName + (string.IsNullOrEmpty(oldExtension) ? newExtension : oldExtension));
                action = new ReplaceFileActionRecord(tracker, processedTempPath, outputFile, locale, ReplaceRefreshFunction);
            }
            else
            {
                // A null name means the user cancelled the name prompt, and nothing is recorded.
                contentName = await ProcedureContentUtility.PromptForUniqueContentName(contentName, ContentGroupId, player, true);
                if (contentName == null)
                    return;
                var outputFile = Path.Combine(outputFolder, contentName + newExtension);
                // FileName is set again after the factory, and variant info is attached before the
                // insert record takes the configuration.
                var config = this.NewContent(player, editor, contentName);
                config.FileName = contentName;
                if (variantInfo != null)
                    config.SetVariantInfo(variantInfo);
                action = new InsertFileActionRecord(tracker, config.GetType(), config, processedTempPath, outputFile, player, locale, true);
            }

            var undo = tracker.Window.Manager.Undo;
            // Recording through the undo manager also performs the action, so the file move and
            // config insert happen here.
            undo.RecordAndPerformAction(action);

            if (replace && variantInfo != null) {
                // ReplaceFile doesn't update variant info fields
                var variantSetAction = new SetVariantInfoActionRecord(tracker, locale, variantInfo);
                undo.RecordAndPerformAction(variantSetAction, true);
            }

            // Awaits the async post actions gathered by the records above before the editor is
            // refreshed.
            await undo.ApplyAccumulatedAsyncPostActions();

            // A report with only warnings is shown instead of the layout refresh; any other
            // result, including accepted errors, signals the change and rebuilds the window
            // structure.
            if (contentReport.HasWarnings() && !contentReport.HasErrors())
                editor.ShowContentImportError(contentReport);
            else {
                tracker.ShouldSignalChange = true;
                tracker.Window.RequestLayout(JsonWindow.LayoutLevel.Structure);
            }

            editor.InstanceChange();

            // Procedure metadata is rebuilt only when the manager reports content metadata as
            // ready; a null result keeps the previous value.
            if (managerState.ProcedureContentMetadataState == ProcedureManagerState.EProcedureContentMetadataState.Ready) {
                var procedureMetadata = await Analyzer.ProcedureMetadataGenerator.CreateMetadata(player.State.Procedure.Value, player);
                if (procedureMetadata != null)
                    managerState.ProcedureMetadata.Set(procedureMetadata);
            }
        }

        /// <summary>
        /// Path.ChangeExtension replaces any existing extension. When the path already ends in the
        /// wanted extension, nothing is moved. File.Move throws if newPath already exists, and that
        /// exception is not caught here.
        /// </summary>
        public static string RenameToExtension(string path, string extension) {

            var newPath = Path.ChangeExtension(path, extension);
            if (newPath != path)
            {
                File.Move(path, newPath);
                Debug.Log($"Renamed {path} to {newPath}");
            }
            return newPath;
        }

        public async Task DoDeleteElement(TypeInstanceTracker tracker, string locale, string oldContentName)
        {
            // The common variant is the base every locale falls back to, so only locale variants
            // may be deleted.
            if (locale == "common")
            {
                MonoSingleton<PopupManager>.Instance.CallRequestPopup(new RequestPopupSettings
                {
                    Buttons = new List<PopupButton>() { new PopupButton("Ok") },
                    Header = "Failed to delete " + oldContentName,
                    Message = "You can not delete the common variant",
                    MessageType = PopupManager.MessageType.Error
                });
                return;
            }

          var managerState = SynergyStateManager.GetSingleton<ProcedureManagerState>();
            var viewer = managerState.CurrentProcedureViewer;

            var outputFolder = viewer.State.EditorProcedureFolder.Value;
            var player = viewer.GetProcedurePlayer();
            if (string.IsNullOrEmpty(outputFolder))
            {
                Debug.LogError("DeleteElement Couldn't find the procedure path");
                return;
            }

            outputFolder = Path.Combine(outputFolder, "data", locale, SubFolder);
            // A missing locale folder means there is nothing to delete, and this returns without a
            // message.
            if (!Directory.Exists(outputFolder))
               return;

            var oldExtension = "";
            // Uses the same lookup as ProcessFile; the first match not in IgnoredExtensions gives
            // the exact file to remove.
            var oldFiles = Directory.GetFiles(outputFolder, oldContentName + ".*")
                .Where(f => !LocalizedBundle.IgnoredExtensions.Contains(Path.GetExtension(f).ToLower())).ToList();
            if (oldFiles.Any())
                oldExtension = Path.GetExtension(oldFiles[0]);
            else
            {
                Debug.LogError($" Could not find old file {oldContentName} in {outputFolder}");
                return;
            }

            // This method writes nothing to the temp path, so the replace record below gets a
            // source path with no file behind it.
            var processedTempPath = ProcedureContentUtility.GetEmptyTempPath();

            var editor = tracker.Window.Manager.GetComponent<ProcedureEditor>();

            var outputFile = Path.Combine(outputFolder, oldContentName + oldExtension);

            // Deletion reuses ReplaceFileActionRecord, so it is undoable like an import and runs
            // the same refresh function.
            var action = new ReplaceFileActionRecord(tracker, processedTempPath, outputFile, locale, ReplaceRefreshFunction);

            var undo = tracker.Window.Manager.Undo;
            undo.RecordAndPerformAction(action);

            await undo.ApplyAccumulatedAsyncPostActions();

            // Unlike ProcessFile, this does not set ShouldSignalChange; it only rebuilds the
            // layout and notifies the editor.
            tracker.Window.RequestLayout(JsonWindow.LayoutLevel.Structure);
            editor.InstanceChange();

            if (managerState.ProcedureContentMetadataState == ProcedureManagerState.EProcedureContentMetadataState.Ready) {
                var procedureMetadata = await Analyzer.ProcedureMetadataGenerator.CreateMetadata(player.State.Procedure.Value, player);
                if (procedureMetadata != null)
                    managerState.ProcedureMetadata.Set(procedureMetadata);
            }
        }

        // Initializations

        static BaseContentConfiguration NewImage(ProcedurePlayer player, ProcedureEditor editor, string contentName)
        {
            // The UID is registered in the player's ID set under F_File, so each call takes a new
            // ID even if the import is later cancelled.
            var image = new ImageContentConfiguration 
            {
                FileName = contentName,
            };
            image.SetUID(player.IDSet.RegisterNextIDFor(image, IDClass.F_File, "UID"));
            return image;
        }
        /// <summary>
        /// Copies the file unchanged and returns the source extension as written, so "photo.JPG"
        /// keeps ".JPG". A copy failure is returned as a message containing the exception text.
        /// </summary>
        static async Task<(string, string)> CopyAndProcessImage(string source, string destination)
        {
            string error = null;
            var extension = Path.GetExtension(source);
            try {
                File.Copy(source, destination);
            } catch (System.Exception ex) {
                error = "Could not copy " + source + " to " + destination + ": " + ex;
            }
            return (extension, error);
        }

        static BaseContentConfiguration NewModel(ProcedurePlayer player, ProcedureEditor editor, string contentName)
        {
            // Models use the plain ContentConfiguration type, which RefreshContentInstances
            // matches only after the image and video checks.
            var model = new ContentConfiguration {
                FileName = contentName,
            };
            model.SetUID(player.IDSet.RegisterNextIDFor(model, IDClass.F_File, "UID"));
            return model;
        }
        
        /// <summary>
        /// Same copy-only behaviour as the image processor, keeping the .glb extension.
        /// </summary>
        static async Task<(string, string)> CopyAndProcessModel(string source, string destination)
        {
            string error = null;
            var extension = Path.GetExtension(source);
            try {
                File.Copy(source, destination);
            } catch (System.Exception ex) {
                error = "Could not copy " + source + " to " + destination + ": " + ex;
            }
            return (extension, error);
        }

        
        /// <summary>
        /// Registers a file UID the same way as the image and model factories.
        /// </summary>
        static BaseContentConfiguration NewSound(ProcedurePlayer player, ProcedureEditor editor, string contentName) {
            var audio = new AudioContentConfiguration();
            audio.FileName = contentName;
            audio.SetUID(player.IDSet.RegisterNextIDFor(audio, IDClass.F_File, "UID"));
            return audio;
        }

        /// <summary>
        /// Always reports ".ogg". The output is built at destination + ".ogg" and then moved to the
        /// bare destination, which ProcessFile renames back. For example, "/tmp/x" becomes
        /// "/tmp/x.ogg", is moved to "/tmp/x", then renamed to "/tmp/x.ogg".
        /// </summary>
        public static async Task<(string, string)> CopyAndProcessSound(string source, string destination)
        {
            var extension = ".ogg";
            string error = null;
            var tempTargetPath = destination + extension;

            // Lowercased so ".OGG" also takes the direct path; an .ogg that fails the load test is
            // rejected and not converted.
            if (Path.GetExtension(source).ToLower() == ".ogg")
            {
                AudioClip audioClip = null;
                (audioClip, error) = await AudioService.ImportAudioClip(source);
                if (audioClip != null)
                    UnityEngine.GameObject.Destroy(audioClip);

                if (error == null)
                {
                    Debug.Log($"Audio {source} can be loaded directly");
                    try
                    {
                        File.Copy(source, tempTargetPath);
                    }
                    catch (System.Exception ex)
                    {
                        error = "Could not copy " + source + " to " + tempTargetPath + ": " + ex;
                    }
                }
            }
            else
            {
                Debug.Log($"Trying to convert {source} to ogg vorbis encoding");
                // Any non-ogg source is passed to the converter, which writes straight to the
                // intermediate .ogg path.
                error = await AudioService.ConvertGenericAudioToOgg(source, tempTargetPath);
            }

            if (error != null)
                return (extension, error);

            try
            {
                File.Move(tempTargetPath, destination);
            } catch (System.Exception)
            {
                error = "Failed to move audio file from " + tempTargetPath + " to " + destination;
            }

            // A failed move deletes the intermediate .ogg so it does not remain beside the
            // destination.
            if (error != null)
            {
                File.Delete(tempTargetPath);
                return (extension, error);
            }
            return (extension, error);
        }

        static BaseContentConfiguration NewVideo(ProcedurePlayer player, ProcedureEditor editor, string contentName)
        {
            // Videos are created with one content instance that has its own I_Instance UID and an
            // alias from the reference manager.
            var instance = new ContentInstance();
            var video = new VideoContentConfiguration 
            {
                FileName = contentName,
                Instances = new List<ContentInstance>{ instance }
            };
            video.SetUID(player.IDSet.RegisterNextIDFor(video, IDClass.F_File, "UID"));

            instance.UID = player.IDSet.RegisterNextIDFor(instance, IDClass.I_Instance, "UID");
            instance.Alias = player.ReferenceManager.GetAliasOrConfigID(instance.Alias, video);

            // Places the instance at distance 2 in front of the main camera along the editor's
            // adjusted forward vector, and stores the rotation as Euler angles.
            var pose = ProcedureContentUtility.PlaceInFrontOfCamera(
                ProcedureContentUtility.GetMainCameraPose(),
                editor.WindowManager.AdjustedForwardVector,
                2, null, player);
            instance.Position = pose.position;
            instance.Rotation = pose.rotation.eulerAngles;

            return video;
        }
        /// <summary>
        /// Converts to mp4 at destination + ".mp4" and moves it to the bare destination, then
        /// builds a thumbnail from the original source. For "/tmp/x" this gives "/tmp/x", later
        /// renamed to "/tmp/x.mp4", plus "/tmp/x.thumbnail", which keeps its name.
        /// </summary>
        static async Task<(string, string)> CopyAndProcessVideo(string source, string destination)
        {
            var extension = ".mp4";
            Debug.Log($"Trying to convert {source} to mp4 encoding");

            var tempTargetPath = destination + extension;

            string error;
            error = await VideoService.ConvertGenericVideoToMp4(source, tempTargetPath);
            if (error != null)
                return (extension, error);

            try
            {
                File.Move(tempTargetPath, destination);
            } catch (System.Exception)
            {
                error = "Failed to move video file from " + tempTargetPath + " to " + destination;
            }

            // Unlike the other checks, an empty message also counts as a failure here.
            if (!string.IsNullOrEmpty(error))
            {
                return (extension, error);
            }

            // The variable is reused for the intermediate PNG thumbnail.
            tempTargetPath = destination + ".png";

            error = await VideoService.GenerateThumbnail(source, tempTargetPath);

            if (error != null)
            {
                File.Delete(tempTargetPath);
                return (extension, error);
            }

            error = await CompleteThumbnailConversion(tempTargetPath, destination);

            return (extension, error);            
        }

        /// <summary>
        /// Turns the PNG into a KTX file and moves it to destination + ".thumbnail". It returns
        /// null on success, otherwise a message that the video import reports as its failure.
        /// </summary>
        static async Task<string> CompleteThumbnailConversion(string tempTargetPath, string destination)
        {
            var (success, tempThumbFilePath) = await ProcedureContentUtility.ConvertImageFileToKTXAsync(tempTargetPath);
            if (success)
            {
                try {
                    // The PNG is deleted before the move, so a failed move leaves only the KTX
                    // file at its temp path.
                    File.Delete(tempTargetPath);
                    File.Move(tempThumbFilePath, destination + ".thumbnail");
                } catch (System.Exception) {
                    var error = "Failed to move thumbnail file from " + tempThumbFilePath + " to " + destination + ".thumbnail";
                    return error;
                }
                return null;
            }
            else {
                // On conversion failure only the PNG is removed.
                File.Delete(tempTargetPath);
                var error = "Failed to create KTX compressed thumbnail";
                return error;
            }
        }

        /// <summary>
        /// Matches the post-task delegate signature and returns null on success or an error
        /// message. It reloads changed content in the live player from CommonSetupScript, not a
        /// player passed in. Image and video are checked before the plain ContentConfiguration used
        /// for models, and any other object, including null, gets a message naming its type.
        /// </summary>
        static async Task<string> RefreshContentInstances(object affectedObject) {
            var player = CommonSetupScript.StaticReference.ProcedureEditor.CurrentLivePlayer;
            if (affectedObject is ImageContentConfiguration image)
                await player.LoadChangedContent(image);
            else if (affectedObject is VideoContentConfiguration video)
                await player.LoadChangedContent(video);
            else if (affectedObject is ContentConfiguration model)
                await player.LoadChangedContent(model);
            else
                return "RefreshContentInstances called with object of type " + (affectedObject?.GetType().ToString() ?? "NULL");
            return null;
        }
    }
}
