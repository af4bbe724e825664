/*
 * Shows and replaces the procedure's thumbnail, stored as thumbnail.jpg in the editor's procedure
 * folder, and is matched only to the DummyThumbnailClass placeholder type. Binding resolves the
 * editor, stores the file path as the tracker value when the file exists, and loads the file into
 * a sprite. Clicking the card hides all editor windows and lets ThumbnailCreator capture into a
 * temp path. The capture is then recorded as a CreateThumbnailActionRecord on the undo stack,
 * whose callback refreshes the editor and reloads the image. Hovering shows a plus button; a
 * camera icon shows only when there is no thumbnail and no hover.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Pelberia.Common.JsonEditor;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Pelberia.Common.Procedures
{
    public class DisplayThumbnail : DisplayChildHolder
    {
        [Header("Thumbnail")]
        [SerializeField] private Image _thumbnailImage;
        [SerializeField] private Button _thumbnailCardButton;
        [SerializeField] private GameObject _thumbnailPlusButton;
        [SerializeField] private GameObject _thumbnailCameraIcon;
        [SerializeField] private AspectRatioFitter _thumbnailAspectRatioFitter;
        
        private ProcedureEditor _editor;
        /// <summary>
        /// Set to true only after a file has decoded successfully. It decides whether the camera
        /// icon shows and whether the sprite is cleared.
        /// </summary>
        private bool _hasThumbnail = false;
        /// <summary>
        /// The texture and sprite made from the last loaded file are kept so that this pair is
        /// destroyed when a newer file replaces it.
        /// </summary>
        private Texture2D _previewTexture;
        private Sprite _previewSprite;
        
        /// <summary>
        /// Empty marker type; IsTypeSupported selects this display only for it.
        /// </summary>
        public class DummyThumbnailClass
        {
        }
        
        public override bool IsTypeSupported(Type type, List<string> parentPrefix) => type == typeof(DummyThumbnailClass);

        #region Life Cycle
        private void OnEnable()
        {
            _thumbnailCardButton.onClick.AddListener(OnThumbnailPlusButtonClicked);
            // The EventTrigger is added once and reused on later enables, so the hover listeners
            // are not stacked. The click listener is added here on every enable and removed in
            // OnDisable.
            if (_thumbnailCardButton.gameObject.GetComponent<EventTrigger>() == null)
            {
                EventTrigger trigger = _thumbnailCardButton.gameObject.AddComponent<EventTrigger>();
                var entryEnter = new EventTrigger.Entry { eventID = EventTriggerType.PointerEnter };
                entryEnter.callback.AddListener(OnThumbnailPlusButtonHoverEnter);
                var entryExit = new EventTrigger.Entry { eventID = EventTriggerType.PointerExit };
                entryExit.callback.AddListener(OnThumbnailPlusButtonHoverExit);
                trigger.triggers.Add(entryEnter);
                trigger.triggers.Add(entryExit);
            }
            UpdateUiState(false);
        }
        
        private void UpdateUiState(bool hoverThumbnail = false)
        {
            _thumbnailPlusButton.SetActive(hoverThumbnail);
            // Example: with no thumbnail and no hover only the camera icon shows. Hovering hides
            // the icon and shows the plus button.
            _thumbnailCameraIcon.SetActive(!hoverThumbnail && !_hasThumbnail);
            if(!_hasThumbnail)
                _thumbnailImage.sprite = null;
        }
        
        protected override void OnDisable()
        {
            base.OnDisable();
            _thumbnailCardButton.onClick.RemoveListener(OnThumbnailPlusButtonClicked);
        }
        #endregion
        
        #region Button Listeners
        private void OnThumbnailPlusButtonHoverEnter(BaseEventData eventData) => UpdateUiState(true);

        private void OnThumbnailPlusButtonHoverExit(BaseEventData eventData) => UpdateUiState(false);
        
        private void OnThumbnailPlusButtonClicked()
        {
            // The target path is resolved before the capture starts. A missing editor, state or
            // folder aborts here, before any windows are hidden.
            string thumbnailPath = GetThumbnailPath();
            if (thumbnailPath == null)
            {
                Debug.LogError("Could not retrieve thumbnail path", this);
                return;
            }
            // Both the complete and cancel callbacks show the windows again. ThumbnailCreator also
            // reports a failed capture through the cancel callback.
            _editor.WindowManager.HideAllWindows();
            string tempThumbnailPath = ProcedureContentUtility.GetEmptyTempPath();
            _editor.ThumbnailCreator.CreateThumbnail(
                tempThumbnailPath, 
                () =>
                {
                    // The capture writes to a temp path. The action record gets the parent
                    // tracker, the final path, the temp path and OnThumbnailChanged, and is
                    // performed through the undo stack.
                    CreateThumbnailActionRecord actionRecord = new CreateThumbnailActionRecord(_tracker.Parent, thumbnailPath, tempThumbnailPath, OnThumbnailChanged);
                    _tracker.Window.UndoStack.RecordAndPerformAction(actionRecord);
                    _editor.WindowManager.ShowAllWindows();
                }, 
                () => _editor.WindowManager.ShowAllWindows()
            );
        }

        /// <summary>
        /// The action record calls this after a change: it refreshes the editor, switches the main
        /// window to the "PROCEDURE" frame if there is one, then reloads the image from the given
        /// path.
        /// </summary>
        private void OnThumbnailChanged(string thumbnailPath)
        {
            _editor.QuickRefresh();
            JsonWindow mainWindow = _editor.GetMainWindow();
            if (mainWindow != null)
                mainWindow.ActivateFrameByName("PROCEDURE");
            LoadThumbnailFile(thumbnailPath);
        }
        #endregion
        
        #region Thumbnail Utility
        /// <summary>
        /// Returns null when the editor, the viewer state or the folder is missing, logging unless
        /// logError is false. Otherwise it returns the folder joined with thumbnail.jpg.
        /// </summary>
        private string GetThumbnailPath(bool logError = true)
        {
            if (_editor == null)
            {
                if(logError)
                    Debug.LogError("DisplayThumbnail: ProcedureEditor reference has not been set", this);
                return null;
            }
            ProcedureViewerState state = _editor.ManagerState.CurrentProcedureViewer.State;
            if (state == null)
            {
                if(logError)
                    Debug.LogError("DisplayThumbnail: The procedure folder state is not set", this);
                return null;
            }
            string procedureFolder = state.EditorProcedureFolder.Value;
            if (!Directory.Exists(procedureFolder))
            {
                if(logError)
                    Debug.LogError("DisplayThumbnail: The procedure folder doesn't exist", this);
                return null;
            }
            return Path.Combine(procedureFolder, "thumbnail.jpg");
        }
        #endregion
        
        #region Setup and Loading
        protected override void SetTracker(TypeInstanceTracker tracker)
        {
            base.SetTracker(tracker);
            // The editor must be set before GetThumbnailPath, which returns null without it.
            _editor = _tracker.Window.Manager.GetComponent<ProcedureEditor>();
            // Reset on every bind, so the previous procedure's flag does not carry over when no
            // file is found.
            _hasThumbnail = false;
            string thumbnailPath = GetThumbnailPath();
            if (string.IsNullOrEmpty(thumbnailPath))
            {
                UpdateUiState(false);
                return;
            }
            if (!File.Exists(thumbnailPath))
            {
                UpdateUiState(false);
                Debug.Log($"DisplayThumbnail: Could not find the thumbnail file '{thumbnailPath}'", this);
                return; 
            }
            // The tracker value is set to the path only when the file exists.
            _tracker.Value = thumbnailPath;  
            LoadThumbnailFile(thumbnailPath);
        }
        
        /// <summary>
        /// As an async void method it returns at the first await, so the image changes only after
        /// the read completes.
        /// </summary>
        private async void LoadThumbnailFile(string thumbnailPath)
        {
            if (File.Exists(thumbnailPath))
            {
                var bytes = await File.ReadAllBytesAsync(thumbnailPath);
                // The 2x2 size is only a starting size; LoadImage resizes the texture to the
                // decoded image.
                var texture = new Texture2D(2, 2);
                if (texture.LoadImage(bytes))
                {
                    var newPreview = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                    // The old sprite and texture are destroyed only after the new file decodes, so
                    // a failed load keeps the current image on screen.
                    if (_previewSprite != null)
                        Destroy(_previewSprite);
                    if (_previewTexture != null)
                        Destroy(_previewTexture);
                    _previewSprite = newPreview;
                    _previewTexture = texture;
                    _thumbnailImage.sprite = newPreview;
                    // Example: a 667x375 file gives an aspect ratio of about 1.78.
                    _thumbnailAspectRatioFitter.aspectRatio = (float)texture.width / texture.height;
                    _hasThumbnail = true;
                }
                else
                {
                    Destroy(texture);
                    Debug.LogError("DisplayThumbnail: Failed to load thumbnail from byte array",this);
                }
            }
            else
                _hasThumbnail = false;
            // The hover state is reset to false after every load attempt, successful or not.
            UpdateUiState(false);
        }
        #endregion
    }
}
