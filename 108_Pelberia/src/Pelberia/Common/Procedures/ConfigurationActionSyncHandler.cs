/*
 * Base handler for editor types derived from ConfigurationAction. On selection it works out an
 * edit time from the action's place in the undo object chain, plus a context time at action phase
 * zero, and passes both with a TrackerInfo to the transform manipulation context. On refresh it
 * moves the procedure back to the start of the current step and then forward to the requested time
 * before updating the context. It also offers helpers that resolve a reference to a renderer and
 * keep a submesh index in range, and it validates the Target and Parent reference fields.
 */
using Pelberia.Common.JsonEditor;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

namespace Pelberia.Common.Procedures
{
    public class ConfigurationActionSyncHandler<ActionType> : TypeSyncHandler<ActionType> where ActionType : ConfigurationAction
    {
        protected ProcedureReferenceManager ReferenceManager
        {
            // Read through the current live player on each access, so it follows whichever player
            // is active.
            get { return Sync.Editor.CurrentLivePlayer.ReferenceManager; }
        }

        protected ConfigurationActionSyncHandler(ProcedureEditViewSync sync) : base(sync)
        {
        }

        protected override async void OnSelect(TypeInstanceTracker tracker, ActionType value, List<TypeInstanceTracker> selectedChildren)
        {
            List<string> idChain = tracker.GetUndoIdChain();
            DetailedStateTarget editTime = GetEditableTime(Sync.Editor.UndoStack.GetObjectChain(idChain, null));
            // The context time is a copy of the edit time at action phase 0, so the scene can be
            // shown as it was when this action phase began.
            DetailedStateTarget contextTime = new DetailedStateTarget(editTime);
            contextTime.ActionPhase = 0;
            TrackerInfo info = new TrackerInfo(tracker);
            if(selectedChildren.Count > 0)
            {
                string localId = selectedChildren[0].LocalId;
                // Only the first selected child is checked. Selecting Scale or IsRelativeScale
                // limits the gizmo to scaling.
                if (localId == nameof(TransformConfigurationAction.Scale) || localId == nameof(TransformConfigurationAction.IsRelativeScale))
                {
                    info.ScaleOnly = true;
                }
            }
            await Sync.SetTransformManipulationContext(info, contextTime, editTime);
        }

        protected override async void OnRefresh(ActionType value, DetailedStateTarget timeTarget)
        {
            UnityEngine.Debug.Log("OnRefresh " + this.GetType());
            base.OnRefresh(value, timeTarget);

            if (timeTarget == null)
            {
                UnityEngine.Debug.LogError("OnRefresh called with null timetarget");
                return;
            }

            // First moves to the start of the step, with no operation phase and action index and
            // phase 0, then advances to timeTarget. This way the requested state is reached by
            // advancing from that start rather than from wherever the procedure currently is.
            DetailedStateTarget refreshTarget = new DetailedStateTarget(timeTarget);
            refreshTarget.OperationPhase = OperationPhase.None;
            refreshTarget.ActionIndex = 0;
            refreshTarget.ActionPhase = 0;
            await Sync.Editor.AdvanceProcedureTo(refreshTarget);
            await Sync.Editor.AdvanceProcedureTo(timeTarget);


            Sync.UpdateContext(true);
        }

        /// <summary>
        /// This implementation will grab the object referenced by the last selected child and return its transform as a focusObject
        /// </summary>
        public override List<Component> ListFocusObjects(TypeInstanceTracker handlerSelection, List<TypeInstanceTracker> selectedChildren)
        {
            // Only the last selected child is used. The method returns null when nothing is
            // selected or that child's field references no object.
            if (selectedChildren != null && selectedChildren.Count > 0)
            {
                TypeInstanceTracker selectedChild = selectedChildren[selectedChildren.Count - 1];
                GameObject referencedObject = GetReferenceFromField(selectedChild);
                if (referencedObject != null)
                {
                    return new List<Component> { referencedObject.transform };
                }
            }
            return null;
        }

        /// <summary>
        /// If the target references a gameObject without a renderer, search below the target in the heirarchy, and return the first child
        /// containing a renderer.
        ///
        /// Also validates the submesh index to make sure it's a legal number.
        /// </summary>
        protected bool TryFindRenderer(string target, int? subMeshIndex, out string newTarget, out int? newSubMeshIndex)
        {
            newTarget = null;
            newSubMeshIndex = default(int?);
            GameObject parentObject = ReferenceManager.GetGameObject(target, false);
            if (parentObject == null)
            {
                return false;
            }

            Renderer rendererInParent = parentObject.GetComponent<Renderer>();
            if (rendererInParent != null)
            {
                // The target already has a renderer, so newTarget stays null. The result is true
                // only when the submesh index had to be clamped.
                return ValidateSubMeshIndex(subMeshIndex, rendererInParent, out newSubMeshIndex);
            }
            else
            {
                Renderer rendererInChildren = parentObject.GetComponentInChildren<Renderer>();
                if (rendererInChildren == null)
                {
                    // No renderers, so have nothing to return
                    return false;
                }
                else
                {
                    // The first renderer found in the children replaces the target. The method
                    // returns true whether or not the index was clamped, and false only when no
                    // reference path exists for that child.
                    GameObject childWithRenderer = rendererInChildren.gameObject;
                    string path = ReferenceManager.GetReference(childWithRenderer);
                    if (path == null)
                    {
                        return false;
                    }
                    UnityEngine.Debug.Log($"[TransformReferenceDragTargetWithIconHints] Changing to first child with Renderer attached: {path}");
                    newTarget = path;
                    ValidateSubMeshIndex(subMeshIndex, rendererInChildren, out newSubMeshIndex);
                    return true;
                }
            }
        }

        /// <summary>
        /// Ensure the submesh index is not to big for the attached renderer
        /// </summary>
        protected bool ValidateSubMeshIndex(int? subMeshIndex, Renderer renderer, out int? newSubMeshIndex)
        {
            // Example: with 3 materials, index 5 becomes 2 and the method returns true. A null
            // index compares as false, so it stays null and the method returns false, as it does
            // for a renderer with no materials.
            newSubMeshIndex = subMeshIndex;
            if (renderer.sharedMaterials.Length == 0)
            {
                return false;
            }
            else if (subMeshIndex > renderer.sharedMaterials.Length - 1)
            {
                newSubMeshIndex = renderer.sharedMaterials.Length - 1;
                UnityEngine.Debug.Log($"[{nameof(TransformReferenceDragTargetWithIconHints)}] Changing to SubMeshIndex {subMeshIndex} to fit within number of materials on the selected object");
                return true;
            }

            return false;
        }

        public override string Validate(TypeInstanceTracker displayTracker)
        {
            // Target is checked first, and Parent only when Target reports no error, so at most
            // one message is returned.
            return ValidateReferenceField(displayTracker, nameof(TransformConfigurationAction.Target), out GameObject target, false) ??
                ValidateReferenceField(displayTracker, nameof(TransformConfigurationAction.Parent), out GameObject parent, false);
        }
    }
}
