/*
 * Hosts one scrollable frame of the JSON editor. It owns a root TypeInstanceTracker built from the
 * object given to SetRootObject, maps value types and address prefixes to display prefabs, and
 * keeps one element pool per prefab. UpdateLayout sizes the content to the tracker's height and
 * hands the tracker the span between the current scroll offset and that offset plus the viewport
 * height. Addresses are lists of string keys, walked from the root tracker through nested trackers
 * by LocalId or list index; they are used to invalidate a field, to expand its ancestors, or to
 * find its vertical offset for SetScrollHeight. Initialize has to run before SetRootObject or
 * RefreshOnWindowModeChange, because both dereference the window or editor that Initialize stores.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Pelberia.Common.JsonEditor
{
    public class JsonWindowFrame : MonoBehaviour
    {
        /// <summary>
        /// Scrolled content rectangle: its anchoredPosition.y is the scroll offset, with 0 at the
        /// top, and UpdateLayout sets its height.
        /// </summary>
        [SerializeField] RectTransform _contentParent;
        [SerializeField] RectTransform _frameParent;

        [Header("Scroll Settings")]
        [SerializeField] protected Scrollbar _verticalScroller;
        /// <summary>
        /// Viewport rectangle: its height is the visible span used to clamp scrolling and to bound
        /// each display pass.
        /// </summary>
        [SerializeField] RectTransform _scrollWindowRect;

        [Header("Display Elements")]
        [SerializeField] DisplayTypeListHolder _defaultPrefabs;
        [SerializeField] List<DisplayBase> _displayTypePrefabs = new List<DisplayBase>();
        [SerializeField] RectTransform _poolParent;
        /// <summary>
        /// Editor mode in which this frame is shown; the value 0 keeps it visible in every mode
        /// (see RefreshOnWindowModeChange).
        /// </summary>
        [SerializeField] public Procedures.WindowSetupMode WindowMode;
        
        public string FrameID = "";

        /// <summary>
        /// Set once BuildPrefabDictionary has run, so the prefab list and pools are built only
        /// once.
        /// </summary>
        private bool _dictionaryBuilt = false;
        private List<DisplayBase> _allDisplayPrefabs = new List<DisplayBase>();
        /// <summary>
        /// Only successful lookups are cached, so a type and prefix that no prefab supports is
        /// scanned again on every call.
        /// </summary>
        private Dictionary<(Type, string), DisplayBase> _typeAndPrefixToPrefab = new();
        /// <summary>
        /// Holds one pool per distinct non-null prefab; a prefab that is listed twice keeps its
        /// first pool.
        /// </summary>
        private Dictionary<DisplayBase, DisplayElementPool<DisplayBase>> _prefabToPoolDict = new();

        public event Action<JsonWindow.LayoutLevel, bool> OnRequestLayout;
        private TypeInstanceTracker _dataTracker;

        /// <summary>
        /// Scratch path reused by UpdateLayout; it is cleared and seeded with TopSelection before
        /// each display pass.
        /// </summary>
        [NonSerialized] public List<string> DisplayPath = new List<string>();
        /// <summary>
        /// Set while OnRefreshDisplay runs, so that a nested call can be logged.
        /// </summary>
        private bool _refreshingDisplay = false;
        private JsonWindow _window;
        private Procedures.ProcedureEditor _editor;

        public Selectable LastSelectable;

        /// <summary>
        /// Copy of the address prefix given to SetRootObject; it is null when there was no prefix
        /// or no root object.
        /// </summary>
        [NonSerialized] public List<string> TopSelection;
        public RectTransform FrameParent { get { return _frameParent; } }
        public TypeInstanceTracker Tracker { get { return _dataTracker; } }
        public JsonWindow Window { get { return _window; } }

        /// <summary>
        /// Builds the prefab list and pools before any lookup or pool request can happen.
        /// </summary>
        protected virtual void Awake()
        {
            BuildPrefabDictionary();
        }

        /// <summary>
        /// The listener is added on enable and removed on disable, so scroll events only reach an
        /// enabled frame.
        /// </summary>
        private void OnEnable()
        {
            _verticalScroller.onValueChanged.AddListener(OnScrollChanged);
        }

        private void OnDisable()
        {
            _verticalScroller.onValueChanged.RemoveListener(OnScrollChanged);
        }

        /// <summary>
        /// Shows the frame parent when the editor's current mode equals WindowMode, or when
        /// WindowMode is 0, and requests a structure layout twice, first with false and then with
        /// true. Otherwise it only hides the frame parent.
        /// </summary>
        public void RefreshOnWindowModeChange()
        {
            if ((_editor.CurrentWindowSetup.Mode == WindowMode) | (WindowMode == 0))
            {
                FrameParent.gameObject.SetActive(true);
                Window.RequestLayout(JsonWindow.LayoutLevel.Structure, false);
                Window.RequestLayout(JsonWindow.LayoutLevel.Structure, true);
                return;
            }
            FrameParent.gameObject.SetActive(false);
        }

        public virtual void Initialize(JsonWindow window, Type dataType, object dataObject, string dataId, List<string> addressPrefix = null)
        {
            Debug.Log("Frame Initialize framewindow " + FrameID);
            _window = window;
            _editor = window.Manager.Editor;
            // Removed again in Deinitialize, which OnDestroy also calls.
            _editor.OnWindowModeChanged += RefreshOnWindowModeChange;
            SetRootObject(dataType, dataObject, dataId, addressPrefix);
        }

        public void Deinitialize()
        {
            _dataTracker = null;
            if (_editor != null) _editor.OnWindowModeChanged -= RefreshOnWindowModeChange;
        }

        void OnDestroy()
        {
            Deinitialize();
        }

        public virtual void SetRootObject(Type dataType, object dataObject, string dataId, List<string> addressPrefix = null)
        {
            Debug.Log("SetRootObject on "+FrameID+": " + dataType.FullName + " " + dataId + " " + addressPrefix.ToStringList());
            // A new tracker is built only when the object differs by reference from the tracked
            // value. Passing the same object again keeps the existing tracker and its expansion
            // state, but a structure layout is still requested.
            if (_dataTracker == null || dataObject != _dataTracker.Value)
            {
                if (dataObject != null)
                {
                    TopSelection = addressPrefix != null ? new List<string>(addressPrefix) : null;
                    // The root tracker is owned by this frame and starts Expanded, so its children
                    // show on the first layout.
                    _dataTracker = new TypeInstanceTracker(this, dataType, dataObject, null, null, null, null, dataId, addressPrefix);
                    _dataTracker.ExpandedState = TypeInstanceTracker.ExpansionState.Expanded;
                }
                else
                {
                    TopSelection = null;
                    _dataTracker = null;
                }
            }
            Window.RequestLayout(JsonWindow.LayoutLevel.Structure, true);
        }


        /// <summary>
        /// A null prefab gives null; a prefab that was never registered in BuildPrefabDictionary
        /// makes the dictionary indexer throw KeyNotFoundException.
        /// </summary>
        public DisplayElementPool<DisplayBase> GetPoolForPrefab(DisplayBase prefab)
        {
            if (prefab == null) return null;
            return _prefabToPoolDict[prefab];
        }

        /// <summary>
        /// Splits the parent prefix on dots and asks each prefab, newest-registered first, whether
        /// it supports the type under that path; the first match is cached and returned. For
        /// example, "a.b" becomes ["a","b"]. parentPrefix must not be null, because it is split.
        /// </summary>
        public DisplayBase GetPrefabForTypeAndPrefix(Type type, string parentPrefix)
        {
            if (_typeAndPrefixToPrefab.TryGetValue((type, parentPrefix), out var result)) return result;
            var list = parentPrefix.Split('.').ToList();
            for (int ii = _allDisplayPrefabs.Count - 1; ii >= 0 ; ii--)
            {
                var prefab = _allDisplayPrefabs[ii];
                if (prefab != null && prefab.IsTypeSupported(type, list))
                {
                    _typeAndPrefixToPrefab[(type, parentPrefix)] = prefab;
                    return prefab;
                }
            }
            return null;
        }

        /// <summary>
        /// Scans in registration order and returns the first DisplayGroupInFoldable, or null if
        /// there is none.
        /// </summary>
        public DisplayBase GetGroupInFoldablePrefab()
        {
            foreach (var prefab in _allDisplayPrefabs)
            {
                if (prefab is DisplayGroupInFoldable) return prefab;
            }
            return null;
        }

        /// <summary>
        /// Pools are not rebuilt afterwards, because BuildPrefabDictionary returns early once
        /// _dictionaryBuilt is set.
        /// </summary>
        public void DestroyPools()
        {
            foreach(var pool in _prefabToPoolDict.Values)
            {
                pool.Dispose();
            }
            _prefabToPoolDict.Clear();
        }

        /// <summary>
        /// Without a root tracker nothing is sized or displayed.
        /// </summary>
        public virtual void UpdateLayout()
        {
            if (_dataTracker == null) return;

            float contentHeight = _dataTracker.Height;
            float scrollHeight = _scrollWindowRect.rect.height;
            // Content is kept at least as tall as the viewport, so the clamp range below is never
            // negative. For example, a tracker height of 300 and a viewport of 500 give content
            // 500 and a scroll clamped to 0..0.
            if (contentHeight < scrollHeight) contentHeight = scrollHeight;
            _contentParent.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, contentHeight);

            // The clamped value only bounds this display pass; the content's anchoredPosition is
            // not changed here.
            float newScroll = _contentParent.anchoredPosition.y;
            newScroll = Mathf.Clamp(newScroll, 0, contentHeight - scrollHeight);
            LastSelectable = null;
            DisplayPath.Clear();
            if (TopSelection != null)
            {
                DisplayPath.AddRange(TopSelection);
            }
            // Passes the visible window from newScroll to newScroll plus the viewport height,
            // together with the seeded path.
            _dataTracker.DisplayContent(null, _contentParent, newScroll, newScroll + scrollHeight, DisplayPath, 0);
        }

        /// <summary>
        /// The root's AddressPrefix must match the leading keys, and each remaining key then
        /// selects the nested tracker whose LocalId equals it. For example, prefix ["procs"] and
        /// address ["procs","3","name"] start at index 1 and resolve "3", then "name". Only a fully
        /// resolved tracker is invalidated; a missing key stops the walk, but a structure layout is
        /// still requested.
        /// </summary>
        public void OnRefreshDisplay(List<string> fieldAddress)
        {
            // Reentry is only logged; the call still proceeds.
            if (_refreshingDisplay) Debug.LogError("Recursion at OnRefreshDisplay");
            if (_dataTracker == null) return;
            _refreshingDisplay = true;
            TypeInstanceTracker tracker = _dataTracker;
            int nextIdx;
            if (!MatchAddressPrefix(tracker, fieldAddress, out nextIdx)) {_refreshingDisplay = false; return;};
            // Caps the walk at 100 levels. Going past it logs and returns without requesting a
            // layout.
            int sanity = 0;
            while (tracker != null && nextIdx < fieldAddress.Count)
            {
                sanity++;
                if (sanity > 100)
                {
                    Debug.LogError("Nested too deep ");
                    _refreshingDisplay = false;
                    return;
                }
                var key = fieldAddress[nextIdx];
                if (tracker.NestedTrackers != null)
                {
                    TypeInstanceTracker nestedTracker = null;
                    for (int ii=0;ii<tracker.NestedTrackers.Count;ii++)
                    {
                        var nested = tracker.NestedTrackers[ii];
                        if (nested.LocalId == key)
                        {
                            nestedTracker = nested;
                            break;
                        }
                    }
                    if (nestedTracker == null)
                    {
                        tracker = null;
                        break;
                    }
                    nextIdx++;
                    tracker = nestedTracker;
                }
                else
                {
                    tracker = null;
                    break;
                }
            }
            if (tracker != null)
            {
                tracker.InvalidateValue();
            }
            OnRequestLayout?.Invoke(JsonWindow.LayoutLevel.Structure, false);
            _refreshingDisplay = false;
        }

        /// <summary>
        /// An empty AddressPrefix matches with matchedFields 0. Otherwise every prefix key must
        /// equal the address key at the same position, and matchedFields ends as the prefix length,
        /// which is the index where nested lookup continues. For example, prefix [a,b] with address
        /// [a,b,c] gives true and 2, while address [a] gives false.
        /// </summary>
        public static bool MatchAddressPrefix(TypeInstanceTracker refreshedField, List<string> fieldAddress, out int matchedFields)
        {
            matchedFields = 0;
            if (refreshedField.AddressPrefix.IsNullOrEmpty()) return true;

            fieldAddress = new List<string>(fieldAddress);
            foreach (var key in refreshedField.AddressPrefix)
            {
                if (matchedFields < fieldAddress.Count && fieldAddress[matchedFields] == key) matchedFields++;
                else return false;
            }
            return true;
        }

        /// <summary>
        /// Resolves an address like OnRefreshDisplay and also sums heightUpToTracker, the target's
        /// vertical offset within the content. expandTrackers raises every tracker on the path, the
        /// target included, to Expanded, or to ExpandedPerm with expandPerm. Returns false for a
        /// null or empty address, no root, a prefix mismatch or a key that is not found.
        /// </summary>
        public bool TryGetTrackerFromAddress(List<string> elementAddress, out TypeInstanceTracker tracker, out float heightUpToTracker,
            bool expandTrackers = false, bool expandPerm = false, bool expandParent = false)
        {
            tracker = _dataTracker;
            heightUpToTracker = 0;
            var expandState = expandPerm ? TypeInstanceTracker.ExpansionState.ExpandedPerm : TypeInstanceTracker.ExpansionState.Expanded;
            var expandState2 = expandState;
            if (expandState == TypeInstanceTracker.ExpansionState.Collapsed & expandParent)
                expandState2 = TypeInstanceTracker.ExpansionState.Expanded;
            if (elementAddress == null || elementAddress.Count == 0)
            {
                Debug.LogWarning("Frame " + FrameID + " JsonEditWindow.GetTrackerFromAddress: Address is NULL or empty.", this);
                return false;
            }
            if (tracker == null)
            {
                return false;
            }
            if (!MatchAddressPrefix(tracker, elementAddress, out var nextIdx))
            {
                return false;
            }
            while (nextIdx < elementAddress.Count)
            {
                string key = elementAddress[nextIdx];
                // expandParent only applies while the current key is not the last one. For address
                // [x,y,z], the root and x are expanded, but y, the target's direct parent, is not.
                if (nextIdx < elementAddress.Count-1 & (expandParent && tracker.ExpandedState < expandState2))
                    tracker.ExpandedState = expandState2;
                if (expandTrackers && tracker.ExpandedState < expandState)
                    tracker.ExpandedState = expandState;
                // Each level adds the parent's child offset and then the heights of the siblings
                // before the target. The parent's height is recalculated after the expansion
                // changes above.
                heightUpToTracker += tracker.Prefab.GetChildOffset();
                tracker.CalcDisplayHeight();
                // A numeric key in range selects by index and adds the heights of every earlier
                // sibling, hidden ones included; for example, "2" adds children 0 and 1. An
                // out-of-range number falls through to LocalId matching.
                if (int.TryParse(key, out int index) && tracker.NestedTrackers != null && index >= 0 && index < tracker.NestedTrackers.Count)
                {
                    for (int i = 0; i < index; i++)
                    {
                        heightUpToTracker += tracker.NestedTrackers[i].CalcDisplayHeight();
                    }

                    tracker = tracker.NestedTrackers[index];
                }
                else if (tracker.NestedTrackers != null)
                {
                    TypeInstanceTracker targetNestedTracker = null;
                    bool heightChanged = false;
                    foreach (var nested in tracker.NestedTrackers)
                    {
                        if (nested.LocalId == key)
                        {
                            targetNestedTracker = nested;
                            // When expanding, a hidden target is revealed through its parent's
                            // ShowAdvanced, and the parent's height is recomputed before the
                            // siblings are summed.
                            if ((expandTrackers || expandParent) && targetNestedTracker.Hidden)
                            {
                                tracker.ShowAdvanced = expandPerm ? TypeInstanceTracker.ExpansionState.ExpandedPerm : TypeInstanceTracker.ExpansionState.Expanded;
                                heightChanged = true;
                            }
                            break;
                        }
                    }
                    if (targetNestedTracker != null)
                    {
                        if (heightChanged)
                            tracker.CalcDisplayHeight();
                        foreach (var nested in tracker.NestedTrackers)
                        {
                            if (nested == targetNestedTracker) break;
                            // Unlike the index path, hidden siblings add no height here.
                            if (!nested.Hidden) heightUpToTracker += nested.CalcDisplayHeight();
                        }
                        tracker = targetNestedTracker;
                    }
                    else
                    {
                        string addressStr = string.Join('.', elementAddress);
                        Debug.LogWarning("Frame " + FrameID + " JsonEditWindow.FocusElement: Couldn't find element with ID '" + key + "' in address '" + addressStr + "'. Could be in another window.", this);
                        return false;
                    }
                }
                else
                {
                    string addressStr = string.Join('.', elementAddress);
                    Debug.LogWarning("JsonEditWindow.FocusElement: NestedTrackers is NULL with ID '" + key + "' in address '" + addressStr + "'. Could be in another window.", this);
                    return false;
                }
                nextIdx++;
            }
            // Heights are invalidated up the chain only when this call may have changed expansion.
            if (expandTrackers)
            {
                if (tracker.ExpandedState < expandState) tracker.ExpandedState = expandState;
                tracker.InvalidateHeightForThisAndParents();
            }
            return true;
        }

        
        /// <summary>
        /// Calls MarkUsedForReuse on each pool; MovePoolsToUnused applies the matching
        /// MoveMarkedToUnused step.
        /// </summary>
        public void MarkPoolsForReuse()
        {
            foreach (var pool in _prefabToPoolDict.Values)
            {
                pool.MarkUsedForReuse();
            }
        }

        public void MovePoolsToUnused()
        {
            foreach (var pool in _prefabToPoolDict.Values)
            {
                pool.MoveMarkedToUnused();
            }
        }

        /// <summary>
        /// Converts to content-local coordinates, which move with scrolling; GetLocalScrollPos
        /// below uses the fixed viewport instead.
        /// </summary>
        public Vector3 GetLocalDragPos(Vector3 worldPos)
        {
            return _contentParent.InverseTransformPoint(worldPos);
        }

        public Vector3 GetLocalScrollPos(Vector3 worldPos)
        {
            return _scrollWindowRect.InverseTransformPoint(worldPos);
        }

        public Rect GetScrollRect()
        {
            return _scrollWindowRect.rect;
        }

        /// <summary>
        /// Squares the drag factor and keeps its sign, so small factors scroll slowly and larger
        /// ones accelerate. The step is frame-rate independent. For example, factor -0.5, speed
        /// 1000 and deltaTime 0.02 give -0.25 * 1000 * 0.02 = -5, so pos.y grows by 5.
        /// </summary>
        public void Scroll(float dragFactor, float dragSpeed)
        {
            dragFactor = Mathf.Sign(dragFactor) * Mathf.Pow(Mathf.Abs(dragFactor), 2);
            Vector2 pos = _contentParent.anchoredPosition;
            float scrollRange = _contentParent.rect.height - _scrollWindowRect.rect.height;
            pos.y -= dragFactor * dragSpeed * Time.deltaTime;
            // The range stays non-negative once UpdateLayout has kept the content at least as tall
            // as the viewport.
            pos.y = Mathf.Clamp(pos.y, 0, scrollRange);
            _contentParent.anchoredPosition = pos;
        }

        /// <summary>
        /// Brings the element spanning scrollHeight to scrollHeight + elementHeight into view, and
        /// does nothing if it is already fully visible. An element shorter than the viewport is
        /// centred; a taller one gets its top placed at mid-viewport. For example, with a viewport
        /// of 400 at offset 0, an element at 900 of height 100 gives 900 + 50 - 200 = 750.
        /// </summary>
        public void SetScrollHeight(float scrollHeight, float elementHeight)
        {
            float scrollWindowHeight = _scrollWindowRect.rect.height;
            float scrollRange = _contentParent.rect.height - scrollWindowHeight;
            Vector2 pos = _contentParent.anchoredPosition;
            float minVisibleScroll = pos.y;
            float maxVisibleScroll = minVisibleScroll + scrollWindowHeight;
            float newScroll = pos.y;
            if (scrollHeight < minVisibleScroll)
            {
                if (elementHeight < scrollWindowHeight)
                    newScroll = scrollHeight + elementHeight*0.5f - scrollWindowHeight*0.5f;                
                else
                    newScroll = scrollHeight - scrollWindowHeight*0.5f;                
            }
            else if (scrollHeight + elementHeight > maxVisibleScroll)
            {
                if (elementHeight < scrollWindowHeight)
                    newScroll = scrollHeight + elementHeight * 0.5f - scrollWindowHeight * 0.5f;
                else {
                    newScroll = scrollHeight - scrollWindowHeight * 0.5f;
                    // For a tall element below the view, the scroll never moves back up from the
                    // current position.
                    if (newScroll < pos.y) newScroll = pos.y;
                }
                    
                    
            }
            pos.y = Mathf.Clamp(newScroll, 0, scrollRange);
            _contentParent.anchoredPosition = pos;
        }

        /// <summary>
        /// Defaults come first, then frame-specific prefabs. Null entries stay in
        /// _allDisplayPrefabs, where the lookups skip them, but they get no pool.
        /// </summary>
        private void BuildPrefabDictionary()
        {
            if (_dictionaryBuilt) return;

            _prefabToPoolDict.Clear();
            _typeAndPrefixToPrefab.Clear();
            _allDisplayPrefabs = new List<DisplayBase>();
            if (_defaultPrefabs != null && _defaultPrefabs.Prefabs != null)
            {
                _allDisplayPrefabs.AddRange(_defaultPrefabs.Prefabs);
            }
            _allDisplayPrefabs.AddRange(_displayTypePrefabs);

            foreach (var prefab in _allDisplayPrefabs)
            {
                if (prefab == null) continue;
                if (!_prefabToPoolDict.ContainsKey(prefab))
                {
                    _prefabToPoolDict.Add(prefab, new DisplayElementPool<DisplayBase>(prefab, _poolParent));
                }
                else
                {
                    Debug.LogWarning("Prefab "+prefab.name+prefab.GetType()+" registered twice");
                }
            }
            
            _dictionaryBuilt = true;
        }


        /// <summary>
        /// The scrollbar value is ignored; any change requests a scroll-level layout.
        /// </summary>
        private void OnScrollChanged(float scrollValue)
        {
            OnRequestLayout?.Invoke(JsonWindow.LayoutLevel.Scroll, false);
        }

    }
}
