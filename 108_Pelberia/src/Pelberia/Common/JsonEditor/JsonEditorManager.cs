/*
 * Coordinates the nested JSON editing windows of the procedure editor around one edited object.
 * SetEditedObject swaps that object and rebuilds the undo stack, drag handler and copy/cut/paste
 * handler that every window spawned by SpawnNewWindow shares. Hover and selection state are
 * delegated to the selection setup of the editor's current window setup, and selection changes
 * also refresh the inspector. Layout is deferred: RequestLayout only counts requests, and each
 * Update consumes at most one by running UpdateLayout under a one-slot semaphore.
 * RelayoutActiveWindows places the registered windows in columns from the right edge and shifts
 * the main camera's projection so the scene stays centred in the uncovered area. Init must run
 * before spawning, layout or selection, because those paths use Editor and the canvas it finds.
 */
using Newtonsoft.Json;
using RTG;
using Pelberia.Common;
using Pelberia.Common.Procedures;
using Pelberia.Common.Setup;
using Pelberia.Common.Undo;
using Synergy.SynergyAppState;
using Synergy.StateManager;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.Serialization;

namespace Pelberia.Common.JsonEditor
{
    /// <summary>
    /// Manages the overall layout and navigation of the n-times nested JsonWindows.
    /// All windows should have a direct parent that is this class.
    /// </summary>
    public class JsonEditorManager : MonoBehaviour
    {
        /// <summary>
        /// Gap in canvas units between window columns and from the right edge;
        /// RelayoutActiveWindows starts the first column at minus this value.
        /// </summary>
        [SerializeField] float _horizontalWindowMargin = 60;
        /// <summary>
        /// Gap between windows stacked in one column; it is also the top offset when the window bar
        /// is inactive.
        /// </summary>
        [SerializeField] float _verticalWindowMargin = 60;

        /// <summary>
        /// Windows are instantiated under this transform, its rect is the layout area, and its
        /// active children are what GetVisibleWindowCount counts.
        /// </summary>
        [SerializeField] RectTransform _windowParent;

        [FormerlySerializedAs("_rightMenuPrefab")] [SerializeField] ContextMenu contextMenuPrefab;

        [SerializeField] ProcedureEditorHotkeys _procedureEditorHotkeys;

        /// <summary>
        /// Layout order is the order of this list: RelayoutActiveWindows walks it from index 0 and
        /// places each window left of or below the previous one. It only grows through
        /// RegisterWindow.
        /// </summary>
        readonly List<JsonWindow> _activeWindows = new List<JsonWindow>();
        /// <summary>
        /// While this is null, Update, UpdateLayout, ForceRefresh, SpawnNewWindow and the camera
        /// offset all return early.
        /// </summary>
        object _editedObject;
        JsonSerializerSettings _deserializerSettings;
        /// <summary>
        /// Highest layout level still pending; RequestLayout only raises it, and
        /// CheckForLayoutChanges lowers it by one step per frame.
        /// </summary>
        JsonWindow.LayoutLevel _layoutLevel = JsonWindow.LayoutLevel.Structure;

        /// <summary>
        /// Event signature for OnSelectionChanged.
        /// </summary>
        /// <param name="oldSelection">The field or object selection state before the change.</param>
        /// <param name="newSelection">The selected field or object, or null if nothing or something without a Json equivalent is selected.</param>
        public delegate void OnSelectionChangedEvent(TypeInstanceTracker oldSelection, TypeInstanceTracker newSelection);

        public delegate void OnSelectionRefreshedEvent(TypeInstanceTracker selection);

        public delegate void OnDoubleClickTriggeredEvent(TypeInstanceTracker doubleClickedTracker);

        public delegate void OnChangeFocusEvent(TypeInstanceTracker lastFocus, TypeInstanceTracker enteredFocus);

        public delegate void OnFocusRequestedEvent();

        /// <summary>
        /// Public delegate fields rather than events, so any holder of the manager can assign or
        /// invoke them; they are handed to the selection setup as callbacks.
        /// </summary>
        public OnSelectionChangedEvent OnSelectionChanged;
        public OnSelectionRefreshedEvent OnSelectionRefreshed;
        public OnDoubleClickTriggeredEvent OnDoubleClickTriggered;

        /// <summary>
        /// Optional global gate on Update; when it is set and returns false, layout, hotkeys and
        /// camera checks are skipped for that frame.
        /// </summary>
        public static Func<bool> UpdateAllowedFunc;

        public JsonWindow.LayoutLevel LayoutLevel => _layoutLevel;

        /// <summary>
        /// The selection as configured based on the current top hierarchy window.
        /// </summary>
        public JsonSelectionSetup SelectionSetup => Editor.CurrentWindowSetup?.SelectionSetup ?? _dummySelectionSetup;

        /// <summary>
        /// Fallback used while the editor has no current window setup, so the selection members
        /// below always have a target; reading SelectionSetup still needs Editor to be set by Init.
        /// </summary>
        JsonSelectionSetup _dummySelectionSetup = new JsonSelectionSetup();

        public JsonSelectionInfo CurrentSelectionInfo => SelectionSetup.CurrentSelectionInfo;

        #region Layout Settings

        public float VerticalWindowMargin => _verticalWindowMargin;

        #endregion Layout Settings

        #region Events

        /// <summary>
        /// Invoked when the focus changes on any object.
        /// Both parameters can be null: When null either no item was
        /// focused before or no item is focused now.
        /// </summary>
        public event OnChangeFocusEvent OnUpdateFocus;

        /// <summary>
        /// Passed to the hotkey component in TestForKeyboardCommands, which decides when to raise
        /// it.
        /// </summary>
        public event OnFocusRequestedEvent OnFocusRequested;

        /// <summary>
        /// Invoked when the escape key is pressed
        /// </summary>
        public event Action EscapeKeyPressed;

        #endregion Events

        #region Focus

        /// <summary>
        /// The portion of the tree that is hovered over; will be null if nothing hovered.
        /// Changing this will fire the OnUpdateFocus event, no matter if the value really changed.
        /// </summary>
        public TypeInstanceTracker CurrentlyHoveredItem
        {
            get => _currentlyHoveredItem;
            set
            {
                // The previous value is captured before the write so listeners receive both ends
                // of the change.
                var lastFocus = _currentlyHoveredItem;
                _currentlyHoveredItem = value;
                OnUpdateFocus?.Invoke(lastFocus, _currentlyHoveredItem);
            }
        }

        TypeInstanceTracker _currentlyHoveredItem;

        /// <summary>
        /// The portion of the tree that is currently selected (field or object); will be null if
        /// nothing is selected or if the selection is something without a Json equivalent.
        /// Changing this will fire the OnSelectionChanged event
        /// </summary>
        public TypeInstanceTracker CurrentlySelectedItem
        {
            get => SelectionSetup.CurrentlySelectedItem;
            // The two callbacks are handed over so that the selection setup raises the change and
            // refresh notifications itself; OnSelectionChangedExtra also refreshes the inspector.
            set => SelectionSetup.SetCurrentlySelectedItem(value, OnSelectionChangedExtra,
                OnSelectionRefreshed);
        }

        /// <summary>
        /// Every selection change goes through here, so listeners are told first and then the
        /// inspector is refreshed with clearing allowed.
        /// </summary>
        void OnSelectionChangedExtra(TypeInstanceTracker oldSelection, TypeInstanceTracker newSelection)
        {
            OnSelectionChanged?.Invoke(oldSelection, newSelection);
            RefreshInspectorSelection(true);
        }


        /// Hide the inspector info if it relates to something that is deselected
        public void RefreshInspectorSelection(bool allowClear = false)
        {
            // Picks the inspector tab from the cached tracker of the current selection. A null
            // tracker clears the inspector only when allowClear is set; a tracker from a window
            // whose ID is not "TOPHIERARCHY" leaves the inspector unchanged. Otherwise the value's
            // type picks the key: Step gives "STEPS", EventGroup or EventConfiguration gives
            // "EVENTS", BaseContentConfiguration gives "CONTENT", and any other value leaves the
            // inspector as it is.
            var   setup = CommonSetupScript.StaticReference.ProcedureEditor;
            var item = CurrentSelectionInfo?.CachedTracker;
            switch (item)
            {
                case null:
                    if (allowClear)
                        setup.SetInspectorContent(null, null);
                    break;
                // The empty property pattern matches any non-null tracker, so this case only
                // filters on the window ID; null was already taken by the case above.
                case {} when item.Window.WindowID != "TOPHIERARCHY":
                    break;
                default:
                    switch (item.Value)
                    {
                        case Step _:
                            setup.SetInspectorContent(item, "STEPS");
                            break;
                        case EventGroup _:
                        case EventConfiguration _:
                            setup.SetInspectorContent(item, "EVENTS");
                            break;
                        case BaseContentConfiguration _:
                            setup.SetInspectorContent(item, "CONTENT");
                            break;
                    }

                    break;
            }
        }

        /// <summary>
        /// Only stored and exposed through FreshSelectBlocked; nothing in this class reads it.
        /// </summary>
        bool _freshSelectBlocked;

        public bool FreshSelectBlocked
        {
            get => _freshSelectBlocked;
            set => _freshSelectBlocked = value;
        }

        #endregion Focus

        #region Selection

        /// <summary>
        /// The standard Json selection.
        /// </summary>
        public JsonSelectionInfo HandlerSelectionInfo => SelectionSetup.HandlerSelectionInfo;

        public TypeInstanceTracker HandlerSelection
        {
            get => SelectionSetup.HandlerSelection;
            set => SelectionSetup.HandlerSelection = value;
        }

        public void AddSecondarySelection(TypeInstanceTracker secondary) => SelectionSetup.AddSecondarySelection(secondary);

        public bool
            IsSecondarySelected(TypeInstanceTracker secondary) => SelectionSetup.IsSecondarySelected(secondary);

        /// <summary>
        /// Uses == on the trackers, so a primary match requires the same tracker the selection
        /// setup holds.
        /// </summary>
        public bool IsPrimaryOrSecondarySelected(TypeInstanceTracker tracker) =>
            CurrentlySelectedItem == tracker || IsSecondarySelected(tracker);

        #endregion Selection

        #region Camera Handling

        /// <summary>
        /// Camera state captured in Awake; the original pose and clip planes are restored by
        /// ResetCameraPerspective and CloseAll.
        /// </summary>
        Camera _mainCamera;
        Vector3 _originalCameraPos;
        Quaternion _originalCameraRotation;
        float _originalNearClipPlane;
        float _originalFarClipPlane;

        /// <summary>
        /// Snapshot values compared every frame by UpdateCameraSettings; any difference triggers a
        /// relayout.
        /// </summary>
        bool _previousCameraIsOrthographic;
        float _previousCameraOrthographicSize;
        /// <summary>
        /// Fraction of the canvas width covered by windows, written by RelayoutActiveWindows and
        /// used both for the projection shift and for AdjustedForwardVector.
        /// </summary>
        float _horizontalOffset;
        int _previousScreenWidth;
        int _previousScreenHeight;

        /// <summary>
        /// You can set this value to move the camera horizontally. Useful for expanding the json window without the content being hidden behind it.
        /// </summary>
        public float CameraCenterHorizontalOffset
        {
            get => _horizontalOffset;
            set
            {
                // Every write re-applies the camera projection, even when the value is unchanged.
                _horizontalOffset = value;
                UpdateCameraToCurrentWindowWidth();
            }
        }

        #endregion

        #region Selection Refresh & Typing

        /// <summary>
        /// So that the content isn't read only until we write:
        /// Initiates searches (e.g. steps and events) based on the current info and
        /// reselects whatever is selected (if not cleared)
        /// </summary>
        /// <param name="forceRefresh"></param>
        public void RefreshSelections(bool forceRefresh = false) =>
            SelectionSetup.RefreshSelections(OnSelectionChangedExtra, OnSelectionRefreshed, forceRefresh);

        /// <summary>
        /// The input field currently being edited (usually null)
        /// </summary>
        public TMP_InputField CurrentlySelectedInputField
        {
            get => SelectionSetup.CurrentlySelectedInputField;
            set => SelectionSetup.CurrentlySelectedInputField = value;
        }

        /// <summary>
        /// Entry point for clicks; the double-click and both selection callbacks are passed through
        /// so the selection setup can raise them.
        /// </summary>
        public void SetSelectedItemManually(TypeInstanceTracker item, TMP_InputField selectedField, bool doubleClick)
        {
            SelectionSetup.SetSelectedItemManually(item, selectedField, doubleClick, OnDoubleClickTriggered,
                OnSelectionChangedExtra, OnSelectionRefreshed);
        }

        /// <summary>
        /// Descends from the given tracker through each type's ChildSelectField before selecting.
        /// For a newly added item, any mode other than None descends; for an existing item, only
        /// ChildSelectMode.All does. Every child reached is marked FreshSelection, and the walk
        /// stops at the first missing child, selecting the last tracker found. A null item skips
        /// the loop and clears the selection.
        /// </summary>
        public void SetSelectedItemInternal(TypeInstanceTracker item, bool isNewlyAdded)
        {
            while (item != null)
            {
                var info = item.TypeInfo;
                // Because && binds tighter than ||, this reads: stop if mode is None, or if the
                // item is not new and the mode is not All.
                if (info.ChildSelectMode == ChildSelectMode.None || !isNewlyAdded &&
                    info.ChildSelectMode != ChildSelectMode.All)
                    break;
                var child = item.FindChildNamed(info.ChildSelectField);
                if (child != null)
                {
                    Debug.Log($"Found child named {info.ChildSelectField}");
                    item                = child;
                    item.FreshSelection = true;
                }
                else
                {
                    Debug.LogWarning($"Could not find child named {info.ChildSelectField}");
                    break;
                }
            }

            // Assigning through the property runs the selection setup and therefore the change
            // callbacks and the inspector refresh.
            CurrentlySelectedItem = item;
        }

        #endregion Selection Refresh & Typing

        /// <summary>
        /// Trackers currently under the pointer, innermost last, so leaving an inner item falls
        /// back to the outer one that is still hovered.
        /// </summary>
        readonly List<TypeInstanceTracker> _hoverStack = new List<TypeInstanceTracker>();

        /// <summary>
        /// On enter, entries unrelated to the new tracker are pruned before it is pushed, which
        /// discards stale entries whose exit was never reported. On exit, List.Remove drops only
        /// the first matching entry, and the hover falls back to the top of the stack or to null.
        /// Null trackers are ignored in both directions.
        /// </summary>
        public void SetHovered(TypeInstanceTracker tracker, bool hover)
        {
            if (tracker == null)
            {
                return;
            }

            if (hover)
            {
                RemoveUnrelatedItemsFromStack(tracker);
                _hoverStack.Add(tracker);
                CurrentlyHoveredItem = tracker;
            }
            else
            {
                _hoverStack.Remove(tracker);
                CurrentlyHoveredItem = _hoverStack.Count > 0 ? _hoverStack[^1] : null;
            }
        }

        /// <summary>
        /// An entry survives only if its own hierarchy (itself, parent, grandparent) shares at
        /// least one tracker by reference with the new tracker's hierarchy. For example, a sibling
        /// under the same parent shares that parent and is kept, while an item in another branch
        /// with no common tracker within two levels is removed. Null entries are always removed.
        /// </summary>
        private void RemoveUnrelatedItemsFromStack(TypeInstanceTracker tracker)
        {
            if (_hoverStack.Count == 0)
            {
                return;
            }

            var trackerHierarchy = GetTrackerHierarchy(tracker);
            _hoverStack.RemoveAll((item) =>
            {
                if (item == null)
                {
                    return true;
                }

                // FirstOrDefault returning null means no shared part, because GetTrackerHierarchy
                // never adds null entries.
                if (GetTrackerHierarchy(item).FirstOrDefault((itemPart) =>
                    {
                        return trackerHierarchy.Any((trackerPart) => ReferenceEquals(itemPart, trackerPart));
                    }) == null)
                {
                    return true;
                }

                return false;
            });
        }

        /// <summary>
        /// Returns at most three trackers: the tracker, its parent and its grandparent, or an empty
        /// list for null. Relatedness is therefore only judged within two levels up.
        /// </summary>
        private List<TypeInstanceTracker> GetTrackerHierarchy(TypeInstanceTracker tracker)
        {
            List<TypeInstanceTracker> p = new();

            if (tracker == null)
            {
                return p;
            }

            p.Add(tracker);

            if (tracker.Parent != null)
            {
                p.Add(tracker.Parent);
                if (tracker.Parent.Parent != null)
                {
                    p.Add(tracker.Parent.Parent);
                }
            }

            return p;
        }

        /// <summary>
        /// True only while an object is being edited and at least one window is registered, whether
        /// or not those windows are active.
        /// </summary>
        public bool IsVisible => _editedObject != null && _activeWindows.Count > 0;

        /// <summary>
        /// Lookup is keyed by prefab, so there is at most one open instance per prefab; returns
        /// null when that prefab has not been spawned.
        /// </summary>
        public JsonWindow GetOpenWindow(JsonWindow windowPrefab)
        {
            _windowPrefabDict.TryGetValue(windowPrefab, out var window);
            return window;
        }

        /// <summary>
        /// One-slot semaphore serialising SetEditedObject, SpawnNewWindow, ForceRefresh,
        /// UpdateLayout and CloseAll. It is not reentrant, so code running while it is held must
        /// not call those methods and wait for them.
        /// </summary>
        readonly SemaphoreSlim           _editorLock        = new(1, 1);
        /// <summary>
        /// Maps each window prefab to its spawned instance; SpawnNewWindow consults it to avoid
        /// duplicates, and DeRegisterAndDestroyWindow removes entries by value.
        /// </summary>
        Dictionary<JsonWindow, JsonWindow> _windowPrefabDict = new();

        public UndoStack              Undo => _undo;
        public IJsonValidationHandler ValidationHandler { get; set; }

        #region JsonWidget Properties

        public ProcedureEditor Editor { get; private set; }
        public List<string> InspectorPath => Editor.CurrentWindowSetup?.InspectorRoot ?? DummyInspectorRoot;
        /// <summary>
        /// Shown as the inspector path when no window setup is current.
        /// </summary>
        static List<string> DummyInspectorRoot = new List<string>(){"----------NOTHING SELECTED------------"};

        /// <summary>
        /// Casts a ray through the point halfway up the screen and width*0.5*(1-offset) pixels from
        /// the left. For a 1000 px wide camera with offset 0.3 that is x = 350. This is the screen
        /// point to which AddOffsetToCameraProjection moves the projection centre.
        /// </summary>
        public Vector3 AdjustedForwardVector => _mainCamera.ScreenPointToRay(new Vector3(
            _mainCamera.pixelWidth * 0.5f * (1 - CameraCenterHorizontalOffset),
            _mainCamera.pixelHeight * 0.5f, 0)).direction;

        #endregion

        #region JsonWidget Methods

        public event Action<List<JsonWindow>> OnActiveWindowsChanged;

        public event Action OnRefresh;

        // Called from within window instances inside one refresh of activeWindows, they don't use the async method below because they'd
        //   lock a second time.
        public void SetWindowMargins(float windowTop, float windowBottom)
        {
            // Only stores the values for the next RelayoutActiveWindows; it neither locks nor
            // triggers a layout.
            _topWindowMargin = windowTop;
            _botWindowMargin = windowBottom;
        }

        /// <summary>
        /// Aligns all windows that are currently layed out together with the argument window to the same size and then re-layouts the windows.
        /// </summary>
        /// <param name="jsonWindow"></param>
        /// <param name="f"></param>
        public void AlignWindowHorizontally(JsonWindow jsonWindow, float f)
        {
            // The argument window's own width is not changed. Only the unbroken chain of
            // neighbours is changed: earlier windows while they have LayoutAbove set and later
            // windows while they have LayoutBelow set. For example, with windows A, B, C, D and C
            // as the argument, B is resized if B.LayoutAbove, A only if A.LayoutAbove too, and D
            // if D.LayoutBelow.
            int windowIndex = _activeWindows.IndexOf(jsonWindow);
            if (windowIndex < 0)
            {
                Debug.Log("Window not found");
                return;
            }


            for (int i = windowIndex - 1; i >= 0; i--)
            {
                if (!_activeWindows[i].LayoutAbove)
                    break;
                AlignWindow(_activeWindows[i], f);
            }

            for (int i = windowIndex + 1; i < _activeWindows.Count; i++)
            {
                if (!_activeWindows[i].LayoutBelow)
                    break;
                AlignWindow(_activeWindows[i], f);
            }

            void AlignWindow(JsonWindow activeWindow, float d)
            {
                var rectTransform = activeWindow.GetComponent<RectTransform>();
                var delta         = rectTransform.sizeDelta;
                delta.x                  = d;
                rectTransform.sizeDelta = delta;
            }
        }

        public void OpenContextMenu(PointerEventData eventData, bool drag, List<(string, UnityAction)> menuItems)
        {
            // Each call instantiates a new menu under the window canvas; nothing happens when no
            // prefab is assigned. The canvas comes from Init.
            if (contextMenuPrefab != null)
            {
                Instantiate(contextMenuPrefab, _windowCanvas.transform).Open(eventData, drag, menuItems);
            }
        }

        #endregion JsonWidget Methods

        #region Lifecycle Methods

        /// <summary>
        /// Captures the main camera's pose, clip planes and projection mode so they can be restored
        /// later. The screen-size snapshot prevents the first Update from seeing a change and
        /// relayouting.
        /// </summary>
        void Awake()
        {
            if (Camera.main == null)
            {
                Debug.LogWarning("JsonEditorManager: Couldn't find the main camera");
            }
            else
            {
                _mainCamera             = Camera.main;
                _originalCameraPos      = _mainCamera.transform.localPosition;
                _originalCameraRotation = _mainCamera.transform.localRotation;
                _originalNearClipPlane  = _mainCamera.nearClipPlane;
                _originalFarClipPlane   = _mainCamera.farClipPlane;

                _previousCameraIsOrthographic   = _mainCamera.orthographic;
                _previousCameraOrthographicSize = _mainCamera.orthographicSize;
            }

            _horizontalOffset   = 0f;
            _previousScreenWidth  = Screen.width;
            _previousScreenHeight = Screen.height;

            // Unsubscribed in OnDestroy; a camera mode switch re-applies the horizontal projection
            // offset.
            RTFocusCamera.OnCameraModeChanged += OnCameraModeChanged;
        }

        void OnDestroy()
        {
            RTFocusCamera.OnCameraModeChanged -= OnCameraModeChanged;
            // Writing zero re-applies the camera state through the property setter; with no edited
            // object that call returns early.
            CameraCenterHorizontalOffset        = 0f;
        }

        void OnDisable()
        {
            CameraCenterHorizontalOffset = 0f;
        }

        /// <summary>
        /// Returns false only when called with the same object reference. Otherwise it returns
        /// true, even if an exception was caught and logged on the way. All windows are cleared
        /// first. Only for a non-null object are the undo stack, drag handler and copy/cut/paste
        /// handler rebuilt, and the undo stack needs Editor from Init.
        /// </summary>
        public async Task<bool> SetEditedObject(object obj, JsonSerializerSettings deserializeSettings)
        {
            Debug.Log($"SetEditedObject {obj?.GetType().ToString() ?? " NULL"}");
            await _editorLock.WaitAsync();
            try
            {
                if (_editedObject == obj)
                {
                    Debug.Log("Called with same object");
                    return false;
                }

                Debug.Log("New procedure");
                _editedObject       = obj;
                _deserializerSettings = deserializeSettings;

                ClearAllActiveWindows();

                if (_editedObject != null)
                {
                    if (_undo != null)
                    {
                        // The previous undo stack is disposed before a new one is created for the
                        // new object.
                        _undo.Dispose();
                        _undo = null;
                    }

                    _undo        = new UndoStack(_editedObject, _deserializerSettings, Editor.UIBlocker);
                    // Undo display refreshes are forwarded as OnRefresh through OnRefreshDisplay.
                    _undo.OnRefreshDisplay += OnRefreshDisplay;
                    _dragHandler = new DragHandler();
                    _copyCutPasteHandler = new CopyCutPasteHandler();
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
            finally
            {
                _editorLock.Release();
            }

            return true;
        }


        public JsonWindow FindActiveWindow(JsonWindow windowPrefab)
        {
            _windowPrefabDict.TryGetValue(windowPrefab, out var window);
            return window;
        }

        /// <summary>
        /// Returns null when no object is being edited or when spawning throws. If the prefab
        /// already has an instance, that instance is returned unchanged and the other arguments are
        /// ignored.
        /// </summary>
        public async Task<JsonWindow> SpawnNewWindow(float leaveSpaceAtTop, float leaveSpaceAtBottom,
            JsonWindow windowPrefab, JsonWindow.SaveCallback saveCallback, object shownObject,
            bool relayoutWindows = true)
        {
            Debug.Log($"SpawnNewWindow {windowPrefab.name} leaveAtTop {leaveSpaceAtTop} at bottom {leaveSpaceAtBottom}");
            await _editorLock.WaitAsync();
            try
            {
                if (_editedObject == null)
                {
                    return null;
                }

                if (_windowPrefabDict.TryGetValue(windowPrefab, out var shownWindow))
                {
                    return shownWindow;
                }
                
                // The instance is recorded before ShowWindow runs, so a lookup by prefab during
                // setup already finds it.
                shownWindow                     = Instantiate(windowPrefab, _windowParent);
                _windowPrefabDict[windowPrefab] = shownWindow;

                var rect                    = windowPrefab.GetComponent<RectTransform>().rect;
                var rectTransform           = shownWindow.GetComponent<RectTransform>();
                // Pivot and anchors at the top right match RelayoutActiveWindows, which positions
                // windows with negative offsets from that corner.
                rectTransform.pivot       = new Vector2(1, 1);
                rectTransform.anchorMin = new Vector2(1, 1);
                rectTransform.anchorMax = new Vector2(1, 1);

                var layoutHeight = _windowParent.rect.height;
                // For example, a parent 1000 high with 100 left at the top and 50 at the bottom
                // gives a DraggedHeight of 850.
                shownWindow.DraggedHeight = layoutHeight - leaveSpaceAtTop - leaveSpaceAtBottom;

                rectTransform.sizeDelta      = new Vector2(rect.width, shownWindow.DraggedHeight);
                // Temporary position; RelayoutActiveWindows sets the real one once the window is
                // in the active list, which only changes through RegisterWindow.
                rectTransform.anchoredPosition = new Vector2(0, 0);

                // Every window receives the same undo stack and handlers; a null shown object is
                // shown with the string type.
                shownWindow.ShowWindow(this, shownObject, shownObject?.GetType() ?? typeof(string), "",
                    _undo, _dragHandler, _copyCutPasteHandler, saveCallback);

                if (relayoutWindows)
                    RelayoutActiveWindows();
                
                return shownWindow;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                _editorLock.Release();
            }

            return null;
        }

        public JsonWindow GetWindowFromId(string windowID)
        {
            // Null or empty IDs never match; otherwise the first registered window with that ID is
            // returned.
            if (string.IsNullOrEmpty(windowID))
            {
                return null;
            }

            foreach (var window in _activeWindows)
            {
                if (window.WindowID == windowID)
                {
                    return window;
                }
            }

            return null;
        }

        #region Window Display

        /// <summary>
        /// Deactivates every registered window. The window bar is hidden only when hideBar is set,
        /// and the play/stop group is either hidden or re-placed. Zeroing the offset resets the
        /// camera projection so the scene is no longer shifted.
        /// </summary>
        public void HideAllWindows(bool hidePlay = true, bool hideBar = false)
        {
            Debug.Log("HideAllWindows");
            foreach (var window in _activeWindows)
            {
                Debug.Log("Hiding Window " + window.WindowID);
                window.gameObject.SetActive(false);
            }

            if (hideBar)
                Editor.Dock.WindowBar.gameObject.SetActive(false);
            if (hidePlay)
                Editor.Dock.PlayStopGroup?.gameObject.SetActive(false);
            else
                Editor.Dock.PlayStopGroup?.UpdatePlacement();

            CameraCenterHorizontalOffset = 0f;
        }

        /// <summary>
        /// Windows decide through SetActiveIfValid whether they become active. The bar and play
        /// group are always re-enabled, and the relayout recomputes positions and the camera
        /// offset.
        /// </summary>
        public void ShowAllWindows()
        {
            Debug.Log("ShowAllWindows");
            foreach (var window in _activeWindows)
            {
                window.SetActiveIfValid();
            }

            Editor.Dock.WindowBar.gameObject.SetActive(true);
            Editor.Dock.PlayStopGroup?.gameObject.SetActive(true);

            RelayoutActiveWindows();
        }

        #endregion

        #region Window Layout

        public Rect GetLayoutRect()
        {
            return _windowParent.GetComponent<RectTransform>().rect;
        }

        /// <summary>
        /// Positions are offsets from the parent's top-right corner, so x and y only decrease. A
        /// window with LayoutAbove has the next window stacked below it in the same column; any
        /// other window ends its column, moving x left by its width plus the margin and resetting y
        /// to minus the top margin. Inactive windows are skipped entirely. This method uses Editor
        /// and the canvas from Init and ends by queueing a deferred Structure layout.
        /// </summary>
        public void RelayoutActiveWindows()
        {
            // Final layout
            Rect r = GetLayoutRect();

            float x = -_horizontalWindowMargin;
            // The first column starts below the top margin set by SetWindowMargins when the window
            // bar is shown, otherwise below the vertical margin.
            float y = Editor.Dock.WindowBar.gameObject.activeInHierarchy ? -_topWindowMargin : -_verticalWindowMargin;
            float cameraWindowWidth = 0;

            for (int i = 0; i < _activeWindows.Count; i++)
            {
                var window = _activeWindows[i];

                if (!window.gameObject.activeSelf)
                    continue;

                var rectTransform = window.GetComponent<RectTransform>();

                var pos = rectTransform.anchoredPosition;
                pos.x = x;
                pos.y = y;

                // Just to be sure the window doesn't get too big
                rectTransform.sizeDelta = new Vector2(
                    Mathf.Clamp(rectTransform.sizeDelta.x, window.MinimumWindowSize.x, r.width / 2.1f),
                    rectTransform.sizeDelta.y);

                // Checks whether an active window follows in the same column. If that window is
                // minimized, its minimized height plus a margin is reserved below this one.
                bool otherWindowAbove = false;
                float otherWindowExtraHeight = 0;
                int otherWindowIndex = i + 1;
                if (window.LayoutAbove && otherWindowIndex < _activeWindows.Count &&
                    _activeWindows[otherWindowIndex].gameObject.activeSelf)
                {
                    otherWindowAbove = true;
                    otherWindowExtraHeight = _activeWindows[otherWindowIndex].IsMinimized
                        ? _activeWindows[otherWindowIndex].MinimizedHeight + _verticalWindowMargin
                        : 0;
                }

                // Expands to the bottom only when nothing follows in the column or what follows is
                // minimized. For example, with a height of 1000, a bottom margin of 40, y = -60
                // and nothing below, the height is 900; with a minimized follower 30 high and a
                // margin of 60, 90 more is reserved, giving 810. Otherwise the dragged height is
                // clamped so a minimized window still fits.
                if (!window.IsMinimized && window.ExpandVertically && (!otherWindowAbove || otherWindowExtraHeight > 0))
                    rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x,
                        r.height - _botWindowMargin + y - otherWindowExtraHeight);
                else
                    rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x,
                        window.IsMinimized
                            ? window.MinimizedHeight
                            : Mathf.Clamp(window.DraggedHeight, window.MinimumWindowSize.y,
                                r.height - _topWindowMargin - _verticalWindowMargin - _botWindowMargin -
                                window.MinimizedHeight));

                if (!window.IsMinimized)
                    cameraWindowWidth = -x + rectTransform.sizeDelta.x;

                if (window.LayoutAbove)
                    y -= rectTransform.sizeDelta.y + _verticalWindowMargin;
                else
                {
                    x -= rectTransform.sizeDelta.x + _horizontalWindowMargin;
                    y = -_topWindowMargin;
                }

                rectTransform.anchoredPosition = pos;
            }

            // Total width taken by the columns without the outer margins. For example, two
            // 400-wide columns with a margin of 60 end at x = -980, giving 860; the left area gets
            // the rest.
            var width = -x - _horizontalWindowMargin * 2;
            Editor.Dock.WindowBar.SetWidth(width);
            Editor.LeftArea.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, r.width - width);

            // The canvas width in canvas units, so the ratio below is the fraction of the canvas
            // covered. For example, 920 covered out of 1920 gives about 0.48, and the projection
            // shift then centres the scene in the uncovered 52%.
            var editorWidth = _windowCanvas.pixelRect.width / _windowCanvas.scaleFactor;
            CameraCenterHorizontalOffset = cameraWindowWidth / editorWidth;

            RequestLayout(JsonWindow.LayoutLevel.Structure);
        }

        public void RegisterWindow(JsonWindow window)
        {
            // Duplicates are ignored, and listeners are notified only when the list actually
            // grows.
            if (!_activeWindows.Contains(window))
            {
                _activeWindows.Add(window);
                Debug.Log($"Registered window {window.GetInstanceID()}");
                OnActiveWindowsChanged?.Invoke(_activeWindows);
            }
        }

        /// <summary>
        /// Removes the window from the active list and the prefab map and destroys it unless the
        /// caller passes alreadyDestroying. Exceptions are logged, and the change notification and
        /// relayout still run afterwards.
        /// </summary>
        public void DeRegisterAndDestroyWindow(JsonWindow window, bool alreadyDestroying = false)
        {
            try
            {
                if (_activeWindows.Contains(window))
                {
                    _activeWindows.Remove(window);
                }

                if (_windowPrefabDict.Any(e => e.Value == window))
                {
                    _windowPrefabDict.Remove(_windowPrefabDict.First(e => e.Value == window).Key);
                    Debug.Log($"DeRegistered window {window.GetInstanceID()}{window.WindowID}");
                    Debug.Log($"IsVisible {IsVisible}");
                }

                if (!alreadyDestroying)
                {
                    // Detaching first matters because Destroy is deferred to the end of the frame;
                    // otherwise the window would still count as a child of the window parent in
                    // GetVisibleWindowCount.
                    window.transform.SetParent(null);
                    Destroy(window.gameObject);
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }

            OnActiveWindowsChanged?.Invoke(_activeWindows);
            RelayoutActiveWindows();
        }

        public void ClearAllActiveWindows()
        {
            Debug.Log("ClearAllActiveWindows");
            // Always takes index 0; each call removes that window, and each removal triggers its
            // own relayout.
            while (_activeWindows.Count > 0)
            {
                DeRegisterAndDestroyWindow(_activeWindows[0]);
            }

            _activeWindows.Clear();
            // Resets the camera projection offset once no windows remain.
            CameraCenterHorizontalOffset = 0f;
            OnActiveWindowsChanged?.Invoke(_activeWindows);
        }

        #endregion

        #endregion Lifecycle Methods

        #region Structure & View or Model Change Methods

        // These allow the height layout and such to be delayed until more info has been gathered from the windows; e.g. many steps are added in a row
        // and we don't want to relayout until they are all added to each other.

        public void RequestLayout(JsonWindow.LayoutLevel level = JsonWindow.LayoutLevel.Structure, bool forceExtraLayout = false)
        {
            // Keeps the highest requested level so a cheap request never downgrades a pending
            // expensive one.
            if (_layoutLevel < level)
            {
                _layoutLevel = level;
            }

            // Calls in the same frame coalesce: three requests leave the counter at 1 unless
            // forceExtraLayout is used to queue another pass.
            if (_layoutRequested > 0 && !forceExtraLayout)
            {
                return;
            }

            _layoutRequested++;
        }

        void Update()
        {
            if (_editedObject == null)
            {
                return;
            }

            // A null gate yields a lifted null, which ?? turns into false, so an unset gate lets
            // Update proceed.
            if (!UpdateAllowedFunc?.Invoke() ?? false)
            {
                return;
            }

            // Layout runs before the hotkeys and the camera check in each frame.
            CheckForLayoutChanges();
            TestForKeyboardCommands();
            UpdateCameraSettings();
        }

        /// <summary>
        /// Relayouts when the projection mode, orthographic size or screen size changed; the
        /// snapshot is taken first so the relayout happens only once per change.
        /// </summary>
        void UpdateCameraSettings()
        {
            if (_mainCamera == null)
            {
                return;
            }

            if (_mainCamera.orthographic != _previousCameraIsOrthographic ||
                Math.Abs(_mainCamera.orthographicSize - _previousCameraOrthographicSize) > Mathf.Epsilon ||
                Screen.width != _previousScreenWidth || Screen.height != _previousScreenHeight)
            {
                _previousCameraIsOrthographic   = _mainCamera.orthographic;
                _previousCameraOrthographicSize = _mainCamera.orthographicSize;
                _previousScreenWidth            = Screen.width;
                _previousScreenHeight           = Screen.height;

                RelayoutActiveWindows();
            }
        }

        void OnCameraModeChanged()
        {
            UpdateCameraToCurrentWindowWidth();
        }

        /// <summary>
        /// Always restores the original clip planes and projection first. The horizontal shift is
        /// added back only while the window parent has an active child, so hiding all windows
        /// leaves an unshifted camera.
        /// </summary>
        void UpdateCameraToCurrentWindowWidth()
        {
            if (_editedObject == null)
            {
                return;
            }

            if (_mainCamera == null)
            {
                return;
            }

            ResetCameraPerspective();

            if (GetVisibleWindowCount() == 0)
            {
                return;
            }

            AddOffsetToCameraProjection();
        }

        void AddOffsetToCameraProjection()
        {
            // Resetting first makes the shift absolute instead of stacking on a previous offset.
            _mainCamera.ResetProjectionMatrix();

            var projectionMatrix = _mainCamera.projectionMatrix;

            var offsetMatrix = Matrix4x4.TRS(
                Vector3.right * -_horizontalOffset,
                Quaternion.identity,
                Vector3.one
            );

            // The translation is applied after projection, in clip space, moving the image left by
            // the offset in normalised device coordinates, which is half that fraction of the
            // screen width.
            _mainCamera.projectionMatrix = offsetMatrix * projectionMatrix;
        }

        int GetVisibleWindowCount()
        {
            var count = 0;

            // Counts any active child of the window parent, not only registered windows.
            foreach (Transform obj in _windowParent.transform)
            {
                if (obj.gameObject.activeInHierarchy)
                    count++;
            }

            return count;
        }

        /// <summary>
        /// Needs the main camera from Awake; it is also called directly by CloseAll.
        /// </summary>
        public void ResetCameraPerspective()
        {
            _mainCamera.nearClipPlane = _originalNearClipPlane;
            _mainCamera.farClipPlane  = _originalFarClipPlane;
            _mainCamera.ResetProjectionMatrix();
        }

        /// <summary>
        /// Skipped when the platform state or procedure manager is missing, input is blocked, or
        /// the editor is in test play. The hotkey component gets the first chance and stops further
        /// handling when it reports the input as handled.
        /// </summary>
        private void TestForKeyboardCommands()
        {
            var platform      = SynergyStateManager.GetSingleton<PlatformState>(false);
            var procedureMgr  = SynergyStateManager.GetSingleton<ProcedureManagerState>(false);
            if(platform == null)
                return;
            if(Pelberia.Common.UI.AllInputBlocker.IsInputBlocked) return;
            if(procedureMgr == null || procedureMgr.ProcedureEditMode.Value == ProcedureManagerState.EditMode.TestPlay)
                return;

            // Command is Cmd on Mac and Ctrl elsewhere.
            bool hasCommand = (bool)platform.IsMac ? Input.GetKey(KeyCode.RightCommand) || Input.GetKey(KeyCode.LeftCommand)
                : Input.GetKey(KeyCode.RightControl) || Input.GetKey(KeyCode.LeftControl);

            bool hasShift = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);

            // Command keys also count as Alt here, so on a Mac holding Cmd sets both hasCommand
            // and hasAlt.
            bool hasAlt = Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.LeftCommand) ||
                          Input.GetKey(KeyCode.RightAlt) || Input.GetKey(KeyCode.RightCommand) || Input.GetKey(KeyCode.AltGr);

            if (_procedureEditorHotkeys.CheckInput(hasCommand, hasAlt, hasShift, OnFocusRequested)) return;

            if (hasCommand)
            {
                if (Input.GetKeyDown(KeyCode.Z))
                {
                    if (hasShift)
                    {
                        _undo.UserRedo();
                    }
                    else
                    {
                        _undo.UserUndo();
                    }
                }
                else if (Input.GetKeyDown(KeyCode.Y))
                {
                    _undo.UserRedo();
                }
                else if (Input.GetKeyDown(KeyCode.X))
                {
                    if (CurrentlySelectedItem == null)
                        return;
                    _copyCutPasteHandler.Cut(CurrentlySelectedItem);
                    CommonSetupScript.StaticReference.ProcedureEditor.WindowManager.ForceRefresh();
                }
                else if (Input.GetKeyDown(KeyCode.C))
                {
                    if (CurrentlySelectedItem == null)
                        return;
                    _copyCutPasteHandler.Copy(CurrentlySelectedItem);
                }
                else if (Input.GetKeyDown(KeyCode.V))
                {
                    if (CurrentlySelectedItem == null)
                        return;
                    _copyCutPasteHandler.Paste(CurrentlySelectedItem, false);
                }
                else if (Input.GetKeyDown(KeyCode.D))
                {
                    // Duplicate only works inside lists: the selection must have a parent whose
                    // prefab is a list; it then copies and pastes with the second argument true.
                    if (CurrentlySelectedItem?.Parent == null || CurrentlySelectedItem.Parent.Prefab == null ||
                        CurrentlySelectedItem.Parent.Prefab.IsList == false)
                        return;
                    _copyCutPasteHandler.Copy(CurrentlySelectedItem);
                    _copyCutPasteHandler.Paste(CurrentlySelectedItem, true);
                }

                // Outside the else-if chain, so the search shortcut is checked in any frame where
                // Command is held and the branches above did not return.
                if (Input.GetKeyDown(KeyCode.F))
                {
                    StartSearch();
                }
            }

            // Escape only acts with no modifier held; it ends the search before raising
            // EscapeKeyPressed.
            if (hasShift == false && hasCommand == false && hasAlt == false && Input.GetKeyDown(KeyCode.Escape))
            {
                EndSearch();
                EscapeKeyPressed?.Invoke();
            }
        }

        public void StartSearch()
        {
            // Starts a search only when the search field exists and is active in the hierarchy.
            if (Editor.SearchField?.gameObject.activeInHierarchy ?? false)
                Editor.SearchField.StartSearch();
        }

        public void EndSearch(bool clearFields = false)
        {
            if(clearFields)
                Editor.SearchField.ClearSearchResults();
            Editor.SearchField?.EndSearch();
            Debug.Log($"EndSearch");
            // Ends the editor-wide search first, then the search in every registered window,
            // including hidden ones.
            foreach (var tmp in _activeWindows)
            {
                tmp.EndSearch();
            }
        }

        /// <summary>
        /// Runs at most one layout per frame. A pending request is consumed; while something is
        /// dragged, a Structure layout runs every frame; otherwise the level drops to None. A level
        /// above zero is then lowered one step and requested again, so an expensive request is
        /// followed by passes at each lower level on later frames. When the lock is free, WaitAsync
        /// completes synchronously, so UpdateLayout reads the level before this decrement.
        /// </summary>
        void CheckForLayoutChanges()
        {
            if (_layoutRequested > 0)
            {
                _layoutRequested--;
                UpdateLayout();
            }
            else if (_dragHandler?.CurrentlyDragged != null)
            {
                _layoutLevel = JsonWindow.LayoutLevel.Structure;
                UpdateLayout();
            }
            else
            {
                _layoutLevel = JsonWindow.LayoutLevel.None;
            }

            if (_layoutLevel > 0)
            {
                _layoutLevel--;
                RequestLayout(_layoutLevel);
            }
        }

        #endregion Structure & View or Model Change Methods

        /// <summary>
        /// async void, so callers cannot await it. Errors are logged; each window refreshes before
        /// OnRefresh is raised.
        /// </summary>
        public async void ForceRefresh()
        {
            await _editorLock.WaitAsync();

            try
            {
                if (_editedObject == null)
                {
                    return;
                }
                
                Debug.Log($"ForceRefresh of {_activeWindows.Count} windows.");
                foreach (var window in _activeWindows)
                {
                    window.ForceRefresh();
                }

                OnRefresh?.Invoke();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
            finally
            {
                _editorLock.Release();
            }
        }

        #region Layout Methods

        /// <summary>
        /// Heights are calculated for all registered windows before any window lays out. The costly
        /// selection refresh only runs at RefreshSelection or above, and only active windows update
        /// their layout. The drag-over target is cleared for each pass.
        /// </summary>
        async void UpdateLayout()
        {
            await _editorLock.WaitAsync();
            try
            {
                if (_editedObject == null)
                {
                    return;
                }

                foreach (var activeWindow in _activeWindows)
                {
                    activeWindow.CalculateNewHeights();
                }

                // Do the "expensive" search update (might go to other window)
                if (_layoutLevel >= JsonWindow.LayoutLevel.RefreshSelection)
                    RefreshSelections();

                _dragHandler.CurrentlyDraggedOver = null;

                foreach (var activeWindow in _activeWindows)
                {
                    if (activeWindow.gameObject.activeInHierarchy)
                        activeWindow.UpdateLayout();
                }

                OnRefresh?.Invoke();
            }
            catch(Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                _editorLock.Release();
            }
        }

        /// <summary>
        /// The undo stack's list argument is ignored; only the refresh is forwarded.
        /// </summary>
        void OnRefreshDisplay(List<string> obj)
        {
            OnRefresh?.Invoke();
        }

        /// <summary>
        /// Windows are cleared before taking the lock, which ClearAllActiveWindows does not need.
        /// Under the lock it drops the edited object and disposes the shared undo stack and
        /// handlers. It then returns the camera to the pose captured in Awake, in perspective mode
        /// with the original clip planes.
        /// </summary>
        public async Task CloseAll()
        {
            Debug.Log("JsonEditorManager CloseAll");
            ClearAllActiveWindows();

            await _editorLock.WaitAsync();

            try
            {
                _windowPrefabDict.Clear();
                _editedObject = null;
                if (_undo != null)
                {
                    _undo.Dispose();
                    _undo = null;
                }

                _dragHandler         = null;
                _copyCutPasteHandler = null;

                Debug.Log("Resetting camera");
                _mainCamera.transform.localPosition = _originalCameraPos;
                _mainCamera.transform.localRotation = _originalCameraRotation;
                _mainCamera.orthographic = false;
                ResetCameraPerspective();
            }
            catch (Exception e)
            {
                    Debug.LogError(e);
            }
            finally
            {
                _editorLock.Release();
            }
        }
        #endregion Layout Methods

        #region Screen Space Methods

        /// <summary>
        /// Set only by SetWindowMargins and zero until then; both feed the height and position
        /// calculations in RelayoutActiveWindows.
        /// </summary>
        float _topWindowMargin;
        float _botWindowMargin;

        #endregion Screen Space Methods

        UndoStack _undo = null;

        DragHandler            _dragHandler         = null;
        CopyCutPasteHandler _copyCutPasteHandler = null;

        /// <summary>
        /// Expensive operations are refreshing, e.g. searching for steps.
        /// </summary>
        int _layoutRequested;

        /// <summary>
        /// Found in Init, including inactive ancestors; used for context menus and to convert the
        /// canvas pixel width in RelayoutActiveWindows.
        /// </summary>
        Canvas _windowCanvas;

        /// <summary>
        /// Must be called before spawning, layout or selection, because those paths read Editor and
        /// the canvas.
        /// </summary>
        public void Init(ProcedureEditor editor)
        {
            Editor = editor;
            _windowCanvas = _windowParent.GetComponentInParent<Canvas>(true);
        }
    }
}
