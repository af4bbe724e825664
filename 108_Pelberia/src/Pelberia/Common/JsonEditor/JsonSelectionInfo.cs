/*
 * Remembers a selected TypeInstanceTracker as a path of LocalIds from its frame's root tracker, so
 * the selection can be found again after the tracker tree is rebuilt. The tracker constructor
 * builds that path. RefreshFromAddress walks the path back down through NestedTrackers and swaps
 * in whichever tracker now sits there, reporting either a change or a plain refresh through the
 * caller's callbacks.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Pelberia.Common.JsonEditor {
    public class JsonSelectionInfo {
        public JsonWindowFrame Frame;
        private TypeInstanceTracker _cachedTracker;
        public TypeInstanceTracker CachedTracker {
            get => _cachedTracker;
            set => _cachedTracker = value;
        }
        public List<string> LocalAddress = new List<string>();
        public List<string> FullAddress = new List<string>();
        public string JoinAddress = "";

        public JsonSelectionInfo() {
        }

        /// <summary>
        /// Both address lists are copied so the copy can be edited on its own; Frame and the
        /// tracker are shared references.
        /// </summary>
        public JsonSelectionInfo(JsonSelectionInfo info) {
            Frame = info.Frame;
            LocalAddress = new List<string>(info.LocalAddress);
            CachedTracker = info.CachedTracker;
            FullAddress = new List<string>(info.FullAddress);
            JoinAddress = info.JoinAddress;
        }

        public JsonSelectionInfo(TypeInstanceTracker tracker) {
            Frame = tracker?.Frame;
            LocalAddress.Clear();
            CachedTracker = tracker;
            FullAddress.Clear();
            JoinAddress = null;
            // Without a tracker or a frame root, the lists stay empty and JoinAddress stays null.
            if (tracker == null || Frame.Tracker == null) {
                return;
            }
            // Example: root R, a child with LocalId "a" and a selected grandchild "b", with prefix
            // ["cfg"], give LocalAddress ["a","b"], FullAddress ["cfg","a","b"] and JoinAddress
            // "cfg.a.b". The root's own id is never included.
            AddAddressFromTo(Frame.Tracker, tracker);
            var prefix = Frame.Tracker.AddressPrefix;
            if (!prefix.IsNullOrEmpty()) {
                FullAddress.AddRange(prefix);
            }

            FullAddress.AddRange(LocalAddress);
            JoinAddress = string.Join('.', FullAddress);
        }
        public void RefreshFromAddress(bool forceRefresh, JsonEditorManager.OnSelectionChangedEvent onSelectionChangedEvent, JsonEditorManager.OnSelectionRefreshedEvent onSelectionRefreshedEvent = null) {
            var selection = Frame?.Tracker;
            if (selection != null) {
                for (var i = 0; i < LocalAddress.Count; i++) {
                    var localId = LocalAddress[i];
                    if (selection.NestedTrackers!=null) {
                        // The first nested tracker with a matching LocalId is taken; if none
                        // matches, selection becomes null and the walk stops.
                        selection = selection.NestedTrackers.FirstOrDefault(t => t.LocalId == localId);
                        if (selection == null) {
                            break;
                        }
                    }
                }
            }

            if (selection != CachedTracker || forceRefresh) {
                var old = CachedTracker;
                CachedTracker = selection;
                Debug.Log("Refreshed tracker " + JoinAddress + " to " + (selection?.Counter.ToString() ?? "NULL"));
                if (old != null && selection != null) {
                    // Carries the FreshSelection flag over to the replacement tracker so a rebuild
                    // does not reset it.
                    selection.FreshSelection = old.FreshSelection;
                }

                if (selection != null) {
                    selection.Parent?.ExpandThisAndParents(false);
                }
                onSelectionChangedEvent?.Invoke(old, selection);
            } else {
                onSelectionRefreshedEvent?.Invoke(selection);
            }

        }

        /// <summary>
        /// Recurses up the Parent chain before appending, so ids are added root-first; fromParent
        /// must lie on toChild's Parent chain.
        /// </summary>
        private void AddAddressFromTo(TypeInstanceTracker fromParent, TypeInstanceTracker toChild) {
            if (fromParent == toChild) {
                return;
            }

            AddAddressFromTo(fromParent, toChild.Parent);
            LocalAddress.Add(toChild.LocalId);
        }

        /// <summary>
        /// Expands every ancestor of the cached tracker, but not the tracker itself.
        /// </summary>
        public void ExpandParents() {
            var parent = CachedTracker?.Parent;
            while (parent != null) {
                parent.ExpandedState = TypeInstanceTracker.ExpansionState.Expanded;
                parent = parent.Parent;
            }
        }
        
        public static JsonSelectionInfo Clone(JsonSelectionInfo setupCurrentSelectionInfo) {
            return setupCurrentSelectionInfo == null ? null : new JsonSelectionInfo(setupCurrentSelectionInfo);
        }
        
    }
}
