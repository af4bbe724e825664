/*
 * Holds the editor's selection state: one primary selection, one handler selection and a list of
 * secondary selections. Each is stored as a JsonSelectionInfo so it can be re-resolved by address
 * after the tracker tree changes. Changing the primary selection first tears down the old state,
 * invalidating and collapsing old trackers and dropping the secondaries and the handler selection,
 * and then builds the new one. RefreshSelections re-resolves everything, and only the primary
 * selection reports through the callbacks. _secondarySelections is the live-tracker view of
 * _secondarySelectionInfos and is rebuilt from it.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

namespace Pelberia.Common.JsonEditor {
    public class JsonSelectionSetup {
        private TMP_InputField _currentlySelectedInputField;


        private JsonSelectionInfo _currentSelectionInfo;
        private JsonSelectionInfo _handlerSelectionInfo;

        /// <summary>
        /// Holds the trackers resolved from _secondarySelectionInfos; after a refresh it can be
        /// shorter than the info list when some addresses no longer resolve.
        /// </summary>
        private List<TypeInstanceTracker> _secondarySelections = new List<TypeInstanceTracker>();
        private List<JsonSelectionInfo> _secondarySelectionInfos = new List<JsonSelectionInfo>();

        public JsonSelectionSetup() {
        }
        
        /// <summary>
        /// Each JsonSelectionInfo is cloned so that refreshing the copy does not move the
        /// original's trackers; the trackers and the input field stay shared.
        /// </summary>
        public JsonSelectionSetup(JsonSelectionSetup setup) {
            _currentlySelectedInputField = setup._currentlySelectedInputField;
            _currentSelectionInfo = JsonSelectionInfo.Clone(setup._currentSelectionInfo);
            _handlerSelectionInfo = JsonSelectionInfo.Clone(setup._handlerSelectionInfo);
            _secondarySelections = new List<TypeInstanceTracker>(setup._secondarySelections);
            _secondarySelectionInfos = new List<JsonSelectionInfo>(setup._secondarySelectionInfos);
            for (int i = 0; i < _secondarySelectionInfos.Count; i++) {
                _secondarySelectionInfos[i] = JsonSelectionInfo.Clone(_secondarySelectionInfos[i]);
            }
        }

        public JsonSelectionInfo CurrentSelectionInfo => _currentSelectionInfo;

        public JsonSelectionInfo HandlerSelectionInfo => _handlerSelectionInfo;
        
        public TypeInstanceTracker HandlerSelection {
            get => _handlerSelectionInfo?.CachedTracker;
            set {
                // Invalidates layout for the previous tracker and then for the new one, since the
                // getter reads the replaced info after assignment. Assigning null leaves an info
                // with no tracker rather than a null info.
                HandlerSelection?.InvalidateHeightForThisAndParents();
                _handlerSelectionInfo = new JsonSelectionInfo(value);
                HandlerSelection?.InvalidateHeightForThisAndParents();
            }
        }

        public TMP_InputField CurrentlySelectedInputField {
            get => _currentlySelectedInputField;
            set => _currentlySelectedInputField = value;
        }

        public void SetSelectedItemManually(TypeInstanceTracker item, TMP_InputField selectedField,
            bool doubleClick, JsonEditorManager.OnDoubleClickTriggeredEvent onDoubleClickTriggered,
            JsonEditorManager.OnSelectionChangedEvent onSelectionChanged,
            JsonEditorManager.OnSelectionRefreshedEvent onSelectionRefreshed) {
            CurrentlySelectedInputField = selectedField;
            SetCurrentlySelectedItem(item, onSelectionChanged, onSelectionRefreshed);
            // The double-click callback gets the item even when it was already selected.
            if (doubleClick && onDoubleClickTriggered != null) {
                onDoubleClickTriggered(item);
            }
        }
        public TypeInstanceTracker CurrentlySelectedItem => _currentSelectionInfo?.CachedTracker;

        public void SetCurrentlySelectedItem(TypeInstanceTracker newValue, JsonEditorManager.OnSelectionChangedEvent onSelectionChanged, JsonEditorManager.OnSelectionRefreshedEvent onSelectionRefreshed) {
            var currentSel = CurrentlySelectedItem;
            // The comparison uses the cached tracker. The info is refreshed below so that cleanup
            // reaches the tracker currently at that address.
            if (newValue != currentSel) {

                if (_currentSelectionInfo != null) {
                    _currentSelectionInfo.RefreshFromAddress(false, null, null);
                    currentSel = _currentSelectionInfo.CachedTracker;
                }

                if (currentSel != null) {
                    currentSel.InvalidateValue();
                    currentSel.CollapseTemporaryExpansion();
                    currentSel.FreshSelection = false;
                }
                // Secondaries are refreshed for the same reason and then all dropped, so a new
                // primary selection always starts with none.
                foreach (var secondarySelectionInfo in _secondarySelectionInfos) {
                    secondarySelectionInfo.RefreshFromAddress(false,null,null);
                    var tracker = secondarySelectionInfo.CachedTracker;
                    if (tracker != null) {
                        tracker.InvalidateValue();
                        tracker.CollapseTemporaryExpansion();
                    }

                }

                _secondarySelectionInfos.Clear();
                _secondarySelections.Clear();
                // Clears the handler selection through its setter, which also invalidates its
                // height.
                HandlerSelection = null;
                _currentSelectionInfo = new JsonSelectionInfo(newValue);
                _currentSelectionInfo.ExpandParents();

                if (newValue != null) {
                    newValue.InvalidateValue();
                    Debug.Log("Set window to " + newValue.Window.name + " and item " + newValue.LocalId + newValue.DisplayType);
                    // Only the new primary selection is flagged fresh; the old one was set back to
                    // false above.
                    newValue.FreshSelection = true;
                }

                else {
                    Debug.Log("Cleared selection");
                }

                onSelectionChanged?.Invoke(currentSel, newValue);
            } else {
                Debug.Log("Old == value " + (currentSel?.ToString() ?? "Null"));
                // Selecting null again when nothing is selected fires no callback.
                if(currentSel != null) onSelectionRefreshed?.Invoke(currentSel);
            }

        }

        public void AddSecondarySelection(TypeInstanceTracker secondary) {
            var selInfo = new JsonSelectionInfo(secondary);
            var secondaryAddress = selInfo.JoinAddress;
            Debug.Log("Adding to secondary " + secondaryAddress);
            // Duplicates are found by joined address, not by reference, so two trackers at the
            // same address count as one; secondary must not be null.
            if (_secondarySelectionInfos.Any(s => s.JoinAddress == secondaryAddress)) {
                return;
            }
            _secondarySelectionInfos.Add(selInfo);
            _secondarySelections.Add(secondary);
            secondary.Parent?.ExpandThisAndParents(false);
            secondary.InvalidateValue();

            Debug.Log("Added secondary selection " + secondary.DisplayType + " : " + secondaryAddress);

        }

        public bool IsSecondarySelected(TypeInstanceTracker secondary) {
            // This is a reference check against the resolved list, so it reflects the last
            // RefreshSelections.
            return _secondarySelections.Contains(secondary);
        }


        /// <summary>
        /// forceRefresh makes the primary selection report a change even when the same tracker
        /// resolves again.
        /// </summary>
        public void RefreshSelections(JsonEditorManager.OnSelectionChangedEvent onSelectionChanged, JsonEditorManager.OnSelectionRefreshedEvent onSelectionRefreshed, bool forceRefresh = false) {
            CurrentSelectionInfo?.RefreshFromAddress(forceRefresh, onSelectionChanged, onSelectionRefreshed);
            CurrentSelectionInfo?.ExpandParents();
            HandlerSelectionInfo?.RefreshFromAddress(forceRefresh,null,null);
            HandlerSelectionInfo?.ExpandParents();
            
            // The list is rebuilt from the infos. Entries whose address no longer resolves are
            // left out, but their info is kept, so they can return on a later refresh.
            _secondarySelections.Clear();
            foreach (var selectionInfo in _secondarySelectionInfos) {
                selectionInfo.RefreshFromAddress(forceRefresh,null,null);
                selectionInfo?.ExpandParents();
                if (selectionInfo?.CachedTracker != null) {
                    _secondarySelections.Add(selectionInfo.CachedTracker);
                }
            }
        }
    }
}
