/*
 * Serves as the base MonoBehaviour for a JSON editor window and ties a manager, an undo stack,
 * drag, search, focus and copy/paste handlers to whatever frame a subclass reports as active.
 * ShowWindow must run first: it stores those collaborators and registers with the manager, runs
 * Initialize once per show cycle, then maximizes the window and requests layouts. HideWindow
 * reverses this through Deinitialize. The manager drives layout: RequestLayout forwards a level to
 * it, and UpdateLayout rebuilds the active frame, applies pending focus and drag changes, and
 * refreshes the save button. Undo stack events select and focus the elements that an undo, redo or
 * new action touched.
 */
using Pelberia.Common.Setup;
using Pelberia.Common.Undo;
using Synergy.SynergyAppState;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using BelvoTo.Utilities;

namespace Pelberia.Common.JsonEditor
{
    /// <summary>
    /// Subclasses supply the frames. Many members call ActiveFrame without a null check, so those
    /// members assume that a frame exists once the window is shown.
    /// </summary>
    public abstract class JsonWindow : MonoBehaviour
    {
        [SerializeField] public string WindowID;

        [SerializeField] protected Button _closeButton;

        /// <summary>
        /// When set, Initialize creates a SearchHandler and subscribes it to the editor's search
        /// field.
        /// </summary>
        [SerializeField] private bool _setupSearch;
        /// <summary>
        /// Only takes effect through FilterSearchResults, which also requires a search handler that
        /// is ready to search.
        /// </summary>
        [SerializeField] private bool _filterSearchResults;

        [SerializeField] protected Button _saveButton;

        [SerializeField] protected TMPro.TMP_Text _titleText;

        public bool ForceInspectorSelectDisplay;

        [Header("Minimize Settings")]
        [SerializeField] protected WindowResizerButton _resizeButton;
        [SerializeField] protected Button _minimizeButton;
        [SerializeField] protected Button _maximizeButton;
        [SerializeField] protected Toggle _expandToggle;
        [SerializeField] protected GameObject[] _maximizedElements;
        [SerializeField] protected RectTransform _minimizedElementRect;

        [SerializeField] public bool LayoutBelow;
        [SerializeField] public bool LayoutAbove;
        [SerializeField] public bool ExpandVertically;
        [SerializeField] private Button _clearSearchButton;

        [System.NonSerialized] public float DraggedHeight;

        public Action OnCloseButtonClicked;

        [SerializeField] private bool _expandSearchResults = true;

        /// <summary>
        /// Yields false when the flag is off, when no search handler exists (for example after
        /// Deinitialize), or when the handler is not ready.
        /// </summary>
        public bool FilterSearchResults => _filterSearchResults ? Search?.ReadyToSearch ?? false : false;

        public bool ExpandSearchResults => _expandSearchResults ? Search?.ReadyToSearch ?? false : false;

        /// <summary>
        /// Falls back to 0 when no minimized rect is assigned.
        /// </summary>
        public float MinimizedHeight => _minimizedElementRect != null ? _minimizedElementRect.rect.height : 0;

        /// <summary>
        /// With a toggle, the window is minimized when the toggle is off. Otherwise it is minimized
        /// when the maximize button is showing, because OnMinimizeClicked shows that button. With
        /// neither control assigned, the result is false.
        /// </summary>
        public bool IsMinimized => _expandToggle != null ? !_expandToggle.isOn : _maximizeButton?.gameObject.activeSelf ?? false;

        [SerializeField] public Vector2 MinimumWindowSize = new Vector2(650, 200);

        [Header("Drag Settings")]
        [SerializeField] protected float _dragZoneHeight = 0.1f;
        /// <summary>
        /// Passed to ActiveFrame.Scroll together with the signed zone speed from GetDragZoneSpeed.
        /// </summary>
        [SerializeField] protected float _dragSpeed = 200;

        protected UndoStack _undoStack;
        protected SaveCallback _saveCallback;

        protected bool _hasSubscribed = false;

        protected SearchHandler _searchHandler;
        protected DragHandler _dragHandler;
        protected FocusHandler _focusHandler;
        JsonEditorManager _manager;
        CopyCutPasteHandler _copyCutPasteHandler;

        protected abstract JsonWindowFrame GetActiveFrame();
        /// <summary>
        /// Local drag position recorded by StartDragRollState. UpdateDragRoll measures the 5-unit
        /// unlock distance from it.
        /// </summary>
        Vector3 _startLocalPos;
        /// <summary>
        /// Stays false until the pointer has moved far enough into a scroll zone. Start and Clear
        /// reset it.
        /// </summary>
        bool _rollUnlocked = false;

        /// <summary>
        /// Set only for the duration of UpdateLayout so that a nested call can be detected and
        /// logged.
        /// </summary>
        bool _updatingLayout = false;

        Pelberia.Common.Procedures.ProcedureEditor _editor;
        /// <summary>
        /// Subscribed to the undo stack's OnRefreshDisplay in SubscribeToUndoStack.
        /// </summary>
        protected abstract void OnRefreshDisplay(List<string> obj);
      
        public void SetTitle(string topLevelTitle)
        {
            _titleText.text = topLevelTitle;
        }

        public JsonEditorManager Manager => _manager;

        public JsonWindowFrame ActiveFrame => GetActiveFrame();

        public UndoStack UndoStack => _undoStack;

        public DragHandler Drag => _dragHandler;
        public SearchHandler Search => _searchHandler;
        public CopyCutPasteHandler CopyCutPaste => _copyCutPasteHandler;

        public FocusHandler Focus => _focusHandler;

        public Pelberia.Common.Procedures.ProcedureEditor Editor => _editor;



        /// <summary>
        /// Listeners are added here and removed in OnDisable, so each enable/disable cycle leaves
        /// exactly one registration per control.
        /// </summary>
        private void OnEnable()
        {
            _closeButton?.onClick.AddListener(OnCloseClicked);

            if (_minimizeButton != null)
                _minimizeButton.onClick.AddListener(OnMinimizeClicked);
            if (_maximizeButton != null)
                _maximizeButton.onClick.AddListener(OnMaximizeClicked);

            if (_expandToggle != null)
                _expandToggle.onValueChanged.AddListener(OnExpandToggled);

            if (_clearSearchButton != null)
                _clearSearchButton.onClick.AddListener(OnClearSearchClicked);
        }

        private void OnDisable()
        {
            _closeButton?.onClick.RemoveListener(OnCloseClicked);

            if (_clearSearchButton != null)
                _clearSearchButton.onClick.RemoveListener(OnClearSearchClicked);
            if (_minimizeButton != null)
                _minimizeButton.onClick.RemoveListener(OnMinimizeClicked);
            if (_maximizeButton != null)
                _maximizeButton.onClick.RemoveListener(OnMaximizeClicked);

            if (_expandToggle != null)
                _expandToggle.onValueChanged.RemoveListener(OnExpandToggled);
        }

        private void OnClearSearchClicked()
        {
            Manager.EndSearch(true);
        }

        /// <summary>
        /// Deinitializes through HideWindow before deregistering. It passes true to the manager,
        /// whereas OnCloseClicked passes false.
        /// </summary>
        protected virtual void OnDestroy()
        {
            HideWindow();
            Manager.DeRegisterAndDestroyWindow(this, true);
        }

        /// <summary>
        /// Pairs Initialize with Deinitialize. HideWindow resets it, so the next ShowWindow
        /// initializes again.
        /// </summary>
        bool _initialized = false;

        /// <summary>
        /// The order matters. _editor must be set before Initialize, which subscribes through
        /// Editor, and the search handler created there must exist before RefreshOnWindowModeChange
        /// resets the search state. Activating the GameObject also runs OnEnable, which wires up
        /// the buttons. The second layout request passes forceExtraLayout.
        /// </summary>
        public async Task ShowWindow(JsonEditorManager manager, object dataObject, Type dataType, string dataId, UndoStack undoStack, DragHandler dragHandler,
            CopyCutPasteHandler copyCutPasteHandler, SaveCallback saveCallback = null)
        {
            _manager = manager;
            _editor = Manager.Editor;
            _manager.RegisterWindow(this);
            _undoStack = undoStack;
            _dragHandler = dragHandler;
            _copyCutPasteHandler = copyCutPasteHandler;
            _saveCallback = saveCallback;




            if (!_initialized)
            {
                await Initialize(dataType, dataObject, dataId);
            }

            _initialized = true;

            RefreshOnWindowModeChange();
            gameObject.SetActive(true);



            OnMaximizeClicked();


            RequestLayout(LayoutLevel.Structure);
            RequestLayout(LayoutLevel.Structure, true);
        }
        /// <summary>
        /// Does nothing while the platform is quitting. Deactivating triggers OnDisable, which
        /// removes the button listeners, and Deinitialize runs only if Initialize did.
        /// </summary>
        public void HideWindow()
        {
            if (PlatformState.IsQuitting)
                return;

            gameObject.SetActive(false);
            if (_initialized)
            {
                Deinitialize();
            }
            _initialized = false;
        }

        /// <summary>
        /// Raises any lower level to SearchMatch while search results are expanded or filtered. For
        /// example, a Structure request (2) becomes SearchMatch (4), so search highlighting is
        /// recomputed on every relayout.
        /// </summary>
        public void RequestLayout(LayoutLevel level = LayoutLevel.Structure, bool forceExtraLayout = false)
        {
            if (level < LayoutLevel.SearchMatch)
            {
                if (ExpandSearchResults || FilterSearchResults)
                    level = LayoutLevel.SearchMatch;
            }

            _manager.RequestLayout(level, forceExtraLayout);
        }
        /// <summary>
        /// The declaration order is significant because RequestLayout compares levels with &lt;.
        /// SearchMatch is the highest level.
        /// </summary>
        public enum LayoutLevel
        {
            None,
            Scroll,
            Structure,
            RefreshSelection,
            SearchMatch,
        }

        public delegate Task SaveCallback();

        /// <summary>
        /// Returns silently when there is no active frame or tracker.
        /// </summary>
        public void CalculateNewHeights()
        {
            if (ActiveFrame == null)
                return;


            ActiveFrame.Tracker?.CalcDisplayHeight();
        }

        /// <summary>
        /// The pass runs in this order: mark the pools reusable, keep the dragged element and its
        /// parents marked as used, lay out the frame, apply focus and drag, and then sweep the
        /// unmarked pools to unused. The clear-search button is updated before the frame check, so
        /// it tracks readiness even without a frame.
        /// </summary>
        public void UpdateLayout()
        {
            if (_updatingLayout)
            {
                Debug.LogError("Recursion at UpdateLayout");
            }

            _clearSearchButton?.gameObject.SetActive(Search?.ReadyToSearch ?? false);

            if (ActiveFrame == null)
                return;

            _updatingLayout = true;
            ActiveFrame.MarkPoolsForReuse();

            if (_dragHandler.CurrentlyDragged != null)
            {
                _dragHandler.CurrentlyDragged.MarkThisAndParentsUsed();
            }

            ActiveFrame.UpdateLayout();

            // Focus and drag changes alter the displayed structure, so they queue another
            // Structure pass instead of relaying out inside this one.
            if (UpdateFocusState())
            {
                RequestLayout(LayoutLevel.Structure);
            }

            if (_dragHandler.UpdateDrag())
            {
                RequestLayout(LayoutLevel.Structure);
            }


            ActiveFrame.MovePoolsToUnused();

            UpdateWindowLayout();
            _updatingLayout = false;
        }

        /// <summary>
        /// Returns without a layout request when there is no frame or tracker to receive the data.
        /// </summary>
        public void UpdateData(object editedObject)
        {
            if (ActiveFrame == null || ActiveFrame.Tracker == null)
                return;

            ActiveFrame.Tracker.UpdateWithNewData(editedObject, false);

            RequestLayout(LayoutLevel.Structure);
        }

        /// <summary>
        /// Call this when a drag starts. Scrolling then stays locked until the pointer moves past
        /// the recorded point.
        /// </summary>
        public void StartDragRollState(Vector3 testPoint)
        {
            _startLocalPos = ActiveFrame.GetLocalDragPos(testPoint);
            _rollUnlocked = false;
        }

        public void ClearDragRollState()
        {
            _rollUnlocked = false;
        }

        /// <summary>
        /// The roll unlocks only once the pointer is in a scroll zone and has moved 5 local units
        /// beyond the start in that zone's direction. For example, if the start is y=100, the top
        /// zone gives speed 0.5 and the pointer is at y=106 (above 105), scrolling begins. Once
        /// unlocked, it stays unlocked until the next Start or Clear call.
        /// </summary>
        public void UpdateDragRoll(Vector3 testPoint)
        {
            var scrollSpeed = GetDragZoneSpeed(testPoint);

            var scrollPos = ActiveFrame.GetLocalDragPos(testPoint);

            if (scrollSpeed > 0 && scrollPos.y > _startLocalPos.y + 5f)
                _rollUnlocked = true;
            if (scrollSpeed < 0 && scrollPos.y < _startLocalPos.y - 5f)
                _rollUnlocked = true;

            if (_rollUnlocked)
            {
                ActiveFrame.Scroll(scrollSpeed, _dragSpeed);
            }


        }

        public bool WorldPosWithinRect(Vector3 worldPos)
        {
            var scrollPos = ActiveFrame.GetLocalScrollPos(worldPos);

            var scrollRect = ActiveFrame.GetScrollRect();

            return scrollRect.Contains(scrollPos);
        }

        /// <summary>
        /// Mathf.InverseLerp clamps its result, so the ratio runs from 0 at the rect bottom to 1 at
        /// the top. startZone ramps from 0 to 1 across the top band and endZone ramps from -1 to 0
        /// across the bottom band. With a 0.1 band, a ratio of 0.95 gives 0.5 + 0, a ratio of 0.02
        /// gives 0 + (0.2 - 1) = -0.8, and the middle gives 0.
        /// </summary>
        public float GetDragZoneSpeed(Vector3 worldPos)
        {
            var scrollPos = ActiveFrame.GetLocalScrollPos(worldPos);

            var scrollRect = ActiveFrame.GetScrollRect();

            float ratioOnScrollWidth = Mathf.InverseLerp(scrollRect.yMin, scrollRect.yMax, scrollPos.y);

            float startZone = Mathf.Clamp01(Mathf.InverseLerp(1 - _dragZoneHeight, 1, ratioOnScrollWidth));
            float endZone = Mathf.Clamp01(Mathf.InverseLerp(0, _dragZoneHeight, ratioOnScrollWidth)) - 1f;


            return startZone + endZone;

        }

        /// <summary>
        /// OnSearchResultsChanged collapses temporarily expanded trackers. Making the selected
        /// item's expansions permanent first keeps that item visible after the search ends.
        /// </summary>
        public void EndSearch()
        {
            if (Manager.CurrentlySelectedItem != null && Manager.CurrentlySelectedItem.Window == this)
            {
                // update the permanent values for expansions that reflect the selected element address 
                Manager.CurrentlySelectedItem.MakeTemporaryExpansionPermanent();
            }
            RequestLayout(LayoutLevel.Structure);
        }

        /// <summary>
        /// Invalidates the root tracker's value and then relayouts, so the display is rebuilt from
        /// data.
        /// </summary>
        public virtual void ForceRefresh()
        {
            ActiveFrame.Tracker.InvalidateValue();
            RequestLayout(LayoutLevel.Structure);
        }

        /// <summary>
        /// The base implementation awaits nothing. Subclasses override it and are expected to call
        /// it so that the mode-change and search subscriptions happen.
        /// </summary>
        protected virtual async Task Initialize(Type dataType, object dataObject, string dataId)
        {
            Debug.Log("Base Initialize window " + WindowID);

            Editor.OnWindowModeChanged += RefreshOnWindowModeChange;

            if (_setupSearch)
            {
                SetupSearchHandler(Editor.SearchField);
            }
        }

        /// <summary>
        /// A window mode change reuses the search reset, which clears the cached heights and the
        /// match states.
        /// </summary>
        protected virtual void RefreshOnWindowModeChange()
        {
            OnSearchResultsChanged();
        }

        /// <summary>
        /// Detaches the search handler from both its event and its field, then nulls it. Search
        /// therefore returns null and the search-dependent flags read false until the next
        /// Initialize.
        /// </summary>
        protected virtual void Deinitialize()
        {
            if (_searchHandler != null)
            {
                _searchHandler.OnResultsChanged -= OnSearchResultsChanged;
                _searchHandler.SearchField?.Unsubscribe(_searchHandler);
                _searchHandler = null;
            }

            Debug.Log("Base DeInitialize " + WindowID);

            Editor.OnWindowModeChanged -= RefreshOnWindowModeChange;
        }

        /// <summary>
        /// Runs at the end of every UpdateLayout, which enables the save button only while the undo
        /// stack is dirty.
        /// </summary>
        protected virtual void UpdateWindowLayout()
        {
            if (_saveButton != null)
            {
                _saveButton.interactable = _undoStack.IsDirty;
            }
        }

        /// <summary>
        /// Invokes the external callback before deregistering, with false as the manager flag.
        /// </summary>
        public virtual void OnCloseClicked()
        {
            OnCloseButtonClicked?.Invoke();

            _manager.DeRegisterAndDestroyWindow(this, false);
        }

        /// <summary>
        /// The toggle routes to the same handlers as the buttons. Those handlers set the toggle
        /// with SetIsOnWithoutNotify, so no further callback fires.
        /// </summary>
        private void OnExpandToggled(bool on)
        {
            if (on)
            {
                OnMaximizeClicked();
            }
            else
            {
                OnMinimizeClicked();
            }
        }

        /// <summary>
        /// The buttons are swapped only when both exist. The manager then relayouts every active
        /// window, because the height of this window changes.
        /// </summary>
        private void OnMinimizeClicked()
        {
            foreach (var item in _maximizedElements)
            {
                item.SetActive(false);
            }

            if (_minimizeButton != null && _maximizeButton != null)
            {
                _maximizeButton.gameObject.SetActive(true);
                _minimizeButton.gameObject.SetActive(false);
            }


            if (_expandToggle != null)
            {
                _expandToggle.SetIsOnWithoutNotify(false);
            }

            Manager.RelayoutActiveWindows();
        }
        private void OnMaximizeClicked()
        {
            foreach (var item in _maximizedElements)
            {
                item.SetActive(true);
            }

            if (_minimizeButton != null && _maximizeButton != null)
            {
                _minimizeButton.gameObject.SetActive(true);
                _maximizeButton.gameObject.SetActive(false);
            }

            if (_expandToggle != null)
            {
                _expandToggle.SetIsOnWithoutNotify(true);
            }

            Manager.RelayoutActiveWindows();
        }

        /// <summary>
        /// Only one handler is kept per window. Deinitialize is the counterpart that removes both
        /// subscriptions.
        /// </summary>
        protected void SetupSearchHandler(JsonSearchField searchField)
        {
            Debug.Log("SetupSearchHandler " + WindowID);
            _searchHandler = new SearchHandler(Manager);
            searchField.Subscribe(_searchHandler);
            _searchHandler.OnResultsChanged += OnSearchResultsChanged;


        }


        /// <summary>
        /// Walks the whole tracker tree. It forces heights to be recalculated, clears the match
        /// state and collapses collapsible trackers that were only temporarily expanded. The
        /// SearchMatch layout then recomputes the matches.
        /// </summary>
        protected void OnSearchResultsChanged()
        {
            var frame = GetActiveFrame();

            if (frame == null)
                return;

            frame.Tracker?.DoRecursive((tracker) =>
            {
                tracker.HeightKnown = false;
                tracker.SearchState = TypeInstanceTracker.SearchMatchState.None;

                if (tracker.CanBeCollapsed && tracker.ExpandedState == TypeInstanceTracker.ExpansionState.TemporarilyExpanded)
                    tracker.ExpandedState = TypeInstanceTracker.ExpansionState.Collapsed;
            }, null);

            RequestLayout(LayoutLevel.SearchMatch);
        }


        /// <summary>
        /// The base implementation returns null, so selection that restores an action record stops
        /// here unless a subclass overrides this method.
        /// </summary>
        public virtual JsonWindowFrame ActivateFrameByName(string frameId)
        {
            return null;
        }

        /// <summary>
        /// Returns without subscribing when no undo stack was given.
        /// </summary>
        protected void SubscribeToUndoStack()
        {
            if (_undoStack == null) 
                return;

            _undoStack.OnRefreshDisplay += OnRefreshDisplay;

            _undoStack.OnPostUndoAction += OnPostUndo;
            _undoStack.OnPreRedoAction += OnPreRedo;
            _undoStack.OnPostRedoAction += OnPostRedo;
            _undoStack.OnPostDoAction += OnPostDo;

            _undoStack.OnPerformSuggestedSelect += OnPerformSuggestedSelect;
        }

        /// <summary>
        /// The undo stack broadcasts to every subscriber, so records that belong to other windows
        /// are ignored.
        /// </summary>
        private void OnPerformSuggestedSelect(ActionRecord record, List<string> address, bool shouldFocus, FocusHandler.FocusState focusState)
        {
            if (record.Window != this)
                return;

            SelectFromActionRecordWithAddress(record, address, shouldFocus, focusState);
        }

        /// <summary>
        /// Also drops the stack reference, so UndoStack returns null until ShowWindow assigns one
        /// again.
        /// </summary>
        protected void UnsubscribeFromUndoStack()
        {
            if (_undoStack == null) 
                return;

            _undoStack.OnRefreshDisplay -= OnRefreshDisplay;

            _undoStack.OnPostUndoAction -= OnPostUndo;
            _undoStack.OnPreRedoAction -= OnPreRedo;
            _undoStack.OnPostRedoAction -= OnPostRedo;
            _undoStack.OnPostDoAction -= OnPostDo;

            _undoStack.OnPerformSuggestedSelect -= OnPerformSuggestedSelect;

            _undoStack = null;
        }

        /// <summary>
        /// Restores the selection that was recorded before the action, before the redo is applied.
        /// </summary>
        private void OnPreRedo(ActionRecord redoAction)
        {
            SelectFromRecord(redoAction);
        }

        /// <summary>
        /// Adds the save listener only when both a callback and a button exist. UnsubscribeWindow
        /// removes it whenever a button exists.
        /// </summary>
        protected virtual void SubscribeWindow()
        {
            if (_saveCallback != null && _saveButton != null)
            {
                _saveButton.onClick.AddListener(SaveClicked);
            }
        }

        protected virtual void UnsubscribeWindow()
        {
            if (_saveButton != null)
            {
                _saveButton.onClick.RemoveListener(SaveClicked);
            }
        }

        /// <summary>
        /// Declared async void so that it can serve as a button listener.
        /// </summary>
        public virtual async void SaveClicked()
        {
            await DoSave();
        }

        protected virtual async Task DoSave()
        {
            if (_saveCallback != null)
                await _saveCallback();
        }

        /// <summary>
        /// After an insert is undone, the inserted element no longer exists, so the last segment is
        /// dropped to focus its parent. When the record has no element address, focus falls back to
        /// the address that was selected before the action.
        /// </summary>
        protected virtual void OnPostUndo(ActionRecord undoAction, bool shouldFocus)
        {
            var address = undoAction.ElementAddress;
            var window = undoAction.Window;

            if (undoAction is InsertActionRecord && address != null)
            {
                address.RemoveAt(address.Count - 1);
            }

            SelectFromRecord(undoAction, shouldFocus);

            if (shouldFocus)
            {
                _focusHandler.FocusElement(address ?? undoAction.SelectionAddressBefore, window, FocusHandler.FocusState.Highlight | FocusHandler.FocusState.Scroll | FocusHandler.FocusState.Expand);
            }
        }

        /// <summary>
        /// Builds the address from the tracker's undo id chain. By default it scrolls and expands
        /// permanently, without highlighting.
        /// </summary>
        public void FocusTracker(TypeInstanceTracker tracker, FocusHandler.FocusState focusState = FocusHandler.FocusState.Scroll | FocusHandler.FocusState.PermExpand)
        {
            var address = tracker.GetUndoIdChain();

            _focusHandler.FocusElement(address, tracker.Window, focusState);
        }

        /// <summary>
        /// Defaults to highlight, scroll and temporary expansion in this window.
        /// </summary>
        public void FocusAddress(List<string> address, FocusHandler.FocusState focusState = FocusHandler.FocusState.Highlight | FocusHandler.FocusState.Scroll | FocusHandler.FocusState.Expand)
        {
            _focusHandler.FocusElement(address, this, focusState);
        }

        public void ClearFocus()
        {
            _focusHandler.ClearFocus();
        }

        /// <summary>
        /// Uses the selection address and window recorded before the action.
        /// </summary>
        private void SelectFromRecord(ActionRecord record, bool shouldFocus = true)
        {
            SelectFromActionRecordWithAddress(record, record.SelectionAddressBefore, shouldFocus);
        }

        /// <summary>
        /// Each lookup resolves the record's earlier window by id, then its frame by name, then the
        /// tracker by address. Every failure returns silently. The procedure editor's window setup
        /// is restored before the tracker lookup, and the lookup passes false flags, so nothing is
        /// expanded. Focus goes through this window's focus handler but targets the resolved
        /// window.
        /// </summary>
        private void SelectFromActionRecordWithAddress(ActionRecord record, List<string> address, bool shouldFocus = true, 
            FocusHandler.FocusState focusState = FocusHandler.FocusState.Highlight | FocusHandler.FocusState.Scroll)
        {
            Debug.Log("SelectFromRecord " + address.ToStringList() + record);

            if (address == null)
                return;


            var window = Manager.GetWindowFromId(record.SelectionWindowBefore);

            if (window == null)
                return;

            var frame = window.ActivateFrameByName(record.SelectionFrameBefore);

            if (frame == null)
                return;

            frame.Tracker?.CalcDisplayHeight(); // aswell as here because Calc Display Height should be called first to set the ifo for Scroll Height & Scroll Depth which is used in the try get tracker from address function

            CommonSetupScript.StaticReference.ProcedureEditor.SetFromWindowSetup(record.PreviousWindowSetup);
           

            Debug.Log("Trying to refresh frame " + frame.FrameID);

            if (frame.Tracker == null)
            {
                Debug.LogError("Cannot find tracker in null frame. Address " + address.ToStringList());
                return;
            }

            if (frame.TryGetTrackerFromAddress(address, out var tracker, out var scrollHeight, false, false, false))
            {
                Manager.SetSelectedItemInternal(tracker, record.NewlyAdded);

                if (shouldFocus)
                {
                    _focusHandler.FocusElement(address, window, focusState);
                }
            }
        }

        /// <summary>
        /// Handles only inserts in this window. It expands the new element when the record asks for
        /// it and queues a Structure layout to show it.
        /// </summary>
        protected virtual void OnPostDo(ActionRecord record)
        {
            var window = record.Window;

            if (window != this)
                return;

            if (record is InsertActionRecord insertRecord)
            {
                var address = record.ElementAddress;

                if (address == null)
                    return;

                if (ActiveFrame.TryGetTrackerFromAddress(address, out var tracker, out float scrollHeight, false, false, false))
                {
                    if (insertRecord.ExpandAfterInsert)
                        tracker.ExpandedState = TypeInstanceTracker.ExpansionState.Expanded;

                    window.RequestLayout(LayoutLevel.Structure);
                }
            }

        }

        /// <summary>
        /// After a delete is redone, the element is gone, so the last address segment is dropped to
        /// focus its parent. A record without an address is ignored.
        /// </summary>
        protected virtual void OnPostRedo(ActionRecord redoAction)
        {
            var address = redoAction.ElementAddress;

            if (address == null)
                return;

            var window = redoAction.Window;

            if (redoAction is DeleteActionRecord)
            {
                address.RemoveAt(address.Count - 1);
            }

            _focusHandler.FocusElement(address, window, FocusHandler.FocusState.Highlight | FocusHandler.FocusState.Scroll | FocusHandler.FocusState.Expand);

        }


        private TypeInstanceTracker GetTrackerFromAddress(List<string> address)
        {
            if (!ActiveFrame.TryGetTrackerFromAddress(address, out var tracker, out float height, false, false, false))
                return null;

            return tracker;
        }

        /// <summary>
        /// Consumes a pending focus request that targets this window, once per layout pass. An
        /// unresolved address is looked up with the requested expansion, and a failed lookup
        /// cancels the request. It returns true when highlight or change signalling was applied, so
        /// UpdateLayout queues another Structure pass.
        /// </summary>
        private bool UpdateFocusState()
        {
            if (!_focusHandler.ShouldFocus || _focusHandler.ElementWindow != this)
                return false;

            var tracker = _focusHandler.ElementTracker;
            var scrollHeight = _focusHandler.ScrollHeight;

            bool signalledCHange = false;

            if (tracker == null)
            {
                if (!ActiveFrame.TryGetTrackerFromAddress(_focusHandler.ElementAddress, out tracker, out scrollHeight, _focusHandler.ShouldExpand, _focusHandler.ShouldExpandPerm, false))
                {
                    _focusHandler.ClearFocus();
                    return false;
                }

                // Re-registers the request with the resolved tracker and scroll height while
                // keeping the current state.
                _focusHandler.FocusElement(tracker, scrollHeight, _focusHandler.State);
            }


            if (_focusHandler.ShouldHighlight)
            {
                tracker.ShouldHighlight = true;
                signalledCHange = true;
            }

            if (_focusHandler.ShouldSignalChange)
            {
                tracker.ShouldSignalChange = true;
                signalledCHange = true;
            }


            // Scrolling waits until the end of the next frame so that the layout and heights are
            // settled. The tracker and scrollHeight are captured for that deferred call.
            if (_focusHandler.ShouldScroll)
            {
                StartCoroutine(CoroutineRunner.RunAtEndOfNextFrame(() =>
                {
                    ActiveFrame.SetScrollHeight(scrollHeight, tracker.CalcDisplayHeight());
                }));
            }

            // The request is cleared on every path through this method, so it applies only once.
            _focusHandler.ClearFocus();

            return signalledCHange;
        }



        /// <summary>
        /// The base implementation knows only its active frame and returns null for any other id.
        /// </summary>
        public virtual JsonWindowFrame GetFrameFromId(string id)
        {
            if (ActiveFrame.FrameID != id)
                return null;

            return ActiveFrame;
        }

        public virtual void SetActiveIfValid()
        {
            Debug.Log("Activating window " + WindowID);
            gameObject.SetActive(true);
        }

        /// <summary>
        /// The dragged height is kept for layout, and the width is handed to the manager to align
        /// the windows horizontally.
        /// </summary>
        public void DraggedToNewSize(Vector2 size)
        {
            DraggedHeight = size.y;

            Manager.AlignWindowHorizontally(this, size.x);
        }

        /// <summary>
        /// Reports no match when no search handler is set up.
        /// </summary>
        public bool CheckForSearchMatch(TypeInstanceTracker tracker)
        {
            return _searchHandler?.CheckForSearchMatch(tracker) ?? false;
        }

    }
}
