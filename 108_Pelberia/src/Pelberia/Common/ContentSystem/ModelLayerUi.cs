/*
 * Builds and runs a panel of per-mesh visibility toggles for a model shown in a content viewer.
 * Setup subscribes to the viewer root's events. When model content loads, the model's renderer
 * hierarchy is walked once into a ModelLayerModel, whose flat EntriesList drives one toggle button
 * per entry, and any state stored in the viewer setup is then applied. User toggles and incoming
 * updates both pass through OnModelLayerButtonClicked, which keeps at least one layer visible and
 * syncs the toggle-all button. The panel is either pinned to an edit menu anchor or floats with
 * its own Canvas, and a static field keeps only one panel open across instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.MixedReality.Toolkit.Input.Utilities;
using Microsoft.MixedReality.Toolkit.UI;
using Modules.SynergyXR_SynergyAppState.Scripts.ModelLayerState;
using Newtonsoft.Json;
using Pelberia.Common.Multiplayer;
using Synergy.Modules.PopupSystem;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using BelvoTo.ContentSystem;
using BelvoTo.ContentSystem.UI;
using BelvoTo.ContentSystem.Viewers;
using BelvoTo.InternalBackend.Analytics;
using BelvoTo.Synergy.Shared;
using BelvoTo.UnityUtil;
using BelvoTo.Utilities;
using Object = UnityEngine.Object;

namespace Pelberia.Common.ContentSystem
{
    
    public class ModelLayerUi : MonoBehaviour, ModelLayerUiNetworkedInterface, IContentUI, ICallbackHandler
    {
        [Header("References")]
        [SerializeField]
        private ObjectManipulator _objectManipulator;
        [SerializeField]
        private Transform _listItems;
        [SerializeField]
        private TextMeshProUGUI _modelName;
        [SerializeField]
        private Button _closeButton;
        [SerializeField]
        private Toggle _resetButton;
        [SerializeField]
        private Toggle _pinButton;
        [SerializeField]
        private Image _pinIcon;
        [SerializeField]
        private SynergyTooltipTrigger _pinTooltip;

        [Header("UI References")]
        [SerializeField]
        private Sprite _pinnedSprite;
        [SerializeField]
        private Sprite _unpinnedSprite;

        [Header("Prefabs")]
        [SerializeField]
        private SectionListEntry _sectionPrefab;
        [SerializeField]
        private GameObject _buttonPrefab;

        [Header("Settings")]
        [SerializeField]
        private Vector3 _localPositionOffset = Vector3.zero;
        [SerializeField]
        private string _pinTooltipText = "Pin to model";
        [SerializeField]
        private string _unpinTooltipText = "Unpin from model";

        /// <summary>
        /// Shared by all instances: the panel currently shown, so that opening another one can hide
        /// it first.
        /// </summary>
        private static ModelLayerUi _currentlyVisibleModelLayerInstance;

        [NonSerialized]
        private ModelLayerModel _modelLayerModel;
        /// <summary>
        /// Invoked with an entry id and its new visibility when a change is to be reported; calls
        /// made with notify false skip it.
        /// </summary>
        public Action<string, bool> UpdateModelLayerDisplayEntry { get; set; }

        private Transform _uiParent;

        private ModelViewer _viewer;
        private ViewerRoot _viewerRoot;
        private ContentEditMenu _contentMenu;
        private Transform _toggleChild;

        /// <summary>
        /// Button for each model entry, keyed by entry id; filled once in SpawnSubMeshListItems and
        /// looked up by UpdateMeshModelLayerEntry and the toggle-all handler.
        /// </summary>
        private readonly Dictionary<string, ModelLayerButton> _toggleButtonList = new Dictionary<string, ModelLayerButton>();
        private Synergy.Modules.PopupSystem.SynergyPopup _fadePopup;
        /// <summary>
        /// Starts pinned; TogglePinnedState keeps this flag, the object manipulator, the icon and
        /// the tooltip in step.
        /// </summary>
        private bool _pinned = true;

        /// <summary>
        /// Button of the only layer still visible, locked so it cannot be switched off; null
        /// whenever zero layers or two or more layers are on.
        /// </summary>
        private ModelLayerButton _lastButton;
        private MenuAnchorSwitch _anchorSwitch;
        private bool _panelActive;
        private bool _hasBuiltModel;
        private string _disabledToggle;
        /// <summary>
        /// False until the model is built; afterwards true only with more than one entry. A null
        /// model or list also gives false, since a lifted comparison with null is false.
        /// </summary>
        public bool HasMoreThanOneLayer {
            get {
                if (!_hasBuiltModel) {
                    return false;
                }

                return _modelLayerModel?.EntriesList?.Count > 1;
            }
        }

        private void Awake()
        {
            // The reset toggle acts as toggle-all for every layer.
            _closeButton.onClick.AddListener(OnCloseButtonClicked);
            _resetButton.onValueChanged.AddListener(OnToggleAllButtonClicked);
            _pinButton.onValueChanged.AddListener(OnTogglePinnedStateButtonPressed);
            
        }

        private void Start()
        {
            // The layout group is off for the first frame and re-enabled at the end of the next
            // one, so it lays out the list again after that frame.
            var verticalLayoutGroup = _listItems.GetComponent<VerticalLayoutGroup>();
            verticalLayoutGroup.enabled = false;
            StartCoroutine(CoroutineRunner.RunAtEndOfNextFrame(() => { verticalLayoutGroup.enabled = true; }));
        }

        private void OnEnable()
        {
            // Every re-enable returns the panel to the pinned state, re-anchoring it when an
            // anchor switch exists.
            TogglePinnedState(true);
        }

        /// <summary>
        /// Wires this panel to one viewer and ends pinned and hidden. If the content viewer is not
        /// a ModelViewer, it returns at once, with no events subscribed.
        /// </summary>
        public void Setup(IContentViewer rootViewer, GameObject viewerRootObject, IViewer contentViewer)
        {
            _uiParent = transform.parent;
            _viewer = contentViewer as ModelViewer;
            if (_viewer == null)
            {
                return;
            }
            _viewer.ModelLayerState.CallbackHandler = this;
            _viewerRoot = rootViewer as ViewerRoot;
            if (_viewerRoot != null)
            {
                _viewerRoot.OnShowModelLayerUi += ShowOrHideModelLayerUi;
                _viewerRoot.OnMediaContentLoaded += OnMediaContentLoaded;
                _viewerRoot.OnDestroyed += OnViewerDestroyed;
                _viewerRoot.OnLockChanged += OnLockStateChanged;
                
                _contentMenu = _viewerRoot.UIRoot.GetComponentInChildren<ContentEditMenu>();
                // The title comes from the first content setup; a null setup, file or title gives
                // "Unnamed".
                _modelName.text = _viewerRoot.GetContentSetups().First()?.File?.GetDisplayTitle() ?? "Unnamed";
                
                if (_viewerRoot.UIRoot.TryGetComponent(out MenuAnchorSwitch anchorSwitch))
                {
                    _anchorSwitch = anchorSwitch;
                    _anchorSwitch.OnAlignPositionChanged += AlignModelLayerPanel;
                }
            }

            TogglePinnedState(true);
            SetPanelActive(false);
        }

        /// <summary>
        /// Locking the content closes an open panel; unlocking does not reopen it.
        /// </summary>
        private void OnLockStateChanged(bool locked)
        {
            if (locked && _panelActive) {
                SetPanelActive(false);
            }
        }

        /// <summary>
        /// Moves a pinned panel onto the edit menu anchor for the given position, with the
        /// configured offset and unit scale. A floating panel is left where the user put it.
        /// </summary>
        private void AlignModelLayerPanel(MenuAnchorSwitch.AlignPosition position)
        {
            if (!_pinned)
            {
                return;
            }
            Transform contentEditMenuParent = GetContentEditMenuParent(position);
            var transform1 = transform;
            transform1.SetParent(contentEditMenuParent);
            transform1.localPosition = _localPositionOffset;
            // Matches the anchor's rotation; the local rotation is now relative to that anchor.
            transform1.localRotation = Quaternion.identity;
            transform1.localScale = Vector3.one;
        }

        /// <summary>
        /// Builds only for Model content and only the first time; later loads keep the existing
        /// buttons and state.
        /// </summary>
        private void OnMediaContentLoaded(ContentType contentType) {
            if (contentType != ContentType.Model) {
                return;
            }

            if (_hasBuiltModel) {
                return;
            }
            
            Debug.Log("ML: OnMediateContentLoaded: Build model with " + _viewer.transform.name);
            BuildModel(_viewer.transform);
            // Stored state is applied after building, because UpdateMeshModelLayerEntry ignores
            // updates until the buttons exist.
            ApplyStoredModelLayerModel();
        }

        /// <summary>
        /// Restores visibility saved in the viewer's ModelViewerSetup. Returns unchanged when there
        /// is no root, the setup is another type, the stored bytes are null or empty, or decoding
        /// yields null.
        /// </summary>
        private void ApplyStoredModelLayerModel()
        {
            if (_viewerRoot == null)
            {
                return;
            }
            if (_viewerRoot.ContentViewerSetup is not ModelViewerSetup modelViewerSetup)
            {
                return;
            }
            if (modelViewerSetup.ModelLayerModel.IsNullOrEmpty())
            {
                return;
            }
            ModelLayerModel decompressedModelLayerModel = VisibilityModelFromByteArray(modelViewerSetup.ModelLayerModel) as ModelLayerModel;
            if (decompressedModelLayerModel == null)
            {
                return;
            }
            // Takes the non-notifying path, so restored state is not reported through
            // UpdateModelLayerDisplayEntry.
            UpdateMeshModelLayerModel(decompressedModelLayerModel);
        }

        /// <summary>
        /// Shows or hides the panel and keeps the static current-instance field in step; when
        /// hiding, a field pointing to another instance is left alone.
        /// </summary>
        private void SetPanelActive(bool active)
        {
            _panelActive = active;
            gameObject.SetActive(_panelActive);
            // A panel being hidden is re-attached to the menu anchor. This needs _anchorSwitch,
            // which Setup only sets when the UI root has a MenuAnchorSwitch; otherwise it is skipped.
            if (!_panelActive && _anchorSwitch != null)
            {
                AlignModelLayerPanel(_anchorSwitch.HorizontalAlignPosition);
            }
            if (_panelActive) {
                _currentlyVisibleModelLayerInstance = this;
            } else {
                if (_currentlyVisibleModelLayerInstance == this) {
                    _currentlyVisibleModelLayerInstance = null;
                }
            }

            // Only opening creates the "Opened" analytics event.
            if (!active)
            {
                return;
            }
            new CustomAnalyticsEvent("ModelLayer", new Dictionary<string, object>()
            {
                {"Opened", true}
            });
        }

        /// <summary>
        /// Creates a fresh model from the hierarchy under modelRoot, then its buttons. With one
        /// entry or none, the edit menu's model layer button is disabled, as there is nothing to
        /// choose between.
        /// </summary>
        private void BuildModel(Transform modelRoot)
        {
            _modelLayerModel = new ModelLayerModel();
            PopulateEntriesRecursively(modelRoot, _modelLayerModel.rootLayerEntry);

            SpawnSubMeshListItems();
            if (_modelLayerModel.EntriesList.Count <= 1)
            {
                _contentMenu.DisableModelLayerUiButton();
            }
            
            _hasBuiltModel = true;
            // Published to the viewer's ModelLayerState once the flag is set.
            _viewer.ModelLayerState.HasBuiltModel.Set(_hasBuiltModel, false);
        }

        /// <summary>
        /// Rebuilds EntriesDict and EntriesList from scratch. The walker passes each node's id and
        /// its parent's id. A parent is found only if it was visited earlier; otherwise, or for a
        /// null parentId, the entry hangs under rootEntry. EntriesList keeps visit order, which
        /// sets both the button order and the toggle-all order. A repeated id makes Dictionary.Add
        /// throw.
        /// </summary>
        private void PopulateEntriesRecursively(Transform modelRoot, ModelLayerEntry rootEntry)
        {
            _modelLayerModel.EntriesDict = new Dictionary<string, ModelLayerEntry>();
            _modelLayerModel.EntriesList = new List<ModelLayerEntry>();
            modelRoot.RunThroughRendererHierarchy((id, parentId, parentTransform, nodeTransform, nodeRenderer) =>
            {
                ModelLayerEntry parentEntry = null;
                if (parentId != null)
                {
                    _modelLayerModel.EntriesDict.TryGetValue(parentId, out parentEntry);
                }

                if (parentEntry == null)
                {
                    parentEntry = rootEntry;
                }
                
                var newModelLayerEntry = new ModelLayerEntry
                {
                    Id = id,
                    Parent = parentEntry,
                    Name = nodeTransform.name,
                    RendererGameObject = nodeRenderer != null ? nodeRenderer.gameObject : null,
                    Renderer = nodeRenderer
                };
                parentEntry?.Children.Add(newModelLayerEntry);
                _modelLayerModel.EntriesDict.Add(id, newModelLayerEntry);
                _modelLayerModel.EntriesList.Add(newModelLayerEntry);
            });
        }

        private void SpawnSubMeshListItems()
        {
            // Stops a second set of buttons from being added; BuildModel sets the flag only after
            // calling this.
            if (_hasBuiltModel)
            {
                return;
            }
            // All buttons go into one section, in EntriesList order.
            SectionListEntry sectionListEntry = Instantiate(_sectionPrefab, _listItems);
            foreach (var entry in _modelLayerModel.EntriesList)
            {
                var buttonGameObject = sectionListEntry.AddChild(_buttonPrefab);
                if (!buttonGameObject.TryGetComponent(out ModelLayerButton modelLayerButton))
                {
                    Debug.LogError("No ModelLayerButton component on Button prefab!");
                    // The entry then has no button, so later lookups by its id find nothing.
                    continue;
                }
                
                modelLayerButton.Description.text = entry.Name;
                modelLayerButton.OverlayButton.HighlightGameObject = entry.Renderer.gameObject;
                // The new value is ignored here; OnModelLayerButtonClicked reads Toggle.isOn
                // itself.
                modelLayerButton.Toggle.onValueChanged.AddListener((bool isOn) =>
                {
                    OnModelLayerButtonClicked(entry, modelLayerButton, true);
                });
                modelLayerButton.InvisiblePopupButton.onClick.AddListener(OnPopupButtonClicked);
                // The hidden popup button becomes clickable only on the locked, last visible
                // layer.
                modelLayerButton.SetPopupButtonInteractable(false);
                
                _toggleButtonList.Add(entry.Id, modelLayerButton);
            }

            // With a single button there is nothing to hide. Its toggle is locked, its popup
            // explains why, and toggle-all is disabled.
            if (_toggleButtonList.Count <= 1)
            {
                // SectionList.SearchForToggles executed before the toggle has been added
                // -> thus set toggle to not interactable here
                if (_toggleButtonList.Count > 0)
                {
                    var modelLayerButton = _toggleButtonList.Values.First();
                    if (modelLayerButton != null)
                    {
                        modelLayerButton.SetToggleInteractable(false);
                        modelLayerButton.SetPopupButtonInteractable(true);
                    }
                }

                _resetButton.interactable = false;
            }
        }

        /// <summary>
        /// Applies one button's state, then enforces that at least one layer stays visible. The
        /// previously locked button is unlocked first, and the toggles that are on are counted. If
        /// exactly one is on, that button is locked and its popup enabled. Example: with three
        /// layers, switching two off leaves a count of 1, so the remaining toggle cannot be clicked
        /// off.
        /// </summary>
        private void OnModelLayerButtonClicked(ModelLayerEntry entry, ModelLayerButton button, bool notify)
        {
            if (_lastButton != null)
            {
                _lastButton.SetToggleInteractable(true);
                _lastButton.SetPopupButtonInteractable(false);
                _lastButton = null;
            }

            SetModelLayerButtonAndRenderer(entry, button.Toggle.isOn, notify);

            int activeToggleCount = 0;
            ModelLayerButton toggledOnButton = null;
            foreach (var modelLayerButton in _toggleButtonList.Values.Where(modelLayerButton => modelLayerButton.Toggle.isOn))
            {
                activeToggleCount++;
                toggledOnButton = modelLayerButton;
            }

            // Set without notify, so this sync does not run OnToggleAllButtonClicked; the toggle
            // shows on only when every toggle is on.
            _resetButton.SetIsOnWithoutNotify(activeToggleCount == _toggleButtonList.Count);

            if (activeToggleCount != 1)
            {
                return;
            }

            _lastButton = toggledOnButton;
            if (_lastButton == null)
            {
                return;
            }

            _lastButton.SetToggleInteractable(false);
            _lastButton.SetPopupButtonInteractable(true);
        }

        /// <summary>
        /// The renderer and the entry flag change together; notify decides whether the change is
        /// reported.
        /// </summary>
        private void SetModelLayerButtonAndRenderer(ModelLayerEntry entry, bool state, bool notify = true)
        {
            entry.Renderer.enabled = state;
            entry.Visible = state;
            if (notify)
            {
                UpdateModelLayerDisplayEntry?.Invoke(entry.Id, state);
            }
        }

        private void OnPopupButtonClicked()
        {
            ShowPopup();
        }

        private void ShowPopup()
        {
            // Closes any popup still showing before opening a new one, so messages never stack.
            if (_fadePopup != null)
            {
                _fadePopup.ClosePopup();
                _fadePopup = null;
            }
            
            _fadePopup=PopupManager.Instance.CallFadePopup(new PopupSettings
            {
                Message = "At least one mesh must stay visible",
                MessageType = PopupManager.MessageType.Error
            });
        }

        public ModelLayerModel GetModelLayerModel()
        {
            return _modelLayerModel;
        }

        /// <summary>
        /// Gives an empty array before the model is built; otherwise the compressed JSON, which is
        /// also empty if serialization fails.
        /// </summary>
        public byte[] GetCompressedModelLayerModel()
        {
            if (_modelLayerModel == null)
            {
                return Array.Empty<byte>();
            }
            return VisibilityModelToByteArray();
        }

        /// <summary>
        /// Flat map of entry id to visibility; empty before the model is built.
        /// </summary>
        public Dictionary<string, bool> GetModelLayerDictionary()
        {
            var entryDict = new Dictionary<string, bool>();
            if (_modelLayerModel == null)
            {
                return entryDict;
            }
            foreach (var entry in _modelLayerModel.EntriesDict.Values)
            {
                entryDict.Add(entry.Id, entry.Visible);
            }

            return entryDict;
        }

        /// <summary>
        /// Applies a whole incoming model. It first builds the local model if needed, which
        /// requires Setup to have found a ModelViewer. The incoming tree is flattened by id and
        /// each entry applied without notification. Ids unknown locally are skipped, and anything
        /// that is not a ModelLayerModel is ignored.
        /// </summary>
        public void UpdateMeshModelLayerModel(object modelLayerModel)
        {
            if (!_hasBuiltModel) {
                BuildModel(_viewer.transform);
            }
            
            if (modelLayerModel is not ModelLayerModel castedModelModel)
            {
                return;
            }
            
            var entryDict = new Dictionary<string, ModelLayerEntry>();
            BuildModelEntryDictionary(castedModelModel.rootLayerEntry, entryDict);
            foreach (var entry in entryDict)
            {
                UpdateMeshModelLayerEntry(entry.Key, entry.Value.Visible, false);
            }
        }

        /// <summary>
        /// Depth-first flattening. Entries with a null or empty id, such as a root with no id, are
        /// not added, but their children still are. Repeated ids make Add throw.
        /// </summary>
        private void BuildModelEntryDictionary(ModelLayerEntry modelEntry, Dictionary<string, ModelLayerEntry> modelEntries)
        {
            if (modelEntry == null)
            {
                return;
            }

            if (!string.IsNullOrEmpty(modelEntry.Id))
            {
                modelEntries.Add(modelEntry.Id, modelEntry);
            }
            foreach (var entry in modelEntry.Children)
            {
                BuildModelEntryDictionary(entry, modelEntries);
            }
        }

        /// <summary>
        /// Sets one entry's visibility by id and returns silently if the entry or its button is
        /// missing. With notify true, setting isOn fires the toggle listener when the value
        /// changes, which reports the change; with false, the toggle moves silently.
        /// </summary>
        public void UpdateMeshModelLayerEntry(string entry, bool toggleState, bool notify = true)
        {
            if (!_hasBuiltModel)
            {
                // Can happen in combination with editor mode where the model layer ui receives the model layer model
                // before the model was actually built the first time in case it is shown via the open button
                return;
            }
            

            if (!_modelLayerModel.EntriesDict.TryGetValue(entry, out var modelLayerEntry))
            {
                return;
            }
            if (!_toggleButtonList.TryGetValue(modelLayerEntry.Id, out var sectionListToggle))
            {
                return;
            }
            modelLayerEntry.Visible = toggleState;
            _modelLayerModel.EntriesDict[entry].Renderer.enabled = toggleState;
            var toggle = _toggleButtonList[entry].Toggle;
            if (notify)
            {
                toggle.isOn = toggleState;
            }
            else
            {
                toggle.SetIsOnWithoutNotify(toggleState);
            }
            // Re-checks the at-least-one-visible rule and the toggle-all state without reporting.
            OnModelLayerButtonClicked(modelLayerEntry, sectionListToggle, false);
        }

        /// <summary>
        /// Handles the viewer's show request in three cases. If another panel is open, that one is
        /// hidden and this one shown pinned. If this one floats, it is only pinned back. Otherwise
        /// its visibility flips.
        /// </summary>
        private void ShowOrHideModelLayerUi()
        {
            if (_currentlyVisibleModelLayerInstance != null && _currentlyVisibleModelLayerInstance != this)
            {
                _currentlyVisibleModelLayerInstance.SetPanelActive(false);
                SetPanelActive(true);
                TogglePinnedState(true);
                return;
            }
            if (!_pinned)
            {
                TogglePinnedState(true);
                return;
            }
            SetPanelActive(!_panelActive);
        }

        private void OnTogglePinnedStateButtonPressed(bool pinned)
        {
            TogglePinnedState(pinned);
            // Clears the UI selection so the toggle is not left selected after the press.
            EventSystem.current.SetSelectedGameObject(null);

            new CustomAnalyticsEvent("ModelLayer", new Dictionary<string, object>()
            {
                {"Pinned", pinned}
            });
        }

        /// <summary>
        /// Pinning turns off free manipulation, snaps the panel to the menu anchor and destroys its
        /// own Canvas and CanvasUtility, which Unity removes at the end of the frame. Unpinning
        /// moves it under the shared ViewerUIParent with a new Canvas and CanvasUtility. If no
        /// ViewerUIParent exists, the panel stays where it is, though the manipulator, icon and
        /// tooltip already show the unpinned state.
        /// </summary>
        private void TogglePinnedState(bool pinned)
        {
            _pinned = pinned;
            SetObjectManipulatorActive(!_pinned);
            SetPinSprite(_pinned);
            SetPinTooltip(_pinned);
            if (_pinned)
            {
                
                if (_anchorSwitch != null)
                {
                    AlignModelLayerPanel(_anchorSwitch.HorizontalAlignPosition);
                }
                if (gameObject.TryGetComponent(typeof(CanvasUtility), out var canvasUtility))
                {
                    Destroy(canvasUtility);
                }
                if (gameObject.TryGetComponent(typeof(Canvas), out var canvas))
                {
                    Destroy(canvas);
                }
            }
            else
            {
                var viewerUIParent = ViewerUIParent.StaticInstance;
                if (viewerUIParent == null)
                {
                    return;
                }
                transform.SetParent(viewerUIParent.transform);
                gameObject.AddComponent<Canvas>();
                gameObject.AddComponent<CanvasUtility>();
            }
        }

        private void SetObjectManipulatorActive(bool active)
        {
            _objectManipulator.enabled = active;
        }

        private void SetPinSprite(bool pinned)
        {
            _pinIcon.sprite = pinned ? _pinnedSprite : _unpinnedSprite;
        }

        /// <summary>
        /// The tooltip names the action the button would take, so a pinned panel shows the unpin
        /// text. The tooltip is disabled around the update and then enabled again.
        /// </summary>
        private void SetPinTooltip(bool pinned)
        {
            _pinTooltip.enabled = false;
            _pinTooltip.SetTooltip(pinned ? _unpinTooltipText : _pinTooltipText);
            _pinTooltip.UpdateTooltip();
            _pinTooltip.enabled = true;
        }

        /// <summary>
        /// Left and right positions map to their own anchors; any other position uses the
        /// right-side anchor.
        /// </summary>
        private Transform GetContentEditMenuParent(MenuAnchorSwitch.AlignPosition position)
        {
            if (position == MenuAnchorSwitch.AlignPosition.Leftside || position == MenuAnchorSwitch.AlignPosition.Rightside)
            {
                return _contentMenu.GetAnchor(position);
            }

            return _contentMenu.GetAnchor(MenuAnchorSwitch.AlignPosition.Rightside);
        }

        /// <summary>
        /// Applies the toggle-all state in reverse list order, reporting each change. When
        /// switching all off, the loop stops as soon as one layer is left on. Example with three
        /// visible entries: the third and second go off, leaving one on, so _lastButton is set and
        /// the first entry stays visible.
        /// </summary>
        private void OnToggleAllButtonClicked(bool on)
        {
            foreach (var entry in _modelLayerModel.EntriesList.AsEnumerable().Reverse())
            {
                var button = _toggleButtonList[entry.Id];
                if (!on && _lastButton != null) {
                    return;
                }
                button.Toggle.SetIsOnWithoutNotify(on);
                OnModelLayerButtonClicked(entry, button, true);
            }
        }

        private void OnCloseButtonClicked()
        {
            SetPanelActive(false);
        }

        /// <summary>
        /// Destroying this object triggers OnDestroy, which removes the event handlers.
        /// </summary>
        private void OnViewerDestroyed(IContentViewer viewer)
        {
            Destroy(gameObject);
        }

        /// <summary>
        /// Removes each handler added in Setup and clears the shared field if it points to this
        /// instance.
        /// </summary>
        private void OnDestroy()
        {
            if (_anchorSwitch != null)
            {
                _anchorSwitch.OnAlignPositionChanged -= AlignModelLayerPanel;
            }
            // OnLockChanged is unsubscribed here along with the other viewer root events.
            if (_viewerRoot != null)
            {
                _viewerRoot.OnLockChanged -= OnLockStateChanged;
                _viewerRoot.OnShowModelLayerUi -= ShowOrHideModelLayerUi;
                _viewerRoot.OnMediaContentLoaded -= OnMediaContentLoaded;
                _viewerRoot.OnDestroyed -= OnViewerDestroyed;
            }
            if (_currentlyVisibleModelLayerInstance == this)
            {
                _currentlyVisibleModelLayerInstance = null;
            }
        }

        /// <summary>
        /// Serializes the model as JSON, with type names where needed and null values included,
        /// then compresses it. Any exception is logged and gives an empty array.
        /// </summary>
        public byte[] VisibilityModelToByteArray()
        {
            try
            {
                return JsonHelper.ToJson(GetModelLayerModel(), false, TypeNameHandling.Auto, NullValueHandling.Include).Compress();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return Array.Empty<byte>();
            }
        }

        /// <summary>
        /// Decompresses to a string and drops everything before the first '{' before parsing. With
        /// no '{' present, the slice starts at -1 and throws; like any parse failure, this is
        /// logged and gives null.
        /// </summary>
        public object VisibilityModelFromByteArray(byte[] visibilityModel)
        {
            try
            {
                var decompressed = visibilityModel.Decompress();
                
                string trimmed = decompressed[decompressed.IndexOf("{", StringComparison.Ordinal)..];
                return JsonHelper.FromJson<ModelLayerModel>(trimmed);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return null;
            }
        }
    }
}
