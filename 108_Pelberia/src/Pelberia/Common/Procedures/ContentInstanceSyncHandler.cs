/*
 * Keeps ContentInstance entries of the procedure JSON editor in step with the live player's scene.
 * Selecting an instance hands a TrackerInfo to the transform manipulation context. Refresh, add
 * and delete push the change into the live player's cache and signal InstanceChange, and alias
 * edits are checked through the player's ReferenceManager. A newly inserted instance gets its
 * configuration UID and an alias, and if it had no alias, a pose in front of the camera. That pose
 * is also written into the insert action, so replaying the same action places it at the same spot.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RTG;
using Synergy.Modules.PopupSystem;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using TMPro;
using UnityEngine;
using Vuplex.WebView;
using Debug = UnityEngine.Debug;
using Text = UnityEngine.UI.Text;
using Transform = UnityEngine.Transform;
using Vector3 = UnityEngine.Vector3;
using Pelberia.Common.Undo;

namespace Pelberia.Common.Procedures
{
    public class ContentInstanceSyncHandler : TypeSyncHandler<ContentInstance>
    {
        public ContentInstanceSyncHandler(ProcedureEditViewSync sync) : base(sync)
        {
        }

        protected override void OnSelect(JsonEditor.TypeInstanceTracker tracker, ContentInstance value, List<JsonEditor.TypeInstanceTracker> selectedChildren)
        {
            TrackerInfo trackInfo = new TrackerInfo(tracker);
            trackInfo.SetTarget(ProcedureIDSet.UidKey);
            // When the first selected child is the Scale field, the gizmo is limited to scaling.
            // Any other first child, or none, leaves the full transform manipulation in place.
            if (selectedChildren.Count > 0 && selectedChildren[0].LocalId == "Scale")
            {
                trackInfo.ScaleOnly = true;
            }
            Sync.SetTransformManipulationContext(trackInfo);
        }

        protected override void OnRefresh(ContentInstance instance, DetailedStateTarget timeTarget)
        {
            // The base refresh runs first, and InstanceChange is signalled even when the behaviour
            // lookup below finds nothing.
            base.OnRefresh(instance, timeTarget);
            Sync.Editor.InstanceChange();

            // The null-conditional means that with no live player, or no cached behaviour for this
            // configuration and instance pair, behaviour stays null and the method returns early.
            ContentBehaviour behaviour = Sync.Editor.CurrentLivePlayer?.Cache.GetBehaviour(instance.ConfigurationUID, instance.UID); //get cache from currentwrapper ==> content wrapper
            if (behaviour == null)
            {
                Debug.Log("ContentInstanceSyncHandler.OnRefresh: Could not get behaviour from cache and refresh. Assume some async loading will happen afterwards");
                return; 
            }
            // Pushes the edited instance values onto the scene object, then asks the window
            // manager to lay the windows out again.
            behaviour.ReflectInstanceConfig(instance);

            Sync.Editor.WindowManager.RequestLayout();
        }
        protected override void OnPostDelete(List<object> parentChain, ContentInstance deletedObject)
        {
            base.OnPostDelete(parentChain, deletedObject);
            var player = Sync.Editor.CurrentLivePlayer;
            // The entry second from the end of parentChain is expected to be the owning
            // ContentConfiguration; with four entries that is index 2, and a chain shorter than
            // two entries makes the indexer throw.
            ContentConfiguration configuration = parentChain[parentChain.Count - 2] as ContentConfiguration;

            // A mismatch is only logged; the method carries on and the cache delete below still
            // runs.
            if (configuration == null)
            {
                Debug.LogError("ContentInstanceSyncHandler.OnPostDelete: parent is not ContentConfiguration: " + parentChain[parentChain.Count - 2].GetType());
            }

            // Removes the instance from the player's cache by UID before InstanceChange is
            // signalled.
            player.Cache.DeleteInstance(deletedObject.UID, configuration);
            Sync.Editor.InstanceChange();
        }

        protected override void OnAddNew(JsonEditor.InsertOrDeleteAction action, List<object> parentChain, int index, ContentInstance addedObject)
        {
            base.OnAddNew(action, parentChain, index, addedObject);

            var player = Sync.Editor.CurrentLivePlayer;
            ContentConfiguration configuration = parentChain[parentChain.Count - 2] as ContentConfiguration;

            // Setup runs before the cache add, so the object handed to AddInstance already carries
            // its configuration UID, alias and pose.
            SetupNewContentInstance(action, addedObject, configuration, Sync.Editor);

            player.Cache.AddInstance(configuration, addedObject, player.Viewer, player.ProcedureElementsParent);
            Sync.Editor.InstanceChange();
        }

        /// <summary>
        /// Overload that takes the main camera's current pose; displacement defaults to 2 in front
        /// of it.
        /// </summary>
        public static void SetupNewContentInstance(JsonEditor.InsertOrDeleteAction action, ContentInstance contentInstance, ContentConfiguration contentConfiguration, ProcedureEditor procedureEditor, float displacement = 2f)
        {
            SetupNewContentInstance(action, contentInstance, contentConfiguration, procedureEditor,
            ProcedureContentUtility.GetMainCameraPose(), displacement);
        }

        /// <summary>
        /// Picks a pose, either the one already recorded on the action or a fresh one in front of
        /// cameraPose. It then sets ConfigurationUID and Alias, and writes the pose onto the
        /// instance only when the instance arrived without an alias.
        /// </summary>
        public static void SetupNewContentInstance(JsonEditor.InsertOrDeleteAction action, ContentInstance contentInstance, ContentConfiguration contentConfiguration, ProcedureEditor procedureEditor, Pose cameraPose, float displacement, GameObject gameObject = null)
        {
            // Captured before Alias is reassigned further down, so the check reflects the incoming
            // value.
            bool previouslyHadAlias = !string.IsNullOrEmpty(contentInstance.Alias);
            var player = procedureEditor.CurrentLivePlayer;
            // Without an explicit object, the instantiated object for the configuration's UID is
            // taken from the cache and passed to the placement.
            if (gameObject == null)
            {
                gameObject = player.Cache.GetInstantiatedGameObject(contentConfiguration.UID);
            }

            Vector3 position;
            Vector3 rotation;
            // A fresh pose is computed unless the action already carries both a position and a
            // rotation. With a null action nothing is recorded, so the pose is recomputed on every
            // call.
            if (action == null || !action.RecordedPosition.HasValue || !action.RecordedRotation.HasValue)
            {
                var pose = ProcedureContentUtility.PlaceInFrontOfCamera(cameraPose,
                procedureEditor.WindowManager.AdjustedForwardVector, displacement, gameObject, player);
                position = pose.position;
                rotation = pose.rotation.eulerAngles;
                // Storing the pose on the action makes a replay of the same action land at the
                // same place, not in front of wherever the camera is at that time.
                if (action != null)
                {
                    action.RecordedPosition = position;
                    action.RecordedRotation = rotation;
                }
            }
            else
            {
                position = action.RecordedPosition.Value;
                rotation = action.RecordedRotation.Value;
            }

            contentInstance.ConfigurationUID = contentConfiguration.UID; //fallBack to contentconfiguration UID

            // The ReferenceManager derives the final alias from the current one and the
            // configuration.
            contentInstance.Alias = player.ReferenceManager.GetAliasOrConfigID(contentInstance.Alias, contentConfiguration);

            // Instances that came with an alias keep their existing Position and Rotation. The
            // computed pose is still recorded on the action but is not applied to them.
            if (!previouslyHadAlias)
            {
                contentInstance.Position = position;
                contentInstance.Rotation = rotation;
            }
        }

        public override string Validate(JsonEditor.TypeInstanceTracker displayTracker)
        {
            ContentInstance instance = displayTracker.Value as ContentInstance;
            // For a value that is not a ContentInstance, the message names its DisplayType, or "
            // NULL" when the value itself is null.
            if (instance == null)
                return "ContentInstance handler called for type " + (displayTracker.Value != null ? displayTracker.DisplayType?.ToString() : " NULL");
            // Whatever GetValidityOfAlias returns is the result; RevertAliasIfInvalid in this
            // class treats a null from it as a valid alias.
            return Sync.Editor.CurrentLivePlayer.ReferenceManager.GetValidityOfAlias(instance.Alias);
        }

        public override List<Component> ListFocusObjects(JsonEditor.TypeInstanceTracker handlerSelection, List<JsonEditor.TypeInstanceTracker> selectedChildren)
        {
            var instance = handlerSelection.Value as ContentInstance;
            // The UID is stripped of its id prefix before the lookup. When no scene object is
            // found, the method returns null rather than an empty list.
            var instanceGO = Sync.Editor.CurrentLivePlayer.ReferenceManager.GetGameObject(ProcedureIDSet.RemovePrefix(instance.UID));
            if (instanceGO != null)
            {
                return new List<Component> { instanceGO.transform };
            }

            return null;
        }

        public override ActionRecord UpgradeSetAction(ActionRecord oldRecord, List<string> handledNames, object handledObject, object newValue, List<string> childNames)
        {
            // Only a one-level edit of Alias is upgraded; every deeper path and every other field
            // returns null.
            if (childNames.Count != 1)
                return null;
            if (childNames[0] == "Alias")
            {
                return RevertAliasIfInvalid(oldRecord, handledNames, handledObject, newValue);
            }
            return null;
        }

        /// <summary>
        /// Returns null when the new alias is valid. Otherwise it builds a set record on the
        /// handled path plus "Alias", whose value is the instance's Alias as it stands when this
        /// runs, in the old record's window.
        /// </summary>
        private ActionRecord RevertAliasIfInvalid(ActionRecord oldRecord, List<string> handledNames, object handledObject, object newValue)
        {
            ContentInstance instance = handledObject as ContentInstance;
            if (instance == null)
            {
                Debug.LogError("HandledObject should be a ContentInstance. Something has gone very wrong.");
                return null;
            }
            string newAlias = newValue as string;
            if (Sync.Editor.CurrentLivePlayer.ReferenceManager.GetValidityOfAlias(newAlias) == null)
                return null;

            // ToList copies handledNames, so appending "Alias" leaves the caller's list untouched.
            List<string> deeperNames = handledNames.ToList();
            deeperNames.Add("Alias");

            return new JsonEditor.SetActionRecord(Sync.Editor.UndoStack, deeperNames, instance.Alias, typeof(string), oldRecord.Window);
        }
    }
}
