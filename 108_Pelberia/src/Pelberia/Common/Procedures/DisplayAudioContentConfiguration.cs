/*
 * Editor panel for one audio content entry, whose layout depends on whether the audio is generated
 * from text or comes from a file. SetTracker binds the entry, reads the procedure folder and shows
 * either the extra text area or the thumbnail, audio player and replace button.
 * GetInitialExpandedHeight adds the extra area's height for text entries. For file-based entries,
 * PresentFile builds a thumbnail through the localized thumbnail cache, and RefreshAudioPath
 * points the embedded player at the localized file path. QuickUpdate refreshes the reference count
 * shown for the entry's UID.
 */
using System.IO;
using System.Threading.Tasks;
using Pelberia.Common.Localization;
using Pelberia.Common.JsonEditor;
using TMPro;
using UnityEngine;
using BelvoTo.ContentSystem;

namespace Pelberia.Common.Procedures
{
    public class DisplayAudioContentConfiguration : DisplayBaseContentConfiguration<AudioContentConfiguration>
    {
        [SerializeField] private MicroAudioPlayer _audioPlayer;
        [SerializeField] private RectTransform _extraSpaceRect;
        [SerializeField] private TMP_Text _refCountText;

        [SerializeField] private GameObject _imageContainer;
        private string _outputFolder;

        protected override void SetTracker(TypeInstanceTracker tracker)
        {
            // Compared before base.SetTracker runs, so it tells whether this call rebinds the
            // tracker already held; the result is passed on to MultiLanguageSetTracker.
            bool wasSetOnce = _tracker == tracker;
            base.SetTracker(tracker);

            MultiLanguageSetTracker(ContentType.Audio, ProcedureContentImport.AudioImport, wasSetOnce);

            // The pattern match also rejects a null Value, in which case the layout below is left
            // as it was.
            if (_tracker.Value is not AudioContentConfiguration config)
                return;

            ProcedureEditor editor = _tracker.Window.Manager.GetComponent<ProcedureEditor>();
            _outputFolder = editor.ManagerState.CurrentProcedureViewer.State.EditorProcedureFolder.Value;    
            // Without a folder the layout toggles below are skipped, so the visible parts stay as
            // the previous binding left them.
            if (string.IsNullOrEmpty(_outputFolder))
            {
                Debug.LogError($"SetTracker Couldn't find the procedure path", this);
                return;
            }

            // Text entries have no file: the thumbnail, player and replace button are hidden and
            // the parent of the extra-space rect is shown. File entries get the opposite.
            if (config.GenerateFromText)
            {
                if (_imageContainer != null)
                    _imageContainer.SetActive(false);
                if (_audioPlayer != null)
                    _audioPlayer.gameObject.SetActive(false);
                if (_extraSpaceRect != null)
                    _extraSpaceRect.transform?.parent.gameObject.SetActive(true);
                _replaceButton?.gameObject?.SetActive(false);
            }
            else
            {
                if (_imageContainer != null)
                    _imageContainer.SetActive(true);
                // forceUpdate is true here, so every (re)bind asks the player to set the path
                // again.
                RefreshAudioPath(true);
                if (_extraSpaceRect != null)
                    _extraSpaceRect.transform?.parent.gameObject.SetActive(false);
                _replaceButton?.gameObject?.SetActive(true);
            }
        }

        public override float GetInitialExpandedHeight(TypeInstanceTracker tracker)
        {
            if (tracker is null)
            {
                Debug.LogError($"NULL tracker in GetInitialHeight");
                return 0;
            }
            if (tracker.Value is not AudioContentConfiguration)
            {
                Debug.LogError($"GetInitialExpandedHeight on wrong type or null {tracker.Value?.GetType().ToString() ?? "NULL"}");
                return 0;
            }
            // Example: a base height of 200 and an extra-space rect 80 high give 280 for a text
            // entry. A file entry, or a text entry with no rect assigned, gets 200.
            return base.GetInitialExpandedHeight(tracker) + 
               ((tracker.Value as AudioContentConfiguration).GenerateFromText ? (_extraSpaceRect == null ? 0 : _extraSpaceRect.rect.height)
                                                                              : 0);
        }

        public override async void OnReplaceClicked()
        {
            Debug.Log($"OnReplaceClicked {_tracker.DisplayType}");
            // Replaces this entry's audio from a local file through the shared audio import,
            // passing the tracker and the "common" argument.
            await ProcedureContentImport.AudioImport.DoReplaceFromLocalFile(_tracker, "common");
        }

        public override void QuickUpdate()
        {
            base.QuickUpdate();
            // Requires Value to be an AudioContentConfiguration; a null or other type throws when
            // UID is read.
            var config = _tracker.Value as AudioContentConfiguration;
            UpdateRefCount(_refCountText, config.UID, ProcedureDependencies.DepClass.Audio);
        }

        public void RefreshAudioPath(bool forceUpdate = false)
        {
            if(_tracker.Value is not AudioContentConfiguration config)
                return;            
            if (config.GenerateFromText)
                return;
            if(_audioPlayer == null)
                return;
            // GetContentPath returns a pair; its second item is the path handed to the player.
            var audioPath = _player.LocalizedLoader.GetContentPath(config.FileName, LocalizedBundle.ContentGroupId.Audio).Item2;
            _audioPlayer.gameObject.SetActive(true);
            _audioPlayer.SetAudioToPath(audioPath, forceUpdate);
        }

        protected override async void PresentFile(string filePath, bool foundFallback)
        {
            if (_imageLoaderAndDisplayer == null)
                return;
            // In modes ordered at or below EditLocked, the image is cleared and nothing else is
            // presented.
            if (_player.State.Mode.Value <= Synergy.SynergyAppState.ProcedurePlayerMode.EditLocked)
            {
                _imageLoaderAndDisplayer.SetImageToPath(null);
                return;
            }
            
            base.PresentFile(filePath, foundFallback);
            
            // A missing file becomes null before the generator below captures filePath.
            if (!File.Exists(filePath))
                filePath = null;
            var localized = _player.LocalizedLoader;
            var configuration = _tracker.Value as AudioContentConfiguration;
            if (!configuration.GenerateFromText)
            {
                _imageLoaderAndDisplayer.BeginLoading();
                // The local function is handed to the cache as the generator. AudioService returns
                // an error message, or null on success, which maps to false or true.
                async Task<bool> GenerateImage(BaseContentConfiguration configurationObject, string thumbPath)
                {
                    string result = await AudioService.GenerateThumbnail(filePath, thumbPath);
                    if (result != null)
                    {
                        Debug.LogError(result);
                        return false;
                    }
                    return true;
                }
                var thumbPath = await localized.UpdateInThumbnailCache(configuration, filePath, GenerateImage);
                
                // The field is checked again after the await, because it may have changed while
                // the cache was being updated.
                if (_imageLoaderAndDisplayer != null)
                    _imageLoaderAndDisplayer.SetImageToPath(thumbPath);
                
            }
            // This also runs for text entries, where RefreshAudioPath returns without touching the
            // player.
            RefreshAudioPath();
        }
    }
}
