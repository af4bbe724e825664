/*
 * Drives an editor window that edits one content configuration of a procedure next to a live 3D
 * preview and a linked hierarchy window. Initialize must run before SetNewContentObject or
 * SetEditContentObject, and SetOldComparisonObject goes before a replace. Those calls point both
 * frames at the configuration, keep the photo booth's model as an untouched original and open the
 * hierarchy window. Relevant edits, undos and list inserts or deletes then pass through
 * CheckForSpecialUpdates into UpdateContentHierarchy, which re-clones the original, applies the
 * configuration to the clone and rebuilds the tree the hierarchy window shows. The static save
 * helpers return the undoable record that writes the model file under the procedure's locale
 * folder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Procedures.UI;
using SynergyXR.ContentProcessingModule.Analyzer;
using SynergyXR.ContentProcessingModule.ContentMetadata;
using Pelberia.Common.JsonEditor;
using Pelberia.Common.Setup;
using Pelberia.Common.Undo;
using Synergy.Modules.PopupSystem;
using UnityEngine;
using UnityEngine.UI;
using BelvoTo.ContentSystem;
using BelvoTo.Utilities;

namespace Pelberia.Common.Procedures
{
    /// <summary>
    /// A JsonTabWindow whose frames share one ContentConfiguration; the active frame decides
    /// whether the hierarchy window is shown at all.
    /// </summary>
    public class ProcedureContentConfigurationWindow : JsonTabWindow
    {
        #region Fields
        /// <summary>
        /// Lower bound, in UI units, for the report panel's bottom offset computed in
        /// UpdateReportDisplay.
        /// </summary>
        [SerializeField] private float _reportViewRootBottomMargin = 30;
        /// <summary>
        /// Height subtracted from the frame height when computing the report panel's bottom offset,
        /// together with the report text's preferred height.
        /// </summary>
        [SerializeField] private float _reportViewRootMinimumHeight = 700;

        [SerializeField] private Button _closeReportButton;
        [SerializeField] private Button _copyReportToClipboardButton;
        [SerializeField] private GameObject _reportView;
        [SerializeField] private RectTransform _reportViewRoot;
        [SerializeField] private TMPro.TMP_Text _contentNameText;
        [SerializeField] private TMPro.TMP_Text _reportText;
        
        /// <summary>
        /// Passed to the ProcedureContentObjectUtility target-reference calls on every rebuild and
        /// read by IsFromModel; it is never cleared in this class.
        /// </summary>
        private HashSet<string> _modelTransformSet = new HashSet<string>();
        
        private ProcedureEditor _procedureEditor;
        private ModelPhotoBoothController _photoBoothController;

        private JsonWindow _contentHierarchy;
        /// <summary>
        /// Stored as a string because it is only used as an element of tracker addresses such as
        /// {"ContentConfigurations", "4", "TargetReferences", "0"}.
        /// </summary>
        private string _contentIndex;
        private string _originalFileName;
        /// <summary>
        /// The model as the photo booth held it when the window was set up; it is kept inactive and
        /// serves as the source that every rebuild clones.
        /// </summary>
        private GameObject _originalContentObject;
        /// <summary>
        /// The clone the configuration is applied to; it is destroyed and recreated on each
        /// UpdateContentGameObject call.
        /// </summary>
        private GameObject _modifiedContentObject;

        /// <summary>
        /// Undo stack level at setup time; returning to this level by undo closes the window once
        /// while _autoCloseOnUndo is set.
        /// </summary>
        private int _baseUndoLevel;
        private bool _autoCloseOnUndo;
        private ModelContentReport _modelContentReport;

        /// <summary>
        /// Built at most once per setup in replace mode (it is reset to null in both setup methods)
        /// and reused on later rebuilds.
        /// </summary>
        private ModelReplaceReport _replaceReport;
        /// <summary>
        /// The previous model in a replace, compared against the new clone; this window destroys it
        /// in Deinitialize.
        /// </summary>
        private GameObject _comparisonGo;
        /// <summary>
        /// Locale of the import; a non-empty value other than "common" allows an automatic save
        /// when a replace produces an empty report.
        /// </summary>
        private string _importLocale;
        private EditMode _editMode = EditMode.Edit;
        /// <summary>
        /// Set during UpdateContentGameObject and consumed, then always cleared, at the end of
        /// ShowContentHierarchyWindow.
        /// </summary>
        private bool _autoSaveOnSetup;

        /// <summary>
        /// Per-node UI state keyed by a path string, created lazily by GetHierarchyEditState and
        /// emptied whenever a new hierarchy window is opened.
        /// </summary>
        private Dictionary<string, HierarchyEditState> _hierarchyEditStates = new Dictionary<string, HierarchyEditState>();

        private static float _reportPrecision = 3f;


        /// <summary>
        /// Holds view state for one hierarchy node; a node that was never asked for starts visible.
        /// </summary>
        public class HierarchyEditState
        {
            public bool Visible = true;
        }

        /// <summary>
        /// Must be called before the replace setup, because the replace report is generated against
        /// this object during SetNewContentObject.
        /// </summary>
        public void SetOldComparisonObject(GameObject go)
        {
            _comparisonGo = go;
        }

        /// <summary>
        /// Sets up the window for imported content: it stores the report and undo level, points
        /// both frames at the configuration, then opens the hierarchy, which builds the preview
        /// clone. It does nothing but log an error when Initialize has not yet set
        /// _procedureEditor.
        /// </summary>
        public void SetNewContentObject(int contentIndex, ContentConfiguration contentConfigurationObject, int baseUndoLevel, ModelContentReport modelContentReport, bool isReplace, string locale)
        {
            _autoCloseOnUndo = true;
            _modelContentReport = modelContentReport;
            _baseUndoLevel = baseUndoLevel;
            if(_procedureEditor == null)
            {
                UnityEngine.Debug.LogError("ProcedureContentConfigurationWindow: Window has not been initialized yet", this);
                return;
            }
            _replaceReport = null;
            // Hidden here so a report left over from a previous setup is not shown;
            // UpdateContentGameObject may show it again.
            _reportView.gameObject.SetActive(false);

            _importLocale = locale;
            _editMode = isReplace? EditMode.Replace : EditMode.New;
            
            _contentIndex = contentIndex.ToString();
            DelayedSetupFrames(typeof(ContentConfiguration), contentConfigurationObject, _contentIndex, new List<string>() { "ContentConfigurations", $"{_contentIndex}" });
            // Warnings without errors open the import error view through the procedure editor; in
            // every other case the frame's tracker is told to signal a change instead.
            if(modelContentReport.HasWarnings() && !modelContentReport.HasErrors())
            {
                _procedureEditor.ShowContentImportError(modelContentReport);
            }
            else
            {
                ActiveFrame.Tracker.ShouldSignalChange = true;
            }

            _saveButton?.gameObject.SetActive(true);
            // Captured before ShowContentHierarchyWindow, because the rebuild clones this object
            // and then hands the clone to the photo booth.
            _originalContentObject = _photoBoothController.GetModelObject();
            // The flag suppresses the automatic save in ShowContentHierarchyWindow when the import
            // reported any problem.
            ShowContentHierarchyWindow(modelContentReport.HasWarnings() || modelContentReport.HasErrors());
        }

        /// <summary>
        /// Same setup as SetNewContentObject for content already in the procedure: the mode is
        /// Edit, no import errors are shown and automatic saving is never requested.
        /// </summary>
        public void SetEditContentObject(int contentIndex, ContentConfiguration contentConfigurationObject, ModelContentReport modelContentReport, int baseUndoLevel)
        {
            _autoCloseOnUndo = true;
            _modelContentReport = modelContentReport;
            _baseUndoLevel = baseUndoLevel;
            if(_procedureEditor == null)
            {
                UnityEngine.Debug.LogError("ProcedureContentConfigurationWindow: Window has not been initialized yet", this);
                return;
            }
            _replaceReport = null;
            _reportView.gameObject.SetActive(false);
            _contentIndex = contentIndex.ToString();
            DelayedSetupFrames(typeof(ContentConfiguration), contentConfigurationObject, _contentIndex, new List<string>() { "ContentConfigurations", $"{_contentIndex}" });

            _editMode = EditMode.Edit;
            _saveButton?.gameObject.SetActive(true);
            _originalContentObject = _photoBoothController.GetModelObject();
            ShowContentHierarchyWindow(false);
        }

        /// <summary>
        /// Looks the hierarchy window up by its fixed id on the given manager, so static callers
        /// can reach it without an instance of this class.
        /// </summary>
        public static JsonWindow GetHierarchyWindow(JsonEditorManager manager)
        {
            return manager.GetWindowFromId("CONTENTHIERARCHY");
        }

        public static JsonWindowFrame GetHierarchyFrame(JsonEditorManager manager)
        {
            // This throws a NullReferenceException when no window with the hierarchy id is
            // registered.
            return GetHierarchyWindow(manager).GetFrameFromId("CONTENTHIERARCHYFRAME");
        }
        #endregion

        #region Window Lifecycle
        /// <summary>
        /// Both frames receive the same configuration object and address prefix, so edits made in
        /// either frame land at the same data address.
        /// </summary>
        private void DelayedSetupFrames(Type dataType, object dataObject, string dataId, List<string> addressPrefix = null)
        {
            _frames[0].SetRootObject(dataType, dataObject, dataId, addressPrefix);
            _frames[1].SetRootObject(dataType, dataObject, dataId, addressPrefix);
        }

        protected override async Task Initialize(Type dataType, object dataObject, string dataId)
        {
            // The window mode is switched before the base initialization runs.
            await Editor.SetWindowMode(WindowSetupMode.ContentEditHierarchy);
            await base.Initialize(dataType, dataObject, dataId);

            _focusHandler = new FocusHandler();

            // Guards against subscribing the same handlers a second time when the window is
            // initialized again.
            if (!_hasSubscribed)
            {
                SubscribeWindow();
                SubscribeToUndoStack();
                _hasSubscribed = true;
            }

            // The procedure editor must sit on the same GameObject as the manager; both setup
            // methods refuse to run until this has been assigned.
            _procedureEditor = Manager.GetComponent<ProcedureEditor>();
            _photoBoothController = _procedureEditor.ContentPhotoBooth; 

            // deselect viewport
            _procedureEditor.WindowManager.CurrentlySelectedItem = null;
            RTG.MonoSingleton<RTG.RTFocusCamera>.Get?.Focus(null);
        }

        /// <summary>
        /// Tears down everything this window created or took ownership of: the original, the
        /// comparison and the modified preview objects, plus the hierarchy window. It then tells
        /// the procedure editor that the hierarchy is gone.
        /// </summary>
        protected override void Deinitialize()
        {
            // deselect viewport
            _procedureEditor.WindowManager.CurrentlySelectedItem = null;
            RTG.MonoSingleton<RTG.RTFocusCamera>.Get?.Focus(null);

            Destroy(_originalContentObject);
            _originalContentObject = null;

            Destroy(_comparisonGo);
            _comparisonGo = null;
 
            if (_modifiedContentObject != null)
                Destroy(_modifiedContentObject);
            

            if (_contentHierarchy != null)
            {
                Manager.DeRegisterAndDestroyWindow(_contentHierarchy);
                _contentHierarchy = null;
            }

            _procedureEditor.OnHideContentHierarchy();

            base.Deinitialize();
        }

        /// <summary>
        /// Hooks list insert/delete events and the two report buttons, and takes over the gizmo
        /// panel's reset-view action; UnsubscribeWindow undoes each of these.
        /// </summary>
        protected override void SubscribeWindow()
        {
            base.SubscribeWindow();

            InsertOrDeleteAction.OnPostInsertActionPerformed += OnPostInsertActionPerformed;
            InsertOrDeleteAction.OnPostDeleteActionPerformed += OnPostDeleteActionPerformed;
            GizmoPanel.ResetViewAction = OnResetViewClicked;
            if (_closeReportButton != null)
                _closeReportButton.onClick.AddListener(OnCloseReportClicked);
            if (_copyReportToClipboardButton != null)
                _copyReportToClipboardButton.onClick.AddListener(OnCopyReportToClipboard);
        }

        protected override void UnsubscribeWindow()
        {
            GizmoPanel.ResetViewAction = null;
            if (_closeReportButton != null)
                _closeReportButton.onClick.RemoveListener(OnCloseReportClicked);
            if (_copyReportToClipboardButton != null)
                _copyReportToClipboardButton.onClick.RemoveListener(OnCopyReportToClipboard);

            InsertOrDeleteAction.OnPostInsertActionPerformed -= OnPostInsertActionPerformed;
            InsertOrDeleteAction.OnPostDeleteActionPerformed -= OnPostDeleteActionPerformed;
            
            base.UnsubscribeWindow();
        }

        /// <summary>
        /// After a do, the base handling runs first and the hierarchy check second.
        /// </summary>
        protected override void OnPostDo(ActionRecord record)
        {
            base.OnPostDo(record);
            CheckForSpecialUpdates(record);
        }

        /// <summary>
        /// After an undo the order is reversed: the auto-close and hierarchy checks run before the
        /// base class handles the undo.
        /// </summary>
        protected override void OnPostUndo(ActionRecord undoAction, bool shouldFocus)
        {
            CheckForSpecialUpdates(undoAction);
            base.OnPostUndo(undoAction, shouldFocus);
        }

        /// <summary>
        /// Deleting or inserting a TargetReference anywhere changes which nodes carry references,
        /// so the hierarchy is rebuilt; other object types are ignored.
        /// </summary>
        void OnPostDeleteActionPerformed(List<string> listAddress, int index, object deletedObject)
        {
            // Calls GetType on deletedObject, so a null object throws here.
            if (deletedObject.GetType() == typeof(TargetReference))
            {
                UpdateContentHierarchy();
            }
        }

        void OnPostInsertActionPerformed(InsertOrDeleteAction action, List<string> listAddress, int index, object addedObject)
        {
            // Calls GetType on addedObject, so a null object throws here.
            if (addedObject.GetType() == typeof(TargetReference))
            {
                UpdateContentHierarchy();
            }
        }

        public override void ForceRefresh()
        {
            base.ForceRefresh();
            UpdateContentHierarchy();
        }

        /// <summary>
        /// Decides, from the address of the changed element, whether the preview clone and
        /// hierarchy need rebuilding, and closes the window when undo returns to the setup level.
        /// Each branch rebuilds at most once for a SetActionRecord, while an InsertOrDeleteAction
        /// can trigger several rebuilds.
        /// </summary>
        private void CheckForSpecialUpdates(ActionRecord record)
        {
            UndoStack.ExecuteMode mode = record.Stack.Mode;
            Debug.Log($"Checking for AutoClose {_autoCloseOnUndo} {_undoStack.CurrentLevel} {_baseUndoLevel}");
            // The auto-close check applies to any record, even one from another window, and runs
            // only once because the flag is cleared before closing.
            if (_undoStack.CurrentLevel == _baseUndoLevel)
            {
                if(_autoCloseOnUndo)
                {
                    Debug.Log($"AutoClose detected");
                    _autoCloseOnUndo = false;
                    OnCloseClicked();
                    return;
                }
            }
            Debug.Log($"Checking for special update win {record?.Window} rec {record} address {record.ElementAddress.ToStringList()} type {record.GetType().Name}");

            // Only records produced by this window are inspected past this point.
            if (record.Window != this)
                return;

            var address = record.ElementAddress;
            if (address == null)
                return;
            if (record is RenameTargetReferenceRecord)
            {
                UpdateContentHierarchy();
                return;
            }
            if (record is SetActionRecord setRecord)
            {
                // changed setup, update any target reference or collider description changes
                var addressCount = address.Count;
                // An element set such as {..., "TargetReferences", "2", "Target"} has the list
                // name third from the end; Target, Source and Layer fields always rebuild.
                if (addressCount >= 3)
                {
                    if (address[addressCount - 3] == "TargetReferences" || address[addressCount - 3] == "ColliderDescriptions")
                    {
                        // Any other field inside a reference or collider description rebuilds only
                        // when the stack is not in Perform mode (an undo or redo) or the new value
                        // is null.
                        if (address[addressCount - 1] == "Target" || address[addressCount - 1] == "Source" || address[addressCount - 1] == "Layer" || mode != UndoStack.ExecuteMode.Perform || setRecord.NewValueIsNull(_undoStack.Mode))
                        {
                            UpdateContentHierarchy();
                            return;
                        }
                    }
                }
                // A set anywhere under the equipment categories rebuilds, whatever its depth.
                if (address.Contains("EquipmentCategories"))
                {
                    UpdateContentHierarchy();
                    return;
                }
                if (addressCount >= 1)
                {
                    // A set whose address ends in a list name replaced the whole list.
                    if (address[addressCount - 1] == "TargetReferences")
                    {
                        UpdateContentHierarchy();
                        return;
                    }

                    if(address[addressCount - 1] == "ColliderDescriptions")
                    {
                        UpdateContentHierarchy();
                        return;
                    }
                }

                if(addressCount >= 2)
                {
                    // An address like {..., "ColliderDescriptions", "0"} means a whole collider
                    // description element was replaced.
                    if(address[addressCount - 2] == "ColliderDescriptions")
                    {
                        UpdateContentHierarchy();
                        return;
                    }
                }

                Debug.Log($"Not updating hierarchy for mode {mode.ToString()} record {record} address {address}");
            }
            // in the case we're dealing with an insert or delete we don't use the set record since we won't have a new value (null) and so won't know whether we've set a target or not
            // so here we set the UpdateContentHierarchy with a less stringent check
            else if (record is InsertOrDeleteAction)
            {
                // For a list action the address ends in the element index, so the list name sits
                // second from the end, for example {..., "TargetReferences", "3"}.
                var addressCount = address.Count;
                if (addressCount >= 2)
                {
                    if (address[addressCount - 2] == "TargetReferences")
                    {
                        UpdateContentHierarchy();
                    }

                    if (address[addressCount - 2] == "ColliderDescriptions")
                    {
                        UpdateContentHierarchy();
                    }
                }

                if (address.Contains("EquipmentCategories"))
                {
                    UpdateContentHierarchy();
                }
            }
            
        }

        public override void OnCloseClicked()
        {
            // this will trigger destroying this window
            OnCloseButtonClicked?.Invoke();
        }
        
        /// <summary>
        /// Popups whose id starts with this class's name are closed before the base save runs.
        /// </summary>
        protected override async Task DoSave()
        {
            PopupManager.Instance.ClosePopupsWithIdPrefix(GetType().Name);
            await base.DoSave();
        }
        #endregion

        #region Save
        /// <summary>
        /// Places only the first instance of the new content, if there is one, using the photo
        /// booth's cached camera pose; content without instances is left unplaced.
        /// </summary>
        public static void PlaceNewContentInstance(InsertOrDeleteAction action, ContentConfiguration newContent, GameObject newObject)
        {
            ProcedureEditor procedureEditor = CommonSetupScript.StaticReference.ProcedureEditor;
            ModelPhotoBoothController photoBoothController = procedureEditor.ContentPhotoBooth;

            ContentInstance contentInstance = (newContent.Instances.Count > 0) ? newContent.Instances[0] : null;
            if (contentInstance != null)
            {
                Debug.Log("Placing newObject "+ (newObject?.name ?? "<null>"));
                // for replace we want to keep the same location as the old, but for new we want it in front of us
                ContentInstanceSyncHandler.SetupNewContentInstance(action, contentInstance, newContent, procedureEditor, new Pose(photoBoothController.CachedPose.CameraPosition, photoBoothController.CachedPose.CameraRotation), 2, newObject);
            }
        }

        /// <summary>
        /// Builds, but does not perform, the record that stores the imported file as a content
        /// configuration. It returns null only when no procedure folder is found; a replace whose
        /// tracker cannot be found still returns a record, already invalidated.
        /// </summary>
        public static ActionRecord SaveFileAsConfiguration(ContentConfiguration newContent, string fromPath, TypeInstanceTracker listTracker, string listIndex, TypeInstanceTracker entryTracker, bool replace, ref GameObject gameObject, string locale)
        {
            var procedureEditor = CommonSetupScript.StaticReference.ProcedureEditor;
            var player = procedureEditor.CurrentLivePlayer;
            // The procedure folder comes from the current viewer; the last edit path stored in
            // preferences is the fallback.
            var destProcedurePath = procedureEditor.ManagerState.CurrentProcedureViewer.State.EditorProcedureFolder.Value;
            if (string.IsNullOrEmpty(destProcedurePath))
            {
                destProcedurePath = ProcedureManager.GetPrefsLastEditPath();
                if (string.IsNullOrEmpty(destProcedurePath))
                {
                    Debug.LogError($"ProcedureContentConfigurationWindow.SaveContent: Couldn't find the procedure path{destProcedurePath}");
                    return null;
                }
            }
            // For example, folder "P", locale "en", FileName "pump" and fromPath "x/y.fbx" give
            // P/data/en/Models/pump.fbx, using the platform's path separator.
            destProcedurePath = System.IO.Path.Combine(new string[] { destProcedurePath, "data", locale, "Models" });

            string finalName = newContent.FileName;
            string destFindName = System.IO.Path.Combine(destProcedurePath, finalName + System.IO.Path.GetExtension(fromPath));

            var storageManager = CommonSetupScript.StaticReference.ContentSpaceManager.StorageManager;

            // Only new content is cached; the returned object replaces the caller's reference
            // through the ref parameter.
            if (!replace)
            {
                // set this so that we have an upto date file cached from the very beginning
                gameObject = storageManager.InsertUnityObjectIntoCache(destFindName, gameObject);
            }

            ActionRecord saveRecord;
            if (replace)
            {
                // An explicit entry tracker wins; otherwise the list tracker's child named by the
                // list index is used.
                var replaceTracker = entryTracker ?? listTracker.FindChildNamed(listIndex);
                if(replaceTracker == null)
                {
                    UnityEngine.Debug.LogError($"Could not find relevant tracker in parent {listTracker.DisplayType} index {listIndex}");
                    // An invalidated placeholder is returned so the caller gets a record object
                    // instead of null.
                    saveRecord = new DummyRecord(listTracker);
                    saveRecord.Invalidate();
                }
                else
                {
                    saveRecord = new ReplaceAndSetFileActionRecord(replaceTracker, typeof(ContentConfiguration), newContent, fromPath, destFindName, player, locale);
                }
            }
            else
            {
                // New content is inserted into the list tracker rather than replacing an entry.
                saveRecord = new InsertFileActionRecord(listTracker, typeof(ContentConfiguration), newContent, fromPath, destFindName, player, locale, true);
            }
            return saveRecord;
        }
        #endregion

        #region 3D Content Preview

        private void OnResetViewClicked()
        {
            _photoBoothController.ResetView();
        }

        /// <summary>
        /// Rebuilds the preview from scratch: the inactive original is cloned, the configuration's
        /// references and colliders are applied to the clone, and the report display and procedure
        /// editor are refreshed. The report button is switched off first and turned back on only by
        /// UpdateReportDisplay when a report has content.
        /// </summary>
        private void UpdateContentGameObject(ContentConfiguration contentConfiguration)
        {
            ReportButtonActive = false;
            if (_modifiedContentObject != null)
            {
                Destroy(_modifiedContentObject);
            }
            // The original stays inactive so only the clone is visible; Instantiate copies that
            // inactive state, which is why the clone is activated right after.
            _originalContentObject.SetActive(false);
            _modifiedContentObject = Instantiate(_originalContentObject);
            _modifiedContentObject.name = _originalContentObject.name;
            _modifiedContentObject.SetActive(true);
            // the object is set as a child of 'modelHolder' which is fine, but the modelHolder is child of cameraHolder whose position is modified
            // by the user so _gameObject.transform.position is no longer the actual 'stored' value, we want that so copy the transform values
            _modifiedContentObject.transform.position = _originalContentObject.transform.position;
            _modifiedContentObject.transform.rotation = _originalContentObject.transform.rotation;
            _modifiedContentObject.transform.localScale = _originalContentObject.transform.localScale;
            
            if(_editMode == EditMode.Replace)
            {
                // The report is generated only on the first rebuild after setup; later edits reuse
                // it.
                if(_replaceReport == null)
                {
                    bool hasEquipmentCats = contentConfiguration.EquipmentCategories?.Any() ?? false;
                    _replaceReport = ModelReplaceReport.Generate(_comparisonGo, _modifiedContentObject, hasEquipmentCats);
                    if(_replaceReport.HasContent)
                    {
                        UpdateReportDisplay();
                        ShowReport();
                    }
                    //detect if we are auto importing due to language import from Common
                    else if(!string.IsNullOrEmpty(_importLocale) && _importLocale != "common")
                    {
                        //we don't have a report and we are importing a language version
                        _autoSaveOnSetup = true;
                    }

                }
            }
            else
            {
                _replaceReport = null;
            }

            // The clone is handed to the photo booth before the configuration is applied, so
            // CreateContentHierarchyData later walks whatever the booth reports as its model
            // object.
            _photoBoothController.SetModelObject(_modifiedContentObject, false, true);
            ProcedureContentObjectUtility.SetupContentConfigurationObject(_modifiedContentObject, contentConfiguration);
            ProcedureContentObjectUtility.AddTempTargetReferences(_modifiedContentObject, contentConfiguration, _modelTransformSet);
            ProcedureContentObjectUtility.AddTargetReferences(_modifiedContentObject, contentConfiguration);
            ProcedureContentObjectUtility.AddColliders(_modifiedContentObject, contentConfiguration);

            // Runs after the target references and colliders have been added to the clone.
            ProcedureContentObjectUtility.AddInbetweenTempTargetReferences(_modifiedContentObject, contentConfiguration, _modelTransformSet);
            UpdateReportDisplay();
            _procedureEditor.OnRefreshContentConfigObject(_modifiedContentObject);
        }
        #endregion
        #region Report
        /// <summary>
        /// The setter always forwards the value to the dock's compare button, even when the value
        /// has not changed.
        /// </summary>
        public bool ReportButtonActive
        {
            get => _reportButtonActive;
            set
            {
                if(value != _reportButtonActive)
                {
                    _reportButtonActive = value;
                }
                _procedureEditor.Dock.SetCompareButtonState(_reportButtonActive);
            }
        }
        private bool _reportButtonActive;
        
        /// <summary>
        /// With no report, or an empty one, the panel and the button are hidden; otherwise it fills
        /// in the texts and sizes the panel.
        /// </summary>
        private void UpdateReportDisplay()
        {
            if(_replaceReport == null || !_replaceReport.HasContent)
            {
                _reportView.SetActive(false);
                ReportButtonActive = false;
                return;
            }

            _contentNameText.text = _modelContentReport.Metadata.ContentName;
            _reportText.text = _replaceReport.FilterReport(_reportPrecision);
            ReportButtonActive = true;

            // The bottom offset shrinks as the text grows and is floored at the margin: frame
            // height 1200, minimum 700 and text 300 give max(30, 200) = 200, while text 600 gives
            // max(30, -100) = 30.
            float newMinOffset = Mathf.Max(_reportViewRootBottomMargin, ActiveFrame.FrameParent.rect.height - _reportViewRootMinimumHeight - _reportText.preferredHeight);
            _reportViewRoot.offsetMin = new Vector2(_reportViewRoot.offsetMin.x, newMinOffset);

            // Toggling twice leaves visibility unchanged, but the layout is rebuilt during
            // whichever of the two calls shows the panel.
            OnShowReportClicked();
            OnShowReportClicked();
        }
        private void OnCopyReportToClipboard()
        {
            if(_replaceReport == null || !_replaceReport.HasContent)
            {
                return;
            }
            // The rich-text tags are stripped before copying, so the clipboard holds plain text.
            GUIUtility.systemCopyBuffer = ModelReplaceReport.RemoveTags(_reportText.text);
            PopupManager.Instance.CallFadePopup(new PopupSettings
            {
                Message = "Report copied to clipboard",
                MessageType = PopupManager.MessageType.Info
            });
        }
        private void OnCloseReportClicked()
        {
            _reportView.gameObject.SetActive(false);
        }
        /// <summary>
        /// Unlike OnShowReportClicked this always shows the panel, then forces its layout so the
        /// new text is measured.
        /// </summary>
        private void ShowReport()
        {
            _reportView.gameObject.SetActive(true);
            
            RefreshContentSizeFitter(_reportView.GetComponent<RectTransform>());
        }
        public void OnShowReportClicked()
        {
            _reportView.gameObject.SetActive(!_reportView.gameObject.activeSelf);
            if(_reportView.gameObject.activeSelf)
            {
                RefreshContentSizeFitter(_reportView.GetComponent<RectTransform>());
            }
        }
        /// <summary>
        /// Works depth first, children before parents, so nested layout groups and size fitters are
        /// sized before the parent that depends on them.
        /// </summary>
        private void RefreshContentSizeFitter(RectTransform rTransform)
        {
            foreach(RectTransform child in rTransform)
            {
                RefreshContentSizeFitter(child);
            }
            var layoutGroup = rTransform.GetComponent<LayoutGroup>();
            var sizeFitter = rTransform.GetComponent<ContentSizeFitter>();
            if (layoutGroup != null)
            {
                layoutGroup.SetLayoutHorizontal();
                layoutGroup.SetLayoutVertical();
            }
            if (sizeFitter != null)
            {
                LayoutRebuilder.ForceRebuildLayoutImmediate(rTransform);
            }
        }
        #endregion
        #region Hierarchy
        protected override void RefreshOnWindowModeChange()
        {
            base.RefreshOnWindowModeChange();
            UpdateContentHierarchy();
        }

        /// <summary>
        /// Rebuilds the preview clone and pushes a fresh hierarchy tree into the existing hierarchy
        /// window, reusing the old tree so fold state survives. It only runs while the
        /// configuration frame is active; any other frame, or no frame, hides the hierarchy window.
        /// </summary>
        private void UpdateContentHierarchy()
        {
            if(_contentHierarchy == null)
            {
                return;
            }
            if (ActiveFrame?.FrameID != "CONTENTCONFIGURATIONFRAME")
            {
                // active frame isn't the config frame, it's the model test frame
                _contentHierarchy.gameObject.SetActive(false);
                return;
            }
            else
            {
                _contentHierarchy.gameObject.SetActive(true);
            }
            Debug.Log("UpdateContentHierarchy");
            ContentConfiguration contentConfiguration = ActiveFrame.Tracker.Value as ContentConfiguration;
            UpdateContentGameObject(contentConfiguration);

            // The tree currently shown is passed in so nodes matched by name keep their state.
            HierarchyTransformTarget oldData = _contentHierarchy?.ActiveFrame?.Tracker?.Value as HierarchyTransformTarget;
            HierarchyTransformTarget hierarchyTargetData = CreateContentHierarchyData(contentConfiguration, oldData);
            _contentHierarchy.ActiveFrame.Tracker.UpdateWithNewData(hierarchyTargetData, false);
            ColliderRenderer.RefreshColliderRenderers();
        }

        /// <summary>
        /// Runs only at setup: it clears per-node state, builds the clone and a fresh tree, then
        /// waits for the procedure editor to open the hierarchy window. Because it is async void,
        /// the setup methods return before the window exists, and exceptions are not returned to
        /// them.
        /// </summary>
        private async void ShowContentHierarchyWindow(bool hasWarningsOrErrors)
        {
            ContentConfiguration contentConfiguration = ActiveFrame.Tracker.Value as ContentConfiguration;
            ClearHierarchyEditState();
            UpdateContentGameObject(contentConfiguration);
            HierarchyTransformTarget hierarchyTargetData = CreateContentHierarchyData(contentConfiguration); // for a new hierarchy we don't use the old data
            _contentHierarchy = await _procedureEditor.ShowContentHierarchy(hierarchyTargetData);
            ColliderRenderer.RefreshColliderRenderers();

            // An automatic save needs both the flag set during the rebuild and an import without
            // warnings or errors.
            if (_autoSaveOnSetup && !hasWarningsOrErrors)
            {
                // wait for the editor to update 
                await Awaitable.NextFrameAsync();
                SaveClicked();
            }
            _autoSaveOnSetup = false;
        }

        private void ClearHierarchyEditState()
        {
            _hierarchyEditStates.Clear();
        }

        /// <summary>
        /// Returns the stored state for a key, creating and storing a visible default the first
        /// time the key is seen.
        /// </summary>
        public HierarchyEditState GetHierarchyEditState(string pathKey)
        {
            if (!_hierarchyEditStates.TryGetValue(pathKey, out var ret))
            {
                ret = new HierarchyEditState();
                _hierarchyEditStates[pathKey] = ret;
            }
            return ret;
        }

        /// <summary>
        /// Builds the tree in a fixed order: transforms and colliders first, then the configuration
        /// on every node, then target references and collider descriptions matched by path.
        /// </summary>
        private HierarchyTransformTarget CreateContentHierarchyData(ContentConfiguration contentConfiguration, HierarchyTransformTarget oldData = null)
        {
            HierarchyTransformTarget hierarchyData = SetHierarchyTargetTransforms(_photoBoothController.GetModelObject().transform, oldData);
            SetContentConfigurationRecursive(hierarchyData, contentConfiguration);
            SetHierarchyTargetReferences(hierarchyData, contentConfiguration);
            SetHierarchyColliderReferences(hierarchyData, contentConfiguration);
            return hierarchyData;
        }

        /// <summary>
        /// Walks the transform tree recursively, creating or reusing one node per transform and one
        /// collider node per supported collider. Every node starts with the placeholder target
        /// address ending in "-1"; SetHierarchyTargetReferences later overwrites it for nodes that
        /// have a reference.
        /// </summary>
        private HierarchyTransformTarget SetHierarchyTargetTransforms(Transform parentTransform, HierarchyTransformTarget oldTarget = null)
        {
            var colliderAddress = new List<string>() { "ContentConfigurations", $"{_contentIndex}", "ColliderDescriptions" };
            var targetAddress = new List<string>() { "ContentConfigurations", _contentIndex, "TargetReferences", "-1" };
            
            // A reused node keeps its fold trackers, but its children, colliders and references
            // are reset and rebuilt below.
            var hierarchyTarget = oldTarget;
            List<HierarchyTransformTarget> oldChildTargets = null;
            if (hierarchyTarget == null)
            {
                hierarchyTarget = new HierarchyTransformTarget() { TargetTransform = parentTransform, Children = new List<HierarchyTransformTarget>(), Colliders = new List<HierarchyColliderTarget>(), TrackerWindow = this, TrackerAddress = targetAddress };
            }
            else
            {
                // children are recreated
                hierarchyTarget.TargetTransform = parentTransform;
                oldChildTargets = new List<HierarchyTransformTarget>(hierarchyTarget.Children);
                hierarchyTarget.Children = new List<HierarchyTransformTarget>();
                hierarchyTarget.Colliders = new List<HierarchyColliderTarget>();
                hierarchyTarget.TrackerAddress = targetAddress;
                hierarchyTarget.TrackerWindow = this;
                hierarchyTarget.ContentConfiguration = null;
                hierarchyTarget.TargetReferenceObject = null;
            }
            
            // A new node has 0 old children, so any node with children unfolds and a leaf folds; a
            // reused node with no more children than before restores its last expanded state.
            if(parentTransform.childCount > (oldChildTargets?.Count ?? 0))
            {
                hierarchyTarget.UnfoldOwnTracker = true;
            }
            else if(parentTransform.childCount == 0)
            {
                hierarchyTarget.FoldOwnTracker = true;
            }
            else if(hierarchyTarget.LastFoldedTracker != null)
            {
                hierarchyTarget.UnfoldOwnTracker = hierarchyTarget.LastFoldedTracker.ExpandedState > 0;
            }

            foreach(Collider collider in parentTransform.GetComponents<Collider>())
            {
                string colliderType = collider.GetType().Name;
                // Only box, sphere and capsule colliders get hierarchy entries; other collider
                // types are logged and skipped.
                if(colliderType == "BoxCollider" || colliderType == "SphereCollider" || colliderType == "CapsuleCollider")
                {
                    var newColliderTarget = new HierarchyColliderTarget(hierarchyTarget, collider);
                    newColliderTarget.TrackerAddress = colliderAddress;
                    newColliderTarget.TrackerWindow = this;
                    hierarchyTarget.Colliders.Add(newColliderTarget);
                }
                else
                {
                    UnityEngine.Debug.LogWarning("Found unsupported collider type " + collider.GetType() + " on "+parentTransform.name+" skipping");
                }
            }

            foreach(Transform childTransform in parentTransform)
            {
                if(ProcedureEditViewSync.IsGizmoObject(childTransform))
                {
                    continue; //skip creating a hierarchy transform for gizmo objects
                }
                // Old children are matched by transform name; a matched entry is removed so a
                // second sibling with the same name gets a new node instead.
                var oldChild = (oldChildTargets != null)? oldChildTargets.FirstOrDefault(c => c.TargetTransform.name == childTransform.name) : null;
                if(oldChild != null)
                {
                    oldChildTargets.Remove(oldChild);
                }
                var child = SetHierarchyTargetTransforms(childTransform, oldChild);
                hierarchyTarget.Children.Add(child);
            }
            return hierarchyTarget;
        }

        /// <summary>
        /// Gives every node in the tree the same configuration reference.
        /// </summary>
        private void SetContentConfigurationRecursive(HierarchyTransformTarget currentTransformTarget, ContentConfiguration contentConfiguration)
        {
            currentTransformTarget.ContentConfiguration = contentConfiguration;
            if (currentTransformTarget.Children == null || currentTransformTarget.Children.Count == 0)
                return;
            foreach (HierarchyTransformTarget child in currentTransformTarget.Children)
            {
                SetContentConfigurationRecursive(child, contentConfiguration);
            }
        }
        /// <summary>
        /// Attaches each target reference to the node its path resolves to, and records the
        /// reference's list index in that node's address. Paths that resolve to no node are
        /// gathered and logged together.
        /// </summary>
        private void SetHierarchyTargetReferences(HierarchyTransformTarget parentTransformTarget, ContentConfiguration contentConfiguration)
        {
            if (contentConfiguration.TargetReferences == null)
                return;

            var failedTargets = new List<string>();
            for (int index = 0; index < contentConfiguration.TargetReferences.Count; index++)
            {
                TargetReference targetRef = contentConfiguration.TargetReferences[index];

                var targetPath = targetRef.Target;
                var childTargetRef = parentTransformTarget.FindTargetFromPath(targetPath);

                if (childTargetRef != null)
                {
                    childTargetRef.TargetReferenceObject = targetRef;
                    childTargetRef.TrackerAddress = new List<string>() { "ContentConfigurations", _contentIndex, "TargetReferences", index.ToString() };
                }
                else
                {
                    failedTargets.Add(targetPath);
                }
            }

            // TempTargetReferences is read without a null check, unlike TargetReferences above.
            for (int index = 0; index < contentConfiguration.TempTargetReferences.Count; index++)
            {
                TargetReference targetRef = contentConfiguration.TempTargetReferences[index];

                var targetPath = targetRef.Target;
                var childTargetRef = parentTransformTarget.FindTargetFromPath(targetPath);

                if (childTargetRef != null)
                {
                    childTargetRef.TempTargetReferenceObject = targetRef;
                    childTargetRef.TempTrackerAddress = new List<string>() { "ContentConfigurations", _contentIndex, "TempTargetReferences", index.ToString() };
                }
                else
                {
                    failedTargets.Add(targetPath);
                }
            }

            if (failedTargets.Count > 0)
            {
                Debug.LogError("ProcedureContentConfigurationWindow.SetHierarchyTargetReferences: Failed to find the target references in object '" + parentTransformTarget.TargetTransform.name + "':\n" + string.Join("\n", failedTargets), this);
            }
        }

        /// <summary>
        /// Assigns each collider description to the first collider entry on its target node that
        /// has none yet. A node with one BoxCollider and two descriptions therefore takes the
        /// first, and the second is logged with " Too many " appended to its path.
        /// </summary>
        private void SetHierarchyColliderReferences(HierarchyTransformTarget parentTransformTarget, ContentConfiguration contentConfiguration)
        {
            if (contentConfiguration.ColliderDescriptions == null)
                return;

            var failedTargets = new List<string>();
            for (int index = 0; index < contentConfiguration.ColliderDescriptions.Count; index++)
            {
                ColliderDescription colliderDesc = contentConfiguration.ColliderDescriptions[index];

                var targetPath = colliderDesc.Target;
                var childTargetRef = parentTransformTarget.FindTargetFromPath(targetPath);

                if (childTargetRef != null)
                {
                    //find an empty collider entry (should be new)
                    HierarchyColliderTarget foundEmpty = null;
                    if (childTargetRef.Colliders != null)
                    {
                        foreach (HierarchyColliderTarget colliderTarget in childTargetRef.Colliders)
                        {
                            if (colliderTarget.TargetColliderDesc == null)
                            {
                                foundEmpty = colliderTarget;
                                break;
                            }
                        }
                    }

                    if (foundEmpty != null)
                    {
                        foundEmpty.TargetColliderDesc = colliderDesc;
                        foundEmpty.TrackerAddress = new List<string>() { "ContentConfigurations", _contentIndex, "ColliderDescriptions", index.ToString() };
                        continue;
                    }
                    else
                    {
                        targetPath += " Too many ";
                    }
                }


                failedTargets.Add(targetPath);
            }

            if (failedTargets.Count > 0)
            {
                Debug.LogError("ProcedureContentConfigurationWindow.SetHierarchyTargetReferences: Failed to find the collider references in object '" + parentTransformTarget.TargetTransform.name + "':\n" + string.Join("\n", failedTargets), this);
            }
        }

        /// <summary>
        /// An empty or null target counts as coming from the model; any other target must be in
        /// _modelTransformSet.
        /// </summary>
        public bool IsFromModel(string normTarget)
        {
            return string.IsNullOrEmpty(normTarget) || _modelTransformSet.Contains(normTarget);
        }

        private enum EditMode
        {
            None = 0,
            New = 1,
            Edit = 2,
            Replace = 3
        }
    }
    #endregion
}
