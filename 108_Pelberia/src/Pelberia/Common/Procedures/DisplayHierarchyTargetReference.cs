/*
 * Shows a HierarchyTransformTarget as a foldable list row whose children are its collider targets
 * followed by its child transform targets. Dropdown entries add an empty child target with a
 * unique name, add a box collider sized from renderer bounds, generate colliders automatically, or
 * strip colliders from the whole subtree. Every edit goes through an action record on an undo
 * stack. A visibility button appears only when the target transform has a Renderer, and it toggles
 * that renderer through the content configuration window's per-target edit state. Selecting or
 * deleting the row acts on the tracker found by TryToFindTracker, and deleting a non-model node
 * first deletes the trackers of its whole subtree.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Pelberia.Common.JsonEditor;
using Synergy.Modules.PopupSystem;
using UnityEngine;
using UnityEngine.UI;
using BelvoTo.Utilities;
using BelvoTo.Synergy.Shared;
using static Pelberia.Common.JsonEditor.TypeInstanceTracker;

namespace Pelberia.Common.Procedures
{
    public class DisplayHierarchyTargetReference : DisplayFoldable
    {
        /// <summary>
        /// Shown only when the target has a reference object that is not a temporary placeholder;
        /// SetTracker sets this.
        /// </summary>
        [SerializeField] private GameObject _targetReferenceBackground;
        [SerializeField] private PopupMenuDropdown _addNewDropdown;
        [SerializeField] private Button _visibilityButton;
        [SerializeField] private Image _visibilityOn, _visibilityOff;
        [SerializeField] private GameObject _meshIcon;

        public override bool IsList => true;

        /// <summary>
        /// Makes SetTracker force only the first tracker it receives open; later trackers keep
        /// their own expansion state.
        /// </summary>
        private bool _isFirstSetup = true;

        protected override void DoInit()
        {
            base.DoInit();
            // These dropdown entry keys map to the four add and strip handlers; OnDestroy clears
            // the callbacks again.
            _addNewDropdown.SetCallback("addtarget", OnAddNewEmptyClicked);
            _addNewDropdown.SetCallback("addcollider", OnAddNewColliderClicked);
            _addNewDropdown.SetCallback("autoaddcolliders", OnAutoAddCollidersClicked);
            _addNewDropdown.SetCallback("stripcolliders", OnStripCollidersClicked);

            _visibilityButton?.onClick.AddListener(OnVisibilityClicked);

            // The button starts hidden. UpdateVisibility shows it once it finds both a Renderer
            // and the configuration window.
            _visibilityButton?.gameObject.SetActive(false);
        }

        /// <summary>
        /// Flips the stored Visible flag for this target's string key and applies it again. The
        /// renderer's enabled state and the icons therefore follow the stored state, not a local
        /// toggle.
        /// </summary>
        private void OnVisibilityClicked()
        {
            ProcedureContentConfigurationWindow.HierarchyEditState state = this._tracker.Window.Editor.GetContentConfigurationWindow().GetHierarchyEditState((_tracker.Value as HierarchyTransformTarget).GetTargetString());
            state.Visible = !state.Visible;
            UpdateVisibility();
        }

        protected override void OnDestroy()
        {
            // Removes the callbacks and the listener added in DoInit before the base teardown
            // runs.
            _addNewDropdown.ClearCallbacks();
            _visibilityButton?.onClick.RemoveListener(OnVisibilityClicked);
            base.OnDestroy();
        }

        /// <summary>
        /// Needs both the base check and an exact HierarchyTransformTarget type; a subclass of it
        /// is rejected.
        /// </summary>
        public override bool IsTypeSupported(Type type, List<string> parentPrefix)
        {
            bool isTypeSupported = base.IsTypeSupported(type, parentPrefix);
            if (!isTypeSupported)
            {
                return false;
            }

            return type == typeof(HierarchyTransformTarget);
        }

        /// <summary>
        /// Colliders come before child targets in the returned list. A null list is skipped, and a
        /// value of any other type gives an empty list.
        /// </summary>
        public override List<object> GetCustomChildList(object parentValue, TypeInstanceTracker parentTracker, out TrackerInitFunc trackerInitFunc)
        {
            trackerInitFunc = null;
            var list = new List<object>();

            HierarchyTransformTarget hierarchyTarget = parentValue as HierarchyTransformTarget;
            if (hierarchyTarget != null)
            {
                if (hierarchyTarget.Colliders != null)
                    list.AddRange(hierarchyTarget.Colliders);

                if (hierarchyTarget.Children != null)
                    list.AddRange(hierarchyTarget.Children);
            }

            return list;
        }

        /// <summary>
        /// Fold requests apply once. FoldOwnTracker wins when both flags are set, and both flags
        /// are cleared afterwards so the request is not applied again. The target also keeps this
        /// tracker in LastFoldedTracker.
        /// </summary>
        public override void ApplyExtraExpandRules(TypeInstanceTracker tracker)
        {
            base.ApplyExtraExpandRules(tracker);

            var target = tracker.Value as HierarchyTransformTarget;
            if (target == null)
                return;

            target.LastFoldedTracker = tracker;

            if (target.FoldOwnTracker)
                tracker.ExpandedState = TypeInstanceTracker.ExpansionState.Collapsed;
            else if (target.UnfoldOwnTracker)
                tracker.ExpandedState = TypeInstanceTracker.ExpansionState.Expanded;

            target.FoldOwnTracker = target.UnfoldOwnTracker = false;
            // Called even when no flag was set, so the display is marked for refresh on every call
            // of this rule.
            tracker.InvalidateDisplay();
        }

        public override void Setup(JsonWindowFrame frame, TypeInstanceTracker tracker, string label, bool nullable, DisplayBase parent, bool isNewSetup)
        {
            base.Setup(frame, tracker, label, nullable, parent, isNewSetup);
            if (!(tracker.Value is HierarchyTransformTarget target))
            {
                Debug.LogError($"{nameof(DisplayHierarchyTargetReference)}.{nameof(Setup)}: Value is not of type {nameof(HierarchyTransformTarget)}", this);
                return;
            }

            UpdateVisibility();
        }

        /// <summary>
        /// The visibility UI is enabled only when the target transform has a Renderer and the
        /// content configuration window exists. If the window is missing, the method returns early
        /// and leaves the button and the mesh icon as they were. The mesh icon follows the same
        /// condition as the button.
        /// </summary>
        private void UpdateVisibility()
        {
            var target = _tracker.Value as HierarchyTransformTarget;

            bool doVisibility = false;
            bool visible = false;
            if (target != null)
            {
                Renderer r = target.TargetTransform.GetComponent<Renderer>();
                if (r != null)
                {
                    var contentConfig = _tracker.Window.Editor.GetContentConfigurationWindow();
                    if (contentConfig == null)
                        return;
                    doVisibility = true;
                    visible = contentConfig.GetHierarchyEditState(target.GetTargetString()).Visible;
                }

                if (_visibilityButton != null)
                {
                    _visibilityButton.gameObject.SetActive(doVisibility);
                    if (doVisibility)
                    {
                        // r cannot be null here, because doVisibility is set only inside the
                        // renderer check. The stored state goes to the renderer itself, not just
                        // to the icons.
                        r.enabled = visible;
                        _visibilityButton.image = visible ? _visibilityOn : _visibilityOff;
                        _visibilityOn.gameObject.SetActive(visible);
                        _visibilityOff.gameObject.SetActive(!visible);
                    }
                }
            }

            _meshIcon?.gameObject?.SetActive(doVisibility);
        }

        /// <summary>
        /// The first tracker is expanded before the base call sees it, so a new row starts
        /// unfolded.
        /// </summary>
        protected override void SetTracker(TypeInstanceTracker tracker)
        {
            if (_isFirstSetup)
            {
                tracker.ExpandedState = TypeInstanceTracker.ExpansionState.Expanded;
                _isFirstSetup = false;
            }

            base.SetTracker(tracker);
            if (!(_tracker.Value is HierarchyTransformTarget target))
            {
                Debug.LogError($"{nameof(DisplayHierarchyTargetReference)}.{nameof(Setup)}: Value is not of type {nameof(HierarchyTransformTarget)}", this);
                return;
            }

            if (_targetReferenceBackground != null)
            {
                _targetReferenceBackground.SetActive(target.TargetReferenceObject != null && !target.TargetReferenceObject.IsTempPlaceHolder.HasValue);
            }

            _calloutText.text = target.TargetTransform.name;

            // Delete is hidden for model nodes and for targets without a reference object. The
            // tooltip text depends on IsModelNode: "Remove overrides" or "Remove target".
            _deleteButton.gameObject.SetActive(target.TargetReferenceObject != null && !target.IsModelNode);
            _deleteButton.GetComponent<SynergyTooltipTrigger>()?.SetTooltip(target.IsModelNode ? "Remove overrides" : "Remove target");

            UpdateFixedWidthElementsVisibility();
        }

        /// <summary>
        /// Adds the target transform's name to the base search text so a filter can match it. A
        /// null value adds nothing beyond the base part.
        /// </summary>
        public override void GetSearchString(ProcedurePlayer player, TypeInstanceTracker tracker, ref StringBuilder searchBuilder)
        {
            base.GetSearchString(player, tracker, ref searchBuilder);

            if (tracker.Value == null)
            {
                return;
            }

            var transformTarget = tracker.Value as HierarchyTransformTarget;

            if (transformTarget != null && transformTarget.TargetTransform != null)
            {
                searchBuilder.Append($" {transformTarget.TargetTransform.name}");
            }
        }

        /// <summary>
        /// Builds a box ColliderDescription bound to this target's string and inserts it through an
        /// undoable InsertActionRecord on the tracker of the collider description list.
        /// </summary>
        private void OnAddNewColliderClicked()
        {
            var hierarchyTransformTarget = _tracker.Value as HierarchyTransformTarget;
            if (hierarchyTransformTarget == null)
            {
                Debug.LogError($"{nameof(DisplayHierarchyTargetReference)}.{nameof(OnAddNewColliderClicked)}: Value is not of type {nameof(HierarchyTransformTarget)}", this);
                return;
            }
            if (!hierarchyTransformTarget.GetColliderDescriptions(out TypeInstanceTracker colliderTracker))
            {
                return;
            }

            string targetString = hierarchyTransformTarget.GetTargetString();
            ColliderDescription newCollider = new ColliderDescription();
            newCollider.Target = targetString;

            GameObject renderableObject = hierarchyTransformTarget.TargetTransform.gameObject;

            // Climbs the parents until it reaches one that has a Renderer on itself or its
            // children, a transform named PhotoBoothContentParent, or the root. Example: an empty
            // node whose parent has another child with a mesh stops at that parent.
            Transform searchForProcParentTransform = renderableObject.transform;
            while ((searchForProcParentTransform.parent != null) && (searchForProcParentTransform.GetComponentInChildren<Renderer>() == null) && searchForProcParentTransform.name != "PhotoBoothContentParent")
            {
                searchForProcParentTransform = searchForProcParentTransform.parent;
            }

            Bounds defaultTargetBounds = ProcedureContentObjectUtility.GetDefaultBoxBounds(renderableObject, searchForProcParentTransform.gameObject);
            // Under PhotoBoothContentParent the box keeps the computed center but gets a fixed
            // 1×1×1 size.
            if (searchForProcParentTransform.name == "PhotoBoothContentParent")
            {
                defaultTargetBounds = new Bounds(defaultTargetBounds.center, new Vector3(1, 1, 1));
            }
            newCollider.Type = ColliderDescription.ColliderType.Box;
            newCollider.Center = defaultTargetBounds.center;
            // A box whose size vector has a magnitude below 0.001 is set to a 0.1 cube instead;
            // for example, zero bounds become 0.1×0.1×0.1.
            newCollider.Size = defaultTargetBounds.size.magnitude < 0.001f ? new Vector3(0.1f, 0.1f, 0.1f) : defaultTargetBounds.size;

            var record = new InsertActionRecord(colliderTracker, colliderTracker.TypeInfo.ChildType, newCollider, false);
            if (!record.Valid)
            {
                Debug.LogError($"{nameof(DisplayHierarchyTargetReference)}.{nameof(OnAddNewColliderClicked)}: InsertActionRecord is invalid", this);
                return;
            }
            hierarchyTransformTarget.TrackerWindow.UndoStack.RecordAndPerformAction(record);
        }

        /// <summary>
        /// Generates colliders on the target transform's meshes. When generation ran and found
        /// meshes, the whole collider description list is rebuilt from the root through
        /// ApplyChangeToColliders. When the utility refuses, a popup reports the mesh count
        /// instead. A run that succeeds over zero meshes changes nothing and shows nothing.
        /// </summary>
        private void OnAutoAddCollidersClicked()
        {
            HierarchyTransformTarget hierarchyTransformTarget = GetValidTransformTarget();
            if (hierarchyTransformTarget == null)
                return;

            (bool autoAdd, int meshCount) = ProcedureColliderUtility.AddAutoColliders(hierarchyTransformTarget.TargetTransform);
            if (autoAdd && meshCount > 0)
            {
                ApplyChangeToColliders();
            }

            if (!autoAdd)
            {
                PopupManager pm = MonoSingleton<PopupManager>.Instance;

                RequestPopupSettings settings = new RequestPopupSettings
                {
                    Header = "Colliders not added",
                    Message = $"Too many meshes in model to add colliders automatically ({meshCount} meshes). Please add the needed colliders manually instead.",
                    Buttons = new List<PopupButton> { new PopupButton("Ok", null) }
                };
                pm.CallRequestPopup(settings);
            }
        }

        /// <summary>
        /// Removes from a copy of the collider description list every description that this
        /// target's subtree refers to. It then replaces the list with one SetActionRecord, so the
        /// whole strip undoes in a single step. If the count is zero, it only shows a fade popup
        /// and records nothing.
        /// </summary>
        private void OnStripCollidersClicked()
        {
            if (!GetValidTransformTarget().GetColliderDescriptions(out TypeInstanceTracker colliderDescriptionsTracker))
                return;

            // The list is copied, so the removals below never touch the tracked list directly;
            // only the record applies the new value.
            List<ColliderDescription> colliderDescriptions = new List<ColliderDescription>(colliderDescriptionsTracker.Value as List<ColliderDescription>);
            int numOfRemovedColliders = RecursiveRemoveColliders(colliderDescriptions, _tracker.Value as HierarchyTransformTarget);

            if (numOfRemovedColliders == 0)
            {
                MonoSingleton<PopupManager>.Instance.CallFadePopup(new PopupSettings { Message = "No colliders to remove" });
                return;
            }

            var record = new SetActionRecord(colliderDescriptionsTracker, colliderDescriptions);
            colliderDescriptionsTracker.Window.UndoStack.RecordAndPerformAction(record);

            MonoSingleton<PopupManager>.Instance.CallFadePopup(new PopupSettings { Message = $"Stripped {numOfRemovedColliders} colliders" });
        }

        /// <summary>
        /// Recursively removes any found colliders in target and all its child targets
        /// </summary>
        /// <param name="colliderDescriptions">All collider descriptions</param>
        /// <param name="target">The target that we recursively remove colliders from</param>
        /// <returns>Number of removed colliders</returns>
        private int RecursiveRemoveColliders(List<ColliderDescription> colliderDescriptions, HierarchyTransformTarget target)
        {
            int numOfRemovedColliders = 0;
            if (target.Colliders != null)
            {
                foreach (var collider in target.Colliders)
                {
                    // The count goes up for every collider entry visited, even when its
                    // description was not in the list.
                    colliderDescriptions.Remove(collider.TargetColliderDesc);
                    ++numOfRemovedColliders;
                }
            }

            // Children are visited whether or not this target has a collider list.
            if (target.Children != null)
            {
                foreach (var child in target.Children)
                {
                    numOfRemovedColliders += RecursiveRemoveColliders(colliderDescriptions, child);
                }
            }

            return numOfRemovedColliders;
        }

        private HierarchyTransformTarget GetValidTransformTarget()
        {
            var hierarchyTransformTarget = _tracker.Value as HierarchyTransformTarget;
            if (hierarchyTransformTarget == null)
            {
                Debug.LogError($"{nameof(DisplayHierarchyTargetReference)}.{nameof(OnAutoAddCollidersClicked)}: Value is not of type {nameof(HierarchyTransformTarget)}", this);
                return null;
            }
            return hierarchyTransformTarget;
        }

        /// <summary>
        /// Walks up to the root tracker and rebuilds the full collider description list from the
        /// root transform, then replaces the old list with one SetActionRecord. If the root value
        /// is not a HierarchyTransformTarget, or it has no collider list, nothing changes.
        /// </summary>
        private void ApplyChangeToColliders()
        {
            TypeInstanceTracker ourTracker = _tracker;
            while (ourTracker.Parent != null)
            {
                ourTracker = ourTracker.Parent;
            }
            var rootTarget = ourTracker.Value as HierarchyTransformTarget;
            if (rootTarget == null || !rootTarget.GetColliderDescriptions(out TypeInstanceTracker colliderTracker))
            {
                return;
            }

            var newValue = ProcedureColliderUtility.GetColliderDescriptions(rootTarget.TargetTransform.transform, true);
            var record = new SetActionRecord(colliderTracker, newValue);
            colliderTracker.Window.UndoStack.RecordAndPerformAction(record);
        }

        /// <summary>
        /// Adds an empty TargetReference under this target, named with the first free new-target
        /// path among the existing children.
        /// </summary>
        private void OnAddNewEmptyClicked()
        {
            var hierarchyTransformTarget = _tracker.Value as HierarchyTransformTarget;
            if (hierarchyTransformTarget == null)
            {
                Debug.LogError($"{nameof(DisplayHierarchyTargetReference)}.{nameof(OnAddNewEmptyClicked)}: Value is not of type {nameof(HierarchyTransformTarget)}", this);
                return;
            }
            if (!hierarchyTransformTarget.GetTargetReferences(out TypeInstanceTracker targetReferenceTracker))
            {
                return;
            }

            // Find a unique name
            string targetString = hierarchyTransformTarget.GetTargetString();
            string suffix = "";
            int index = 0;
            string nameToUse = null;
            // Tries new-target, then new-target1, new-target2 and so on, with this target's path
            // in front when it has one. Example: under arm, with children arm/new-target and
            // arm/new-target1, the loop picks arm/new-target2.
            while (true)
            {
                nameToUse = targetString != "" ? targetString + "/new-target" + suffix : "new-target" + suffix;
                bool invalid = false;
                foreach (var target in hierarchyTransformTarget.Children)
                {
                    if (target.GetTargetString() == nameToUse)
                    {
                        invalid = true;
                        break;
                    }
                }

                if (!invalid)
                {
                    break;
                }

                ++index;
                suffix = index.ToString();
            }

            TargetReference newTarget = new TargetReference();
            newTarget.Target = nameToUse;

            var record = new InsertActionRecord(targetReferenceTracker, targetReferenceTracker.TypeInfo.ChildType, newTarget, true);
            if (!record.Valid)
            {
                Debug.LogError($"{nameof(DisplayHierarchyTargetReference)}.{nameof(OnAddNewEmptyClicked)}: InsertActionRecord is invalid", this);
                return;
            }
            hierarchyTransformTarget.TrackerWindow.UndoStack.RecordAndPerformAction(record);
        }

        /// <summary>
        /// Deletes this target through undoable records. For a target that is not a model node, the
        /// collider and child trackers of the whole subtree are deleted first, and then the
        /// target's own tracker.
        /// </summary>
        protected override void OnDeleteClicked()
        {
            var hierarchyTransformTarget = _tracker.Value as HierarchyTransformTarget;

            if (hierarchyTransformTarget == null)
            {
                Debug.LogError($"{nameof(DisplayHierarchyTargetReference)}.{nameof(OnDeleteClicked)}: Value is not of type {nameof(HierarchyTransformTarget)}", this);
                return;
            }
            if (!hierarchyTransformTarget.TryToFindTracker(out var tracker))
            {
                return;
            }

            bool hasModifiedOverrides = false;
            if (!hierarchyTransformTarget.IsModelNode) // if its not originating from sceneGraph we delete underlying overrides as well
            {
                var childrenTrackers = GetTrackersRecursively(hierarchyTransformTarget);
                foreach (var childTracker in childrenTrackers)
                {
                    var record = new DeleteActionRecord(childTracker);
                    if (record.Valid)
                    {
                        // hasModifiedOverrides is passed as false for the first valid record and
                        // as true for each later one, including the self-delete below.
                        hierarchyTransformTarget.TrackerWindow.UndoStack.RecordAndPerformAction(record, hasModifiedOverrides);
                        hasModifiedOverrides = true;
                    }
                }
            }

            var recordToSelf = new DeleteActionRecord(tracker);

            if (!recordToSelf.Valid)
            {
                Debug.LogError($"{nameof(DisplayHierarchyTargetReference)}.{nameof(OnDeleteClicked)}: DeleteActionRecord is invalid", this);
                return;
            }
            // this is expected to refresh the items.
            hierarchyTransformTarget.TrackerWindow.UndoStack.RecordAndPerformAction(recordToSelf, hasModifiedOverrides);
        }

        /// <summary>
        /// Collects trackers depth-first: this target's colliders first, then for each child its
        /// own tracker followed by its subtree. A null list counts as empty, and a target whose
        /// tracker cannot be found is skipped.
        /// </summary>
        private List<TypeInstanceTracker> GetTrackersRecursively(HierarchyTransformTarget target)
        {
            var retVal = new List<TypeInstanceTracker>();

            foreach (var collider in target.Colliders ?? new List<HierarchyColliderTarget>())
            {
                if (collider.TryToFindTracker(out var tracker))
                {
                    retVal.Add(tracker);
                }
            }

            foreach (var child in target.Children ?? new List<HierarchyTransformTarget>())
            {
                if (child.TryToFindTracker(out var tracker))
                {
                    retVal.Add(tracker);
                }

                retVal.AddRange(GetTrackersRecursively(child));
            }
            return retVal;
        }

        /// <summary>
        /// Selection moves to the tracker found by TryToFindTracker, or to this row's own tracker
        /// when none is found. A structural relayout of that tracker's window is then requested.
        /// </summary>
        protected override void DoSelect(bool doubleClick, TMPro.TMP_InputField inputField = null)
        {
            base.DoSelect(doubleClick, inputField);

            var transformTarget = _tracker.Value as HierarchyTransformTarget;

            TypeInstanceTracker movingTarget = null;
            TypeInstanceTracker trackerToSet = _tracker;

            if (transformTarget.TryToFindTracker(out movingTarget))
            {
                trackerToSet = movingTarget;
            }

            _procedureWindow.Manager.SetSelectedItemManually(trackerToSet, null, false);

            trackerToSet.Frame.Window.RequestLayout(JsonWindow.LayoutLevel.Structure, false);

            Debug.Log($"Switched selection to {trackerToSet.LocalId}");
        }
    }
}
